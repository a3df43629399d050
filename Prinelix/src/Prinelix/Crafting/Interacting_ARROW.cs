/*
 * A projectile whose loading adds nothing beyond the base ProjectileObject behaviour.
 */
using Prinelix.Serialization.Json;
using UnityEngine;

namespace Prinelix.Crafting
{
    public class Interacting_ARROW : ProjectileObject
    {
        public override void Load(JObject data)
        {
            base.Load(data);
        }
    }
}
