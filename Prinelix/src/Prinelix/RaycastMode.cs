namespace Prinelix
{
    // Whether the raycaster takes the object from the hit collider or from its rigidbody.
    public enum RaycastMode
    {
        Rigidbody,
        Collider
    }
}
