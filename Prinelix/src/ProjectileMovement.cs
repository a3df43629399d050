/*
 * Drives a physics projectile after launch and decides what happens when it hits something. Awake
 * parks the trail in a shared container, Initialize supplies the IProjectile used when piercing,
 * Fire disables the collider and moves the trail onto the projectile, and Reset readies a reused
 * projectile again. Each FixedUpdate points the body along its velocity, runs the pluggable
 * collision check over _projectileHead ahead, and if that misses, samples random parallel auto-aim
 * rays. A hit is resolved by the physic material's penetration kind: stick and pierce the target,
 * break, or break while dealing force and damage.
 */
using UnityEngine;
using Prinelix;
using Prinelix.UI.Crafting;
using Prinelix.Crafting;
using Prinelix.Events;
using Prinelix.Utilities;
using FullInspector;

public class ProjectileMovement : BaseBehavior
{
    [SerializeField]
    private IProjectileCollisionDetection _collisionDetection;
    [SerializeField]
    private LayerMask _collisionLayermask;
    [SerializeField]
    private LayerMask _autoAimLayermask;
    [SerializeField]
    private AudioSource _audio;
    [SerializeField]
    private GameObject _impactParticle;
    [SerializeField]
    private GameObject _gib;
    [SerializeField]
    private AudioClip _brokenAudioClip;
    [SerializeField]
    private float _projectileHead;
    [SerializeField]
    private float _projectileAutoAimRadius;
    [SerializeField]
    private float _projectileDamage;
    [SerializeField]
    private int _projectileAutoAimSamples = 8;
    [SerializeField]
    private TrailRenderer _trailRenderer;
    [PREFAB_PROCESSOR_GetComponent]
    [SerializeField]
    private Rigidbody _rigidbody;
    [PREFAB_PROCESSOR_GetComponent]
    [SerializeField]
    private Collider _collider;
    private IProjectile _projectile;
    private bool _isStuck;

    public IBase Attached { get; set; }

    /// <summary>
    /// Fetched lazily, so the property still works when the serialized field was left empty.
    /// </summary>
    public Rigidbody Rigidbody
    {
        get
        {
            if (_rigidbody == null)
            {
                _rigidbody = GetComponent<Rigidbody>();
            }

            return _rigidbody;
        }
    }

    protected override void Awake()
    {
        base.Awake();
        // The trail lives outside the projectile while idle, which is why OnDestroy removes it
        // explicitly: it may not be a child that would be destroyed along with this object.
        _trailRenderer.transform.SetParent(ParticleManager.TRAIL_CONTAINER, false);
    }

    public void Initialize(IProjectile projectile)
    {
        _projectile = projectile;
    }

    void OnDestroy()
    {
        if (_trailRenderer != null)
        {
            BravaNia.Destroy(_trailRenderer.gameObject);
        }
    }

    public void Fire()
    {
        // The collider stays off in flight, so hits come from the casts in FixedUpdate. A sticking
        // hit re-enables it.
        _collider.enabled = false;
        _trailRenderer.transform.SetParent(transform, false);
    }

    public void Reset()
    {
        _collider.enabled = true;
        _isStuck = false;
        this.Attached = null;
    }

    private Vector3 _debugPoint;

    void Update()
    {
        if (_isStuck || Rigidbody == null)
        {
            return;
        }
    }

    void FixedUpdate()
    {
        if (_isStuck || Rigidbody == null)
        {
            return;
        }

        //Goes forward towards the nose.
        if (Rigidbody.velocity != Vector3.zero)
        {
            Rigidbody.MoveRotation(Quaternion.LookRotation(Rigidbody.velocity));
        }

        RaycastHit hitInfo;
        // The forward cast reaches _projectileHead, the same nose distance used to place a stuck
        // projectile.
        if (_collisionDetection.CheckCollisions(new Ray(Rigidbody.position, transform.forward), out hitInfo, _projectileHead, _collisionLayermask.value))
        {
            OnCollision(hitInfo.rigidbody, hitInfo.collider, hitInfo.point);
        }
        else
        {
            for (var i = 0; i < _projectileAutoAimSamples; i++)
            {
                var pos = Vector3.zero;
                // Each sample is a random point in a square of side 2 × _projectileAutoAimRadius
                // in the projectile's local XY plane, rotated into world space. For example, a
                // radius of 0.1 gives offsets of up to 0.1 on each axis. The first sample that
                // hits on the auto-aim layers ends the loop.
                pos.x = Random.Range(-_projectileAutoAimRadius, _projectileAutoAimRadius);
                pos.y = Random.Range(-_projectileAutoAimRadius, _projectileAutoAimRadius);

                var startRayPoint = Rigidbody.position + Rigidbody.rotation * pos;
                if (Physics.Raycast(new Ray(startRayPoint, transform.forward), out hitInfo, _projectileHead, _autoAimLayermask.value))
                {
                    var penetration = CheckPenetration(hitInfo.collider);
                    if (penetration == PhysicMaterialPenetration.STICK)
                    {
                        // For sticking hits, the body is shifted to the sample origin so that
                        // placement in OnCollision starts from the ray that actually hit.
                        Rigidbody.position = startRayPoint;
                    }
                    OnCollision(hitInfo.rigidbody, hitInfo.collider, hitInfo.point);
                    break;
                }
            }
        }
    }

