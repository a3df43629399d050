using UnityEngine;

namespace Prinelix
{
    // The wind's horizontal direction: it veers slowly and smoothly over the game hours, the same
    // for the same world seed and time.
    public static class Wind
    {
        private const float VEER_PER_HOUR = 0.08f;

        public static Vector3 Direction
        {
            get
            {
                float hours = (float)(GameTime.Now - GameTime.START).TotalHours;
                // Off the noise's lattice lines, where it is flat.
                float seed = (StrandedWorld.WORLD_SEED & 0xFFFF) * 0.01f + 0.5f;
                float angle = Mathf.PerlinNoise(hours * VEER_PER_HOUR, seed) * 720f;
                return Quaternion.Euler(0f, angle, 0f) * Vector3.forward;
            }
        }
    }
}
