// Engine stand-in (UnityEngine): Rigidbody (state, forces queued for the next physics step), its enums,
// the joints the game uses (they hold their settings) and Collision (the OnCollision* argument).
using System;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }
    public enum RigidbodyInterpolation { None, Interpolate, Extrapolate }
    public enum CollisionDetectionMode { Discrete, Continuous, ContinuousDynamic, ContinuousSpeculative }

    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32,
        FreezeRotationZ = 64, FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
    }

    public class Rigidbody : Component
    {
        internal Vector3 _accel, _deltaV, _angAccel, _deltaW, _impactVelocity;
        internal int _stillSteps;
        internal bool _asleep;
        internal Vector3 _velocity, _angularVelocity;
        bool _kinematic;

        public Vector3 velocity { get => _velocity; set { _velocity = value; WakeUp(); } }
        public Vector3 angularVelocity { get => _angularVelocity; set { _angularVelocity = value; WakeUp(); } }
        public float mass { get; set; } = 1f;
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        public bool useGravity { get; set; } = true;
        public bool isKinematic { get => _kinematic; set { _kinematic = value; WakeUp(); } }
        public RigidbodyConstraints constraints { get; set; }
        /// <summary>
        /// interpolation and collisionDetectionMode are held but never read by the step, unlike
        /// Unity.
        /// </summary>
        public RigidbodyInterpolation interpolation { get; set; }
        public CollisionDetectionMode collisionDetectionMode { get; set; }
        public Vector3 position { get => transform.position; set { transform.position = value; WakeUp(); } }
        public Quaternion rotation { get => transform.rotation; set { transform.rotation = value; WakeUp(); } }

        internal void WakeUp() { _asleep = false; _stillSteps = 0; }

        /// <summary>
        /// Moves at once; Unity moves the body during the next physics step.
        /// </summary>
        public void MovePosition(Vector3 position) => this.position = position;
        public void MoveRotation(Quaternion rot) => rotation = rot;

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (_kinematic) return;
            float m = Mathf.Max(mass, 1e-7f);
            switch (mode)
            {
                case ForceMode.Force: _accel += force / m; break;
                case ForceMode.Acceleration: _accel += force; break;
                case ForceMode.Impulse: _deltaV += force / m; break;
                default: _deltaV += force; break;
            }
            WakeUp();
        }

        public void AddRelativeForce(Vector3 force, ForceMode mode = ForceMode.Force) => AddForce(transform.TransformDirection(force), mode);

        // The inertia is taken as the mass about every axis.
        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            if (_kinematic) return;
            float m = Mathf.Max(mass, 1e-7f);
            if (mode == ForceMode.Force || mode == ForceMode.Acceleration) _angAccel += mode == ForceMode.Force ? torque / m : torque;
            else _deltaW += mode == ForceMode.Impulse ? torque / m : torque;
            WakeUp();
        }

        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force)
        {
            AddForce(force, mode);
            AddTorque(Vector3.Cross(position - transform.position, force), mode);
        }

        // Pushes away from the explosion, fading to nothing at radius (radius 0: no fall-off).
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier = 0f, ForceMode mode = ForceMode.Force)
        {
            var dir = transform.position - (explosionPosition - Vector3.up * upwardsModifier);
            float d = dir.magnitude;
            if (explosionRadius > 0f && d > explosionRadius) return;
            float k = explosionRadius > 0f ? 1f - d / explosionRadius : 1f;
            AddForce((d > 1e-5f ? dir / d : Vector3.up) * explosionForce * k, mode);
        }
    }

    /// <summary>
    /// Only holds settings: nothing ties the bodies together or breaks the joint, unlike Unity.
    /// </summary>
    public class Joint : Component
    {
        public Rigidbody connectedBody { get; set; }
        public float breakForce { get; set; } = float.PositiveInfinity;
        public float breakTorque { get; set; } = float.PositiveInfinity;
    }

    public class FixedJoint : Joint { }

    public class Collision
    {
        public Collider collider { get; internal set; }
        public Vector3 relativeVelocity { get; internal set; }
    }
}
