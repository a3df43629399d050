namespace Prinelix
{
    // The model an item shows in place of itself, e.g. the arrow drawn on a bow.
    public class BaseObjectProxy : RenderableProxy
    {
    }
}
