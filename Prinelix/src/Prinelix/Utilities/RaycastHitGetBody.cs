namespace Prinelix.Utilities
{
    // Which object a raycast hit stands for: the collider's or its rigidbody's.
    public enum RaycastHitGetBody
    {
        Collider,
        Rigidbody
    }
}
