namespace Prinelix.Crafting
{
    // None places without checking for nearby constructions; Default refuses spots next to them.
    public enum ConstructingProximityCheckMode
    {
        Default,
        None
    }
}
