namespace Prinelix.Crafting
{
    public enum ConnectorType
    {
        WALL,
        FLOOR,
        DOOR,
        RAFT,
        RAFT_FLOOR,
        VEHICLE_MAST,
        VEHICLE_MOTOR,
        OUTRIGGER,
        // A spit or smoker over a campfire.
        CAMPFIRE
    }
}
