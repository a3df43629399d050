/*
 * Each frame, for every subscribed handler, finds the registered player nearest the handler's
 * Position and compares that distance with its ProximityDistance. The enter or leave callback
 * fires only when the result differs from the handler's InProximity flag, which is then set to
 * match.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Prinelix
{
    // Tells subscribed handlers when a player comes within their ProximityDistance of their
    // Position, and when the last one leaves it.
    public class PlayerProximityManager : Singleton<PlayerProximityManager>
    {
        private readonly List<IPlayerProximityHandler> _handlers = new List<IPlayerProximityHandler>();

        /// <summary>
        /// A handler already in the list is not added a second time.
        /// </summary>
        public void Subcribe(IPlayerProximityHandler handler)
        {
            if (!_handlers.Contains(handler))
            {
                _handlers.Add(handler);
            }
        }

        public void Unsubscribe(IPlayerProximityHandler handler)
        {
            _handlers.Remove(handler);
        }

        private void Update()
        {
            IList<IPlayer> players = PlayerRegistry.AllPlayers;
            if (players == null)
            {
                return;
            }
            // Loops over a copy, so a callback may subscribe or unsubscribe handlers without
            // breaking the loop.
            foreach (IPlayerProximityHandler handler in _handlers.ToArray())
            {
                IPlayer closest = null;
                float closestDistance = float.MaxValue;
                foreach (IPlayer player in players)
                {
                    float distance = Vector3.Distance(player.transform.position, handler.Position);
                    if (distance < closestDistance)
                    {
                        closest = player;
                        closestDistance = distance;
                    }
                }
                // A player exactly at the distance counts as inside: ProximityDistance 5 and
                // distance 5 give true.
                bool inProximity = closestDistance <= handler.ProximityDistance;
                if (inProximity != handler.InProximity)
                {
                    handler.InProximity = inProximity;
                    if (inProximity)
                    {
                        handler.OnEnteredPlayerProximity(new PlayerData(closest));
                    }
                    else
                    {
                        // With no players, closest stays null and the distance stays
                        // float.MaxValue. So a handler that was inside gets this call with a null
                        // player.
                        handler.OnLeftPlayerProximity(new PlayerData(closest));
                    }
                }
            }
        }
    }
}
