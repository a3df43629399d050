namespace Prinelix
{
    /// <summary>
    /// Provides an easy way of defining constructable objects.
    /// </summary>
    public interface IConstructable : ICraftable
    {
        /// <summary>
        /// CheckHealth reacts to the current HealthPoints after they are changed.
        /// </summary>
        float HealthPoints { get; set; }
        void CheckHealth();
        void Dismantle();
    }
}
