namespace Prinelix
{
    // The colour the screen fades to.
    public enum FadeType
    {
        Black
    }
}
