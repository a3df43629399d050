/*
 * Whale object that caches its Whale_Creature component at Start unless it is already set. Save
 * and Load add nothing to the base behaviour.
 */
using Prinelix.Serialization.Json;

namespace Prinelix {
    public class InteractiveObject_WHALE : InteractiveObject {
        private Whale_Creature _whaleCreature;

        protected override void Start() {
            base.Start();
            if (!_whaleCreature) {
                _whaleCreature = GetComponent<Whale_Creature>();
            }
        }

        public override JObject Save() {
            var data = base.Save();

            return data;
        }

        public override void Load(JObject data) {
            base.Load(data);
        }
    }
}
