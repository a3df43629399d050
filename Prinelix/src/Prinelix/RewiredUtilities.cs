using System.Collections.Generic;
using Rewired;

namespace Prinelix
{
    /// <summary>
    /// Switches the players' controller maps. Turning every map off caches their states, and turning
    /// them on again restores the cache; switching one category while a cache is held updates it, so
    /// the restore keeps that change.
    /// </summary>
    public static class RewiredUtilities
    {
        public enum ActionCategory
        {
            Everything = -1,
            Menu = 4,
        }

        // Player id to the cached enabled state of each map category.
        private static readonly Dictionary<int, Dictionary<int, bool>> _cache = new Dictionary<int, Dictionary<int, bool>>();

        public static IList<Rewired.Player> Players => ReInput.players.Players;

        public static void SetAndCacheMapsEnabled(IList<Rewired.Player> players, bool enabled, int categoryId = (int)ActionCategory.Everything)
        {
            foreach (Rewired.Player player in players)
            {
                SetAndCacheMapsEnabled(player, enabled, categoryId);
            }
        }

        public static void SetAndCacheMapsEnabled(Rewired.Player player, bool enabled, ControllerMapPriority priority)
        {
            SetAndCacheMapsEnabled(player, enabled, (int)priority);
        }

        public static void SetAndCacheMapsEnabled(this Rewired.Player player, bool enabled, int categoryId = (int)ActionCategory.Everything)
        {
            if (player == null)
            {
                return;
            }
            _cache.TryGetValue(player.id, out Dictionary<int, bool> cache);
            if (categoryId != (int)ActionCategory.Everything)
            {
                player.controllers.maps.SetMapsEnabled(enabled, categoryId);
                if (cache != null)
                {
                    cache[categoryId] = enabled;
                }
                return;
            }
            if (!enabled)
            {
                // A cache still held (from an unmatched switch-off) is kept, so the first state wins.
                if (cache == null)
                {
                    _cache[player.id] = cache = new Dictionary<int, bool>();
                    foreach (ControllerMap map in player.controllers.maps.GetAllMaps())
                    {
                        cache[map.categoryId] = (cache.TryGetValue(map.categoryId, out bool on) && on) || map.enabled;
                    }
                }
                player.controllers.maps.SetAllMapsEnabled(false);
            }
            else if (cache != null)
            {
                foreach (ControllerMap map in player.controllers.maps.GetAllMaps())
                {
                    if (cache.TryGetValue(map.categoryId, out bool on))
                    {
                        map.enabled = on;
                    }
                }
                _cache.Remove(player.id);
            }
        }

        // The name of the first key or button bound to the action, preferring enabled maps.
        public static string GetActionElementName(this Rewired.Player player, int actionId)
        {
            ActionElementMap element = player.controllers.maps.GetFirstElementMapWithAction(actionId, true)
                ?? player.controllers.maps.GetFirstElementMapWithAction(actionId, false);
            return element != null ? element.elementIdentifierName : "Unbound";
        }
    }
}
