// Stand-in for Rewired (input): the part the host and tests use to drive input. Actions are set
// directly (SetButton, PressButton, SetAxis) or come from the engine stand-in's keyboard and mouse
// through the default bindings below, which every player starts with and which the host may change
// before the first player is made. Action ids are the game's
// RewiredManager.Actions values; categories are the map categories the game enables and disables.
using System.Collections.Generic;
using UnityEngine;

namespace Rewired.StandIn
{
    public static class RewiredInput
    {
        // A key (or, with MouseButton >= 0, a mouse button) bound to an action in a map category.
        public readonly record struct Binding(int CategoryId, int ActionId, KeyCode Key, int MouseButton = -1, Pole Pole = Pole.Positive);

        public static int PlayerCount = 1;

        // Only the gameplay maps are on when a player is made; the game switches the others.
        public static readonly HashSet<int> CategoriesEnabledAtStart = new HashSet<int> { 0 };

        public static readonly List<Binding> DefaultBindings = new List<Binding>
        {
            // 0: gameplay
            new Binding(0, 0, KeyCode.D), new Binding(0, 0, KeyCode.A, Pole: Pole.Negative), // move right/left (axis)
            new Binding(0, 1, KeyCode.W), new Binding(0, 1, KeyCode.S, Pole: Pole.Negative), // move forward/back (axis)
            new Binding(0, 4, KeyCode.Space),       // jump, climb up
            new Binding(0, 5, KeyCode.LeftControl), // crouch, climb down
            new Binding(0, 6, KeyCode.LeftShift),   // sprint
            new Binding(0, 7, KeyCode.None, 0),     // use (reel in)
            new Binding(0, 9, KeyCode.E),           // interact (hold for the first action)
            new Binding(0, 10, KeyCode.G),          // drop the held item
            new Binding(0, 17, KeyCode.H),          // hands
            new Binding(0, 29, KeyCode.Q),          // switch the held item
            new Binding(0, 31, KeyCode.Tab),        // crafting menu
            new Binding(0, 39, KeyCode.Escape),     // cancel, skip
            // 4: menus
            new Binding(4, 31, KeyCode.Tab),        // close the crafting menu
            new Binding(4, 35, KeyCode.Q),          // previous category
            new Binding(4, 36, KeyCode.E),          // next category
            new Binding(4, 39, KeyCode.Escape),     // cancel
            // 10: vehicles
            new Binding(10, 57, KeyCode.Space),     // helicopter up
            new Binding(10, 58, KeyCode.LeftControl), // helicopter down
            new Binding(10, 64, KeyCode.D), new Binding(10, 64, KeyCode.A, Pole: Pole.Negative), // sail (axis)
            // 13: lighting a fire
            new Binding(13, 7, KeyCode.None, 0),    // strike
            new Binding(13, 4, KeyCode.Space),      // cancel
            new Binding(13, 39, KeyCode.Escape),    // cancel
        };

        // Held (1) or released (0) until changed.
        public static void SetButton(int actionId, bool held, int playerId = 0) => State(playerId, actionId).Direct = held ? 1f : 0f;

        // Down on the next frame the player's input is read, up on the one after.
        public static void PressButton(int actionId, int playerId = 0) => State(playerId, actionId).Pulse = true;

        // An axis value in [-1, 1] until changed.
        public static void SetAxis(int actionId, float value, int playerId = 0) => State(playerId, actionId).Direct = Mathf.Clamp(value, -1f, 1f);

        // Releases everything set directly and gives every player the default maps again.
        public static void Clear()
        {
            foreach (var player in ReInput.players.Players)
                player.Reset();
        }

        private static Player.ActionState State(int playerId, int actionId) => ReInput.players.GetPlayer(playerId).State(actionId);
    }
}
