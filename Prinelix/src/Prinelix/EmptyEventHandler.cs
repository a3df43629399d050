namespace Prinelix
{
    /// <summary>
    /// Provides a wrapper for the empty event handler.
    /// </summary>
    public delegate void EmptyEventHandler();
}
