namespace Prinelix
{
    using UnityEngine;

    /// <summary>
    /// Provides an easy way of defining proximity detection using the player.
    /// </summary>
    public interface IPlayerProximityHandler
    {
        /// <summary>
        /// InProximity is settable so the tracker can note which events have already fired.
        /// </summary>
        Vector3 Position { get; }
        float ProximityDistance { get; }
        bool InProximity { get; set; }
        /// <summary>
        /// Entered and Left are called as the player crosses ProximityDistance from Position.
        /// </summary>
        void OnEnteredPlayerProximity(PlayerData playerData);
        void OnLeftPlayerProximity(PlayerData playerData);
    }
}
