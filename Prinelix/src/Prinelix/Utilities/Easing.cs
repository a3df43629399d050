using UnityEngine;

namespace Prinelix.Utilities
{
    public static class Easing
    {
        // Fast start, slow finish over t in 0..1 (clamped).
        public static float EaseOut(float t, EasingType type)
        {
            t = Mathf.Clamp01(t);
            switch (type)
            {
                case EasingType.Step:
                    return t < 0.5f ? 0f : 1f;
                case EasingType.Linear:
                    return t;
                case EasingType.Sine:
                    return Mathf.Sin(t * Mathf.PI * 0.5f);
                default:
                    // Quadratic to Quintic are powers 2 to 5.
                    return 1f - Mathf.Pow(1f - t, (int)type - (int)EasingType.Quadratic + 2);
            }
        }
    }
}
