/// <summary>
/// Lists material kinds by name; NONE is 0, the default value.
/// </summary>
public enum PhysicMaterial
{
    NONE,
    LEAVES,
    WOOD,
    ROCK,
    METAL,
    FLESH,
    FLESH_BREAK,
    FEATHERS
}
