namespace Prinelix
{
    /// <summary>
    /// Provides an easy way of defining a player speech interface.
    /// </summary>
    public interface IPlayerSpeech
    {
        /// <summary>
        /// Plays the named line, with underwater choosing the underwater variant.
        /// </summary>
        void Play(string name, bool underwater);
    }
}
