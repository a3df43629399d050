namespace Prinelix
{
    /// <summary>
    /// Provides an easy way of setting and managing a fish renderer.
    /// </summary>
    public interface IFishRenderer
    {
        /// <summary>
        /// Template plus the renderer that draws the fish.
        /// </summary>
        RenderableWithLods FishTemplate { get; }
        FishRendererBase Renderer { get; }
    }
}
