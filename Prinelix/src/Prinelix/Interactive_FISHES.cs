using UnityEngine;

namespace Prinelix
{
    // A school of fish that can be speared: a hit near one of the fish catches it.
    public class Interactive_FISHES : InteractiveObject
    {
        [SerializeField] private Interactive_FISH _fishPrefab;
        [SerializeField] private Transform[] _fish;
        [SerializeField] private float _hitRadius = 0.5f;

        private Transform _hitFish;

        // The school itself is never carried.
        protected override void Awake()
        {
            base.Awake();
            CanPickUp = false;
            CanDrag = false;
        }

        // Remembers the fish within reach of the point, for CatchFish.
        public bool CheckHit(Vector3 position)
        {
            _hitFish = null;
            Transform[] fish = _fish != null && _fish.Length > 0 ? _fish : new[] { transform };
            float nearest = _hitRadius * _hitRadius;
            foreach (Transform f in fish)
            {
                float distance = f && f.gameObject.activeInHierarchy ? (f.position - position).sqrMagnitude : float.MaxValue;
                if (distance <= nearest)
                {
                    nearest = distance;
                    _hitFish = f;
                }
            }
            return _hitFish != null;
        }

        // The hit fish leaves the school as a live fish item at its place.
        public IKillable CatchFish()
        {
            if (!_hitFish || !_fishPrefab)
            {
                return null;
            }
            Interactive_FISH fish = Instantiate(_fishPrefab, _hitFish.position, _hitFish.rotation);
            if (_hitFish == transform)
            {
                Destroy();
            }
            else
            {
                _hitFish.gameObject.SetActive(false);
            }
            _hitFish = null;
            return fish;
        }
    }
}
