namespace Prinelix
{
    // In: the screen shows; Out: it is covered.
    public enum FadeDirection
    {
        In,
        Out
    }
}
