/*
 * A construction object that can be thrown, stick into something, and be recovered. Awake hands
 * the ProjectileMovement this object, keeps it disabled, and snapshots the rigidbody settings.
 * Pierce strips the rigidbody and parents the object to what it hit. Reset, which Store also runs,
 * restores those settings and re-enables dragging and parenting. Save records what the projectile
 * is stuck in by reference id and parent name, and Load reattaches it only in the deferred loading
 * pass.
 */
using Prinelix.Serialization;
using Prinelix.Serialization.Json;
using Prinelix.Utilities;
using System.Reflection;
using UnityEngine;

namespace Prinelix.Crafting
{
    /// <summary>
    /// An interactive object which has the ability to fly and pierce into an object.
    /// </summary>
    public class ProjectileObject : ConstructionObject, IProjectile, IBase
    {
        [PREFAB_PROCESSOR_GetComponent]
        [SerializeField]
        private ProjectileMovement _projectileMovement;
        [SerializeField]
        private BaseObjectProxy _proxy;

        /// <summary>
        /// Rigidbody settings captured in Awake, before any Pierce, so that Reset can restore them.
        /// </summary>
        private float _mass;
        private float _drag;
        private float _angularDrag;
        private RigidbodyInterpolation _interpolation;
        private CollisionDetectionMode _collision;

        #region Peroperties
        public ProjectileMovement ProjectileMovement { get { return _projectileMovement; } }
        public BaseObjectProxy Proxy { get { return _proxy; } }
        #endregion

        #region Update and Destroy
        protected override void Awake()
        {
            base.Awake();

            _projectileMovement.Initialize(this);
            _projectileMovement.enabled = false;

            _mass = rigidbody.mass;
            _drag = rigidbody.drag;
            _angularDrag = rigidbody.angularDrag;
            _interpolation = rigidbody.interpolation;
            _collision = rigidbody.collisionDetectionMode;

            // While a level loads, gravity and the kinematic flag are left as they are.
            if (LevelLoader.IsLoading)
            {
                return;
            }

            rigidbody.useGravity = true;
            rigidbody.isKinematic = false;
        }
        #endregion

        #region Storage
        public override bool Store()
        {
            Reset();
            return base.Store();
        }
        #endregion

        #region IProjectile
        public virtual void Reset()
        {
            colliders.EnableColliders(true, false);
            // Pierce removes the rigidbody, so this check comes before the saved settings are
            // written back.
            IPhysicalMixins.CheckRigidbody(this);

            rigidbody.mass = _mass;
            rigidbody.drag = _drag;
            rigidbody.angularDrag = _angularDrag;
            rigidbody.interpolation = _interpolation;
            rigidbody.collisionDetectionMode = _collision;

            _projectileMovement.Reset();
            _projectileMovement.enabled = false;

            // Undoes Pierce's locks so the projectile can be parented and dragged again.
            CanParent = true;
            CanDrag = true;
        }

        public virtual void Pierce(Transform transform)
        {
            colliders.EnableColliders(true, true);
            IPhysicalMixins.RemoveRigidbody(this);
            this.ParentTo(transform);

            // Keeps the stuck projectile from being reparented or dragged.
            CanParent = false;
            CanDrag = false;
        }
        #endregion

        #region Save/Load
        public override JObject Save()
        {
            JObject data = base.Save();

            //Process attached
            if (!_projectileMovement.Attached.IsNullOrDestroyed())
            {
                var attached = _projectileMovement.Attached as ISaveablePrefab;

                if (!attached.IsNullOrDestroyed())
                {
                    JObject attachedData = new JObject();
                    attachedData.AddField("AttachedId", attached.ReferenceId);
                    // Only the parent's name is saved; Load searches for it among the attached
                    // object's nested children.
                    attachedData.AddField("Parent", transform.parent.name);

                    data.AddField("ProjectileAttached", attachedData);
                }

            }

            return data;
        }

        public override void Load(JObject data)
        {
            base.Load(data);

            JObject attachedData = data.GetField("ProjectileAttached");

            //If we're tagged, add ourselves to the deferred loading
            if (attachedData)
            {
                // Deferred so that the target object has been loaded and can be found by its
                // reference id.
                LevelLoader.CurrentLoader.DeferredLoading.Add(() =>
                {
                    JObject attachedIdData = attachedData.GetField("AttachedId");
                    var attached = SavingUtilities.FindObjectByReferenceIdOfType<InteractiveObject>(attachedIdData.GetValue<string>());

                    if (attached)
                    {
                        _projectileMovement.Attached = attached;

                        JObject parentName = attachedData.GetField("Parent");
                        Transform parent = attached.transform.FindNestedChild(parentName.GetValue<string>());
                        Pierce(parent);

                        // Pierce has just reparented the projectile, so the transform data saved
                        // under its type name is applied again.
                        JObject transformData = data.GetField(transform.GetType().Name);
                        JSerializer.DeserializeInto(transformData, transform);
                    }
                    else
                    {
                        // A projectile whose target cannot be found is logged and destroyed rather
                        // than left loose.
                        Debug.LogError(string.Format("Projectile:: Couldn't find attached [{0}]", attachedIdData));
                        BravaNia.Destroy(gameObject);
                    }

                });

            }
        }
        #endregion

        #region IBase
        GameObject IBase.gameObject { get { return base.gameObject; } }
        #endregion
    }
}
