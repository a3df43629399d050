/// <summary>
/// Four penetration outcomes; THROUGH is 0, so it is the default.
/// </summary>
public enum PhysicMaterialPenetration
{
    THROUGH,
    STICK,
    BREAK,
    BREAK_DAMAGE,
}
