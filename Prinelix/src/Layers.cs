// The game's physics layers (GameObject.layer values; masks are 1 << layer). 2 is the engine's own
// Ignore Raycast layer; the game's layers start at 8.
public static class Layers
{
    public const int IGNORE_RAYCAST = 2;
    public const int TERRAIN = 8;
    public const int TERRAIN_OBJECTS = 9;
    public const int PLAYER = 10;
    public const int INTERACTIVE_OBJECTS = 11;
    public const int INTERACTIVE_TREES = 12;
    public const int CONSTRUCTIONS = 13;
    public const int CONSTRUCTIONS_SMALL = 14;
    public const int CONSTRUCTIONS_RAFTS = 15;
    public const int CONNECTOR_FOUNDATION = 16;
    public const int CONNECTOR_PANEL = 17;
    public const int PROJECTILES = 18;
    public const int PROJECTILE_HITBOXES = 19;
    public const int PARTICLES = 20;
}
