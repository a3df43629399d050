using UnityEngine;

namespace Prinelix
{
    // One visible part of a weather event (rain, dust); UpdateEffect gets the event's fade, 0 to 1.
    public abstract class WeatherEventEffectBase : MonoBehaviour
    {
        public abstract void InitializeEffect(WeatherEvent weather);

        public abstract void UpdateEffect(float normalizedFade);

        public abstract void Cease();
    }
}
