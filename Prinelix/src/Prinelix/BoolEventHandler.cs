namespace Prinelix
{
    /// <summary>
    /// Provides a wrapper for the bool event handler.
    /// </summary>
    public delegate void BoolEventHandler(bool value);
}
