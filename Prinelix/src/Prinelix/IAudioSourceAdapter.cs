namespace Prinelix
{
    /// <summary>
    /// Provides a simply interface for playing and stopping an audio source.
    /// </summary>
    public interface IAudioSourceAdapter
    {
        /// <summary>
        /// Adapter so callers start and stop sound without depending on a concrete audio source.
        /// </summary>
        void Play();
        void Stop();
    }
}
