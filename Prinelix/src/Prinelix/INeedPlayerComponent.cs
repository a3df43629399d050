namespace Prinelix
{
    /// <summary>
    /// Provides an easy way of defining and setting a player component.
    /// </summary>
    public interface INeedPlayerComponent
    {
        /// <summary>
        /// SetPlayer assigns the owner; Player returns it.
        /// </summary>
        IPlayer Player { get; }
        void SetPlayer(IPlayer player);
    }
}
