namespace Prinelix
{
    /// <summary>
    /// Provides a wrapper for the attachable event handler.
    /// </summary>
    public delegate void AttachableEventHandler<T>(T sender);
}
