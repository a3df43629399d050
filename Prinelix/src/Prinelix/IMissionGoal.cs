namespace Prinelix
{
    using System;
    using UnityEngine;

    /// <summary>
    /// Provides an easy way of defining mission goals.
    /// </summary>
    public interface IMissionGoal
    {
        /// <summary>
        /// Location is the goal's world position for markers.
        /// </summary>
        string Name { get; }
        Vector3 Location { get; }
        /// <summary>
        /// GetCompletionPercent gives progress; UpdateCompletion fires when it changes and
        /// Completed when it finishes.
        /// </summary>
        float GetCompletionPercent();
        event Action UpdateCompletion;
        event Action Completed;
    }
}
