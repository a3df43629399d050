/*
 * Extension methods that skin an ISkinnable and save or restore its skinning state as a JObject.
 * Skin starts disintegration and fires OnSkinned straight away, while the object still exists,
 * because destruction waits for the three-second fade.
 */
using Prinelix.Serialization.Json;

namespace Prinelix.Crafting {
    public static class ISkinnableMixins {
        public static void Skin(this ISkinnable skinnable) {
            skinnable.Disintegrate();
            skinnable.OnSkinned?.Invoke();
        }

        public static JObject SaveSkinnable(this ISkinnable skinnable) {
            var data = new JObject();

            data.AddField("CanSkin", skinnable.CanSkin);
            // The counts are written as floats here and read back as ints by LoadSkinnable.
            data.AddField("Skinned", (float)skinnable.Skinned);
            data.AddField("LeatherQuantity", (float)skinnable.LeatherQuantity);
            data.AddField("Failed", (float)skinnable.FailedAttempts);

            return data;
        }

        public static void LoadSkinnable(this ISkinnable skinnable, JObject data) {
            // Every field is optional. A missing key leaves the current value untouched, so
            // partial data still loads.
            var can = data.GetField("CanSkin");
            if (can != null) {
                skinnable.CanSkin = can.GetValue<bool>();
            }

            var skinned = data.GetField("Skinned");
            if (skinned != null) {
                skinnable.Skinned = skinned.GetValue<int>();
            }

            var leatherQuantity = data.GetField("LeatherQuantity");
            if (leatherQuantity != null) {
                skinnable.LeatherQuantity = leatherQuantity.GetValue<int>();
            }

            var failed = data.GetField("Failed");
            if (failed != null) {
                skinnable.FailedAttempts = failed.GetValue<int>();
            }
        }
    }
}
