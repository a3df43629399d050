/*
 * Each LateUpdate, once a game is running and CetoSettings, the local player and its movement all
 * exist, tops up the player's oxygen by a random 16 to 20 while the player is submerged and not
 * floating.
 */
using Prinelix;
using UnityEngine;

namespace StrandedMod;

public class Testing : MonoBehaviour
{
    private void LateUpdate()
    {
        if (Game.State == GameState.None)
            return;

        if (Singleton<CetoSettings>.Instance == null)
            return;

        if (PlayerRegistry.LocalPlayer == null)
            return;

        if (PlayerRegistry.LocalPlayer.Movement == null)
            return;

        if (!PlayerRegistry.LocalPlayer.Movement.inWater)
            return;

        // The oxygen is only added if the total stays under the cap: with MaxOxygen 100 and a draw
        // of 18, oxygen below 82 gets the boost.
        var amountOfOxygenToAdd = Random.Range(16f, 20f);

        if (PlayerRegistry.LocalPlayer.Statistics.Oxygen < PlayerRegistry.LocalPlayer.Statistics.MaxOxygen - amountOfOxygenToAdd &&
            PlayerRegistry.LocalPlayer.Movement.IsUnderwater && !PlayerRegistry.LocalPlayer.Movement.isFloating)
            PlayerRegistry.LocalPlayer.Statistics.AddOxygen(amountOfOxygenToAdd);
    }
}
