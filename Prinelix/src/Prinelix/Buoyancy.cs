using System.Collections.Generic;
using Ceto;
using UnityEngine;

namespace Prinelix
{
    // Floats a rigidbody on the ocean: each float point is lifted by how deep it sits under the
    // waves (queried in one batch through BuoyancyManager), the body is slowed while in the water,
    // and the wind pushes it along.
    [RequireComponent(typeof(Rigidbody))]
    public class Buoyancy : MonoBehaviour, IQueryWaves
    {
        private const float WATER_RESISTANCE = 10f;

        [SerializeField] private Transform[] _floatPoints;
        // Depth at which a float point gives its full lift.
        [SerializeField] private float _floatDepth = 0.5f;
        // Lift of all points fully under, in gravities: 2 holds the points at half the float depth.
        [SerializeField] private float _lift = 2f;
        [SerializeField] private float _dampening = 0.5f;
        [SerializeField] private float _windForce = 0.2f;

        private Rigidbody _rigidbody;
        private WaveQuery[] _waveQueries = new WaveQuery[0];
        private float _currentDampening;
        private bool _windEnabled = true;
        private bool _registered;

        IEnumerable<WaveQuery> IQueryWaves.WaveQueries => _waveQueries;

        protected virtual int FloatCount => _floatPoints != null && _floatPoints.Length > 0 ? _floatPoints.Length : 1;

        protected virtual Vector3 GetFloatPosition(int index)
        {
            return _floatPoints != null && _floatPoints.Length > 0 ? _floatPoints[index].position : transform.position;
        }

        protected virtual void Awake()
        {
            _rigidbody = GetComponent<Rigidbody>();
            _currentDampening = _dampening;
        }

        protected virtual void OnEnable()
        {
            Resize();
        }

        protected virtual void OnDisable()
        {
            Unregister();
        }

        public void EnableWind(bool enabled)
        {
            _windEnabled = enabled;
        }

        public void SetDampening(float dampening)
        {
            _currentDampening = dampening;
        }

        public void ResetDampening()
        {
            _currentDampening = _dampening;
        }

        // Rebuilds the wave queries after the float points changed.
        public void Resize()
        {
            Unregister();

            _waveQueries = new WaveQuery[FloatCount];
            for (int i = 0; i < _waveQueries.Length; i++)
            {
                Vector3 position = GetFloatPosition(i);
                _waveQueries[i] = new WaveQuery(position.x, position.z) { result = new WaveQueryResult { height = Ocean.Instance.level } };
            }

            if (isActiveAndEnabled)
            {
                BuoyancyManager manager = Singleton<BuoyancyManager>.Instance;
                if (manager)
                {
                    manager.Add(this);
                    _registered = true;
                }
            }
        }

        private void Unregister()
        {
            if (_registered)
            {
                Singleton<BuoyancyManager>.Instance?.Remove(this);
                _registered = false;
            }
        }

        protected virtual void FixedUpdate()
        {
            if (_rigidbody.isKinematic || _waveQueries.Length == 0)
                return;

            float submerged = 0f;
            Vector3 lift = -Physics.gravity * _lift / _waveQueries.Length;

            for (int i = 0; i < _waveQueries.Length; i++)
            {
                WaveQuery query = _waveQueries[i];
                Vector3 position = GetFloatPosition(i);
                float depth = query.result.height - position.y;

                // The query follows its point; the manager answers it before the next step.
                query.posX = position.x;
                query.posZ = position.z;

                if (depth <= 0f)
                    continue;

                float amount = Mathf.Clamp01(depth / _floatDepth);
                submerged += amount / _waveQueries.Length;
                _rigidbody.AddForceAtPosition(lift * amount, position, ForceMode.Acceleration);
            }

            if (submerged <= 0f)
                return;

            // The water calms bobbing and rolling firmly; drifting and turning are slowed by the
            // dampening, which a sea anchor raises.
            float calm = Mathf.Clamp01(WATER_RESISTANCE * submerged * Time.deltaTime);
            float drift = Mathf.Clamp01(_currentDampening * submerged * Time.deltaTime);
            Vector3 velocity = _rigidbody.velocity;
            Vector3 angularVelocity = _rigidbody.angularVelocity;
            _rigidbody.AddForce(new Vector3(-velocity.x * drift, -velocity.y * calm, -velocity.z * drift), ForceMode.VelocityChange);
            _rigidbody.AddTorque(new Vector3(-angularVelocity.x * calm, -angularVelocity.y * drift, -angularVelocity.z * calm), ForceMode.VelocityChange);

            if (_windEnabled)
            {
                _rigidbody.AddForce(Wind.Direction * _windForce * submerged, ForceMode.Acceleration);
            }
        }
    }
}
