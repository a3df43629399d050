namespace Prinelix
{
    /// <summary>
    /// Provides a wrapper for the float event handler.
    /// </summary>
    public delegate void FloatEventHandler(float value);
}
