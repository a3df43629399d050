/*
 * Restores the local player from a parsed save tree, and logs instead of throwing when the player,
 * its data or the load is missing.
 */
using Prinelix.Serialization.Json;
using UnityEngine;

namespace Prinelix.Serialization
{
    public static class LegacyUtilities
    {
        public const string PLAYER_FIELD = "Player";

        // The local player's state sits under "Player" in the save file (see SaveManager.Save).
        public static void LoadPlayer(JObject data)
        {
            IPlayer player = PlayerRegistry.LocalPlayer;
            // data is null when LoadSaveFile found no readable save; the null-conditional and the
            // JObject bool test send that case to the same early return.
            JObject playerData = data?.GetField(PLAYER_FIELD);
            if (player == null || !playerData)
            {
                Debug.LogError("LegacyUtilities::LoadPlayer:: No local player or no saved player data.");
                return;
            }
            if (!SavingUtilities.Load(player, playerData))
            {
                Debug.LogError("LegacyUtilities::LoadPlayer:: Error loading the local player.");
            }
        }
    }
}
