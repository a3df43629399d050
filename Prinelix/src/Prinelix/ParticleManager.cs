using UnityEngine;

namespace Prinelix
{
    // Spawns one-shot effects. The shared effects are read from the particle resource (one child per
    // effect, named as the field) when not assigned; the copies remove themselves after a while.
    public class ParticleManager : Singleton<ParticleManager>
    {
        private const string RESOURCE_PATH = "particles";
        private const float PARTICLE_LIFETIME = 5f;

        public GameObject bubbleBurst;
        public GameObject waterSplash_Small;
        public GameObject underwaterBloodHit;
        public GameObject piscusAttackBlood;
        public GameObject woodChips;

        // Where projectile trails wait while their projectile is not flying.
        public static Transform TRAIL_CONTAINER => Instance ? Instance.transform : null;

        private void Awake()
        {
            GameObject effects = Resources.Load<GameObject>(RESOURCE_PATH);
            bubbleBurst = bubbleBurst ? bubbleBurst : Find(effects, nameof(bubbleBurst));
            waterSplash_Small = waterSplash_Small ? waterSplash_Small : Find(effects, nameof(waterSplash_Small));
            underwaterBloodHit = underwaterBloodHit ? underwaterBloodHit : Find(effects, nameof(underwaterBloodHit));
            piscusAttackBlood = piscusAttackBlood ? piscusAttackBlood : Find(effects, nameof(piscusAttackBlood));
            woodChips = woodChips ? woodChips : Find(effects, nameof(woodChips));
        }

        private static GameObject Find(GameObject effects, string name)
        {
            Transform effect = effects ? effects.transform.Find(name) : null;
            return effect ? effect.gameObject : null;
        }

        public static GameObject CreateParticle(GameObject particle, Vector3 position)
        {
            return CreateParticle(particle, position, Vector3.zero);
        }

        // Null when there is no effect to copy.
        public static GameObject CreateParticle(GameObject particle, Vector3 position, Vector3 eulerAngles)
        {
            if (!particle)
            {
                return null;
            }
            GameObject instance = Instantiate(particle, position, Quaternion.Euler(eulerAngles));
            foreach (ParticleSystem system in instance.GetComponentsInChildren<ParticleSystem>())
            {
                system.Play();
            }
            Destroy(instance, PARTICLE_LIFETIME);
            return instance;
        }
    }
}
