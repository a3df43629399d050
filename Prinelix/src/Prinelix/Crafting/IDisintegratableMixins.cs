/*
 * Fades an object out over three seconds and then destroys it. Disintegrate first moves the whole
 * hierarchy to the ignore-raycast layer so it can no longer be targeted. It then starts a
 * coroutine that drives every material's stippling value from 0 to 1 and finally calls Destroy.
 */
using MEC;
using System.Collections.Generic;
using UnityEngine;

namespace Prinelix.Crafting {
    public static class IDisintegratableMixins {
        private const float DISINTEGRATE_TIME = 3f;

        public static void Disintegrate(this IDisintegratable disintegratable) {
            disintegratable.transform.SetLayerRecursively(Layers.IGNORE_RAYCAST);
            Timing.RunCoroutine(Disintegrate_Sequence(disintegratable));
        }

        private static IEnumerator<float> Disintegrate_Sequence(IDisintegratable disintegratable) {
            float timer = 0f;
            float rate = 1f / DISINTEGRATE_TIME;

            while (timer < DISINTEGRATE_TIME) {
                timer += Time.deltaTime;
                // The value is the timer divided by 3 and clamped. At 1.5 s it is 0.5, and the
                // last frame, where the timer passes 3, writes exactly 1.
                Stipple(disintegratable, Mathf.Clamp01(timer * rate));
                yield return 0f;
            }

            disintegratable.Destroy();
        }

        private static void Stipple(IDisintegratable disintegratable, float value) {
            for (int i = 0; i < disintegratable.renderers.Length; i++) {
                for (int j = 0; j < disintegratable.renderers[i].materials.Length; j++) {
                    disintegratable.renderers[i].materials[j].SetFloat("_Stippling", value);
                }
            }
        }
    }
}
