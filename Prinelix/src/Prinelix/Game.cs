/*
 * Holds the global game state and a quitting flag; both are reset at the earliest start step, and
 * Application.quitting switches the state to Shutdown.
 */
using UnityEngine;

namespace Prinelix
{
    public static class Game
    {
        public static GameState State { get; set; }

        public static bool IsQuitting { get; private set; }

        // Earliest start step, before anything sets a state.
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void Initialize()
        {
            State = GameState.None;
            IsQuitting = false;
            // Removing first keeps the handler from being added twice when this runs again.
            Application.quitting -= Application_Quitting;
            Application.quitting += Application_Quitting;
        }

        private static void Application_Quitting()
        {
            IsQuitting = true;
            State = GameState.Shutdown;
        }
    }
}