    private void OnCollision(Rigidbody rigidbody, Collider collider, Vector3 point)
    {
        // A missing collider destroys the projectile outright, since penetration is read from the
        // collider's material.
        if (collider == null)
        {
            Debug.LogError("ProjectileMovement::OnCollision:: Collider is null. What did you hit then doofus?");
            BravaNia.Destroy(this.gameObject);
            return;
        }

        var penetration = CheckPenetration(collider);
        if (penetration == PhysicMaterialPenetration.STICK)
        {
            _isStuck = true;
            _debugPoint = point;
            AudioVisual(point);

            // Momentum must be captured before velocity is zeroed; afterwards it would be zero and
            // the target would receive no impulse.
            var momentum = Rigidbody.mass * Rigidbody.velocity;
            Rigidbody.isKinematic = true;
            Rigidbody.velocity = Vector3.zero;

            // The normal is the unit direction from the body to the hit point, so the head ends
            // exactly at the point once the body is moved back by _projectileHead.
            var normal = (point - Rigidbody.position).normalized;

            //Move the projectile's head up to the collision point.
            transform.position = point - normal * _projectileHead;

            //Turn the projectile into the direction of the impact.
            transform.forward = normal;


            // The target is resolved in order: an IBase on the collider, then one on the hit
            // rigidbody, then a RagdollChild's InteractiveObject. If all of these fail, no pierce,
            // force or damage is applied.
            Attached = collider != null ? collider.GetInterface<IBase>() : null;
            if (Attached.IsNullOrDestroyed() && rigidbody != null)
            {
                Attached = rigidbody.GetInterface<IBase>();
                if (Attached.IsNullOrDestroyed())
                {
                    var ragdollChild = rigidbody.GetComponent<RagdollChild>();
                    if (ragdollChild != null)
                    {
                        Attached = ragdollChild.InteractiveObject;
                    }
                }
            }

            if (!Attached.IsNullOrDestroyed())
            {
                // Colliders on the projectile-hitbox layer take the projectile on their own
                // transform; otherwise it attaches to the resolved target's transform.
                var attach = collider.gameObject.layer == Layers.PROJECTILE_HITBOXES ?
                    collider.transform :
                    Attached.transform;

                _projectile.Pierce(attach);

                //Add force to the rigidbody being hit by the projectile.
                rigidbody?.AddForce(momentum, ForceMode.Impulse);

                // Damage goes through a Shootable on the attached target's transform, not on the
                // collider.
                var shootable = Attached.transform.GetComponent<Shootable>();
                if (shootable) { shootable.OnShot?.Invoke(_projectileDamage); }
            }


            _trailRenderer.transform.SetParent(ParticleManager.TRAIL_CONTAINER, false); // TrailRenderer messes up if the parent moves quickly.

            _collider.enabled = true; // reenable for interactions
        }
        else if (penetration == PhysicMaterialPenetration.BREAK)
        {
            Instantiate(_gib, transform.position, transform.rotation);
            EventManager.RaiseEvent(new PlayAudioEvent(_brokenAudioClip));
            BravaNia.Destroy(this.gameObject);
        }
        else if (penetration == PhysicMaterialPenetration.BREAK_DAMAGE)
        {
            var momentum = Rigidbody.mass * Rigidbody.velocity;
            // Force and damage apply only when the hit has a rigidbody; the projectile breaks
            // either way.
            rigidbody?.AddForce(momentum, ForceMode.Impulse);
            // Here the Shootable is looked up on the hit rigidbody itself, unlike the sticking
            // case, which uses the resolved IBase.
            var shootable = rigidbody != null ? rigidbody.GetComponent<Shootable>() : null;
            if (shootable) { shootable.OnShot?.Invoke(_projectileDamage); }

            if (_gib != null)
            {
                Instantiate(_gib, transform.position, transform.rotation);
            }
            EventManager.RaiseEvent(new PlayAudioEvent(_brokenAudioClip));
            BravaNia.Destroy(this.gameObject);
        }
    }

    private PhysicMaterialPenetration CheckPenetration(Collider collider)
    {
        // A collider without a shared physic material passes a null name to the lookup.
        var physicMaterialName = collider.sharedMaterial?.name;
        return PhysicMaterialUtility.GetPenetration(physicMaterialName);
    }

    private void AudioVisual(Vector3 position)
    {
        _audio.Play();
    }

    /// <summary>
    /// The blue wire sphere marks where the nose cast ends, and the red sphere marks the last stick
    /// point.
    /// </summary>
    void OnDrawGizmosSelected()
    {
        //CollisionDetection debug.
        Gizmos.color = new Color(0, 0, 1, 1.0f);
        Gizmos.DrawWireSphere(this.transform.position + this.transform.forward * _projectileHead, 0.05f);

        //Collision debug.
        Gizmos.color = Color.red;
        Gizmos.DrawSphere(_debugPoint, 0.05f);
    }
}
