/*
 * A one-shot flare: the first Use hides the lid, shows the particles and starts a timer coroutine,
 * and later Uses do nothing. After sixty one-second ticks the particles stop emitting, and five
 * seconds later they are hidden. The tick count is saved and restored, so a restored count of 40
 * leaves twenty ticks when the coroutine next runs.
 */
using Prinelix.Serialization.Json;
using System.Collections;
using UnityEngine;

namespace Prinelix.Crafting
{
    /// <summary>
    /// A flare that can be used to light the area around the player for a short duration.
    /// </summary>
    public class InteractiveObject_FLARE : InteractiveObject
    {
        [SerializeField] private GameObject _flareLid;
        [SerializeField] private GameObject _particles;

        private bool used;
        private float _flareTimer;

        public override void Use(IPlayer player)
        {
            if (!used)
            {
                used = true;
                StartFlare();
                base.Use(player);
            }
        }

        private void StartFlare()
        {
            _flareLid.SetActive(false);
            _particles.SetActive(true);
            StartCoroutine("FlareTimer");
        }

        private IEnumerator FlareTimer()
        {
            // Each pass adds one and then waits a second, so from zero the loop ends after about
            // sixty seconds.
            while (_flareTimer < 60)
            {
                _flareTimer++;
                yield return new WaitForSeconds(1);
            }
            if (_flareTimer >= 60)
            {
                _particles.GetComponent<ParticleSystem>().Stop();
                // Stop only ends emission, so the five-second wait lets particles already emitted
                // finish before the object is hidden.
                yield return new WaitForSeconds(5);
                _particles.SetActive(false);
            }
            yield return null;
        }

        public override JObject Save()
        {
            JObject data = base.Save();
            data.AddField("flareTimer", JSerializer.Serialize(_flareTimer));
            return data;
        }

        public override void Load(JObject data)
        {
            base.Load(data);
            float flareTimer = data.GetField("flareTimer").GetValue<float>();
            _flareTimer = flareTimer;
        }
    }
}
