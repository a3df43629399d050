namespace Prinelix
{
    using UnityEngine;

    /// <summary>
    /// Provides an easy way of setting and managing a fishable based on the given inputs.
    /// </summary>
    public interface IFishable
    {
        /// <summary>
        /// Interest radius and bounds are checked separately through their own methods.
        /// </summary>
        FishingData FishingData { get; }
        bool CheckPositionInBounds(Vector3 position);
        bool CheckPositionInInterestRadius(Vector3 position);
        /// <summary>
        /// Called with true when a fish bites and false when it unhooks; Catch ends the catch.
        /// </summary>
        void Hook(bool hooked);
        void Catch();
    }
}
