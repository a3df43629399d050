/*
 * Drives a buildable piece from aiming to saving. Placing runs the placement modifiers on the
 * ghost, then sphere-casts along the aim ray for a connector to snap to; failing that, it runs its
 * own connector's checks. Place refreshes every connector overlapping its colliders and then
 * attaches the piece to a structure. That structure is the snapped connector's own if the last
 * Placing call found one, otherwise a newly spawned one, so Placing must run before Place for a
 * piece to join an existing structure. Health picks which build-level visual is active, and
 * Save/Load persist each connector's data by its index.
 */
using System;
using System.Collections.Generic;
using Prinelix.Serialization.Json;
using Prinelix.Utilities;
using Smooth.Slinq;
using UnityEngine;
using UnityEngine.Events;

namespace Prinelix.Crafting
{
    public class Constructing : BaseObject, IConstructable
    {
        /// <summary>
        /// One visual build stage; when levels exist, CheckHealth activates exactly one of them
        /// based on health.
        /// </summary>
        [Serializable]
        public class ConstructingLevel
        {
            public GameObject LevelGameObject;
        }

        /// <summary>
        /// None turns off both the free rotation and the snapped rotation in Placing; Free turns
        /// both on.
        /// </summary>
        private enum RotationMode
        {
            None,
            Free
        }

        public const float UNIT_WIDTH = 0.3f;
        public const float ONE_UNIT = 3f;
        public const float ONE_HALF_UNIT = 1.5f;
        public const float CONNECTOR_PANEL_DIAMTER = 0.6f; 
        public const float CONNECTOR_FOUNDATION_DIAMETER = 1.2f; 
        /// <summary>
        /// Minimum position change, in world units, before CheckPlacement moves a snapped ghost.
        /// </summary>
        public const float SNAPPING_THRESHOLD = 0.2f;
        public const float SPHERECAST_RADIUS = 0.3f;

        [UnityEngine.HideInInspector, UnityEngine.SerializeField, PREFAB_PROCESSOR_GetComponent]
        private Selecting _selecting;

        public Selecting Selecting
        {
            get { return _selecting; }
        }

        [Header("CRAFTING")]
        [SerializeField]
        private GhostCollider.ColliderType _colliderType;

        public GhostCollider.ColliderType ColliderType
        {
            get { return _colliderType; }
        }

        [SerializeField]
        private GameObject _gib;

        [SerializeField]
        private GameObject _structurePrefab;

        protected GameObject StructurePrefab
        {
            get { return _structurePrefab; }
        }

        private Connector _snappedConnector;

        public Connector SnappedConnector
        {
            get { return _snappedConnector; }
            set { _snappedConnector = value; }
        }

        /// <summary>
        /// Counts own wall connectors that can be set but are not currently valid.
        /// </summary>
        public int Walls
        {
            get
            {
                return Slinqable.Slinq(_myConnectors)
                    .Where(c => c.Type == ConnectorType.WALL && c.CanSet && !c.IsValid)
                    .Count();
            }
        }

        /// <summary>
        /// Becomes Placing's answer only when nothing is snapped and the connector has no checks; a
        /// snap returns true, and the checks otherwise overwrite it.
        /// </summary>
        [SerializeField]
        private bool _canPlace;

        public bool CanPlace
        {
            get { return _canPlace; }
            set { _canPlace = value; }
        }

        [SerializeField]
        private float _placingDistance = 10f;

        public float PlacingDistance
        {
            get { return _placingDistance; }
        }

        [SerializeField]
        private RotationMode _rotationMode;

        /// <summary>
        /// Step in degrees that the y rotation is rounded to while snapped.
        /// </summary>
        [SerializeField]
        private int _rotationAngle = 180;

        /// <summary>
        /// Passed to the proximity check; it stays 0 unless a subclass sets it.
        /// </summary>
        private float _proximityDistance;

        protected float ProximityDistance
        {
            get { return _proximityDistance; }
            set { _proximityDistance = value; }
        }

        /// <summary>
        /// Kept across Placing calls so that small movements while snapped do not move the ghost.
        /// </summary>
        private Placement _previousPlacement = new Placement();

        [SerializeField]
        private GameObject _ghostObject;

        [UnityEngine.HideInInspector, UnityEngine.SerializeField]
        private Mesh _ghostMesh;

        public Mesh GhostMesh
        {
            get { return _ghostMesh; }
        }

        [UnityEngine.HideInInspector, UnityEngine.SerializeField]
        private Renderer _ghostRenderer;

        public Renderer GhostRenderer
        {
            get { return _ghostRenderer; }
        }

        private Construction_STRUCTURE _structure;
        public Construction_STRUCTURE Structure
        {
            get { return _structure; }
            set
            {
                _structure = value;
                // Once a structure is assigned, CanParent becomes false; clearing the structure
                // sets it back to true.
                this.CanParent = this._structure == null;
            }
        }

        [SerializeField, PREFAB_PROCESSOR_GetComponent]
        private Connector _myConnector;

        protected Connector MyConnector
        {
            get { return _myConnector; }
        }

        /// <summary>
        /// Saved and loaded by array index, so their order must match between a save and the load
        /// that reads it.
        /// </summary>
        [UnityEngine.HideInInspector, UnityEngine.SerializeField]
        private Connector[] _myConnectors;

        public Connector[] MyConnectors
        {
            get { return _myConnectors; }
        }

        [SerializeField]
        private UnityEvent _onCrafted;

        public UnityEvent OnCrafted
        {
            get { return _onCrafted; }
        }

        [Header("PROXIMITY CHECKING")]
        [SerializeField]
        private ConstructingProximityCheckMode _proximityChecking;

        /// <summary>
        /// Created in Awake; CheckProximity depends on Awake having run first.
        /// </summary>
        private IConstructingProximityCheck _proximityCheck;

        [SerializeField, PREFAB_PROCESSOR_GetComponents]
        private PlacementModifier[] _placementModifiers;


        [SerializeField]
        private LayerMask _connectorLayerMask;

        protected LayerMask ConnectorLayerMask
        {
            get { return _connectorLayerMask; }
        }

        /// <summary>
        /// Caps HealthPoints in CheckHealth and acts as the divisor when choosing a level.
        /// </summary>
        public float MaximumHealthPoints = 100f;

        [SerializeField]
        private ConstructingLevel[] _constructingLevels;

        [SerializeField]
        private Collider[] _constructingLevelColliders;

        [SerializeField]
        [PREFAB_PROCESSOR_GetComponents]
        private Collider[] _colliders;

        protected Collider[] Colliders
        {
            get { return _colliders; }
        }

        /// <summary>
        /// Load fills Pos and Rot from the saved local transform; nothing in this class reads them.
        /// </summary>
        [UnityEngine.HideInInspector]
        public Vector3 Pos;

        [UnityEngine.HideInInspector]
        public Quaternion Rot;

        protected override void Awake()
        {
            base.Awake();
            // The proximity strategy is set before CheckHealth, so the level visuals match the
            // current health as soon as the piece spawns.
            this.InitializeProximityCheck();
            this.CheckHealth();
        }

        private void InitializeProximityCheck()
        {
            // Only the None mode gets the no-op check; every other mode uses the default check.
            if (this._proximityChecking == ConstructingProximityCheckMode.None)
            {
                this._proximityCheck = new NoConstructingProximityCheck();
            }
            else
            {
                this._proximityCheck = new DefaultConstructingProximityCheck();
            }
        }
        
        

        /// <summary>
        /// Moves the ghost to its candidate pose and reports whether it can be placed there. The
        /// first connector that the sphere-cast returns and that this piece's connector accepts
        /// becomes the snap target, and it is later read by CheckStructure.
        /// </summary>
        public virtual bool Placing(Transform ghost, PrinelixRay ray, float yRotation)
        {
            // Cleared first so that a call with no snap leaves no connector from an earlier call
            // behind.
            this._snappedConnector = null;

            Placement placement = new Placement();
            placement.Position = ghost.position;
            placement.Rotation = ghost.rotation;

            for (int i = 0; i < _placementModifiers.Length; i++)
            {
                var modifier = _placementModifiers[i];
                // Modifiers are applied in array order, and each one receives the previous one's
                // output.
                placement = modifier.Modify(placement, ray);
            }

            ghost.position = placement.Position;
            ghost.rotation = placement.Rotation;

            var result = this._canPlace;
            bool connected = false;

            // Searches along the aim ray up to the placing distance, with a radius of 0.3, on the
            // connector layers only.
            var connectors = PrinelixPhysics.GetComponentSphereCastAll<Connector>(ray.BaseRay, SPHERECAST_RADIUS, this._placingDistance, this._connectorLayerMask.value);
            
            for (int i = 0; i < connectors.Count; i++)
            {
                var other = connectors[i];
                connected = this._myConnector.ConnectTo(other, placement);
                if (connected)
                {
                    // Passes the snapped pose through the jitter filter before it is applied to
                    // the ghost.
                    placement = CheckPlacement(placement);
                    this._snappedConnector = other;
                    result = true;
                    break;
                }
            }

            if (!connected)
            {
                if( _rotationMode != RotationMode.None )
                {
                    // Free mode adds the raw yRotation to the ghost, but the checks below still
                    // use the placement's rotation from before this turn.
                    ghost.rotation *= Quaternion.Euler(new Vector3(0, yRotation, 0));
                }
                
                for (int i = 0; i < this._myConnector.Checks.Count; i++)
                {
                    var check = this._myConnector.Checks[i];
                    // Checks receive a null connector; the loop stops at the first failure, and
                    // the final check's answer is returned.
                    result = check.Check(placement, null);
                    if (!result)
                    {
                        break;
                    }
                }
            }
            else
            {
                var rotation = placement.Rotation;
                if (_rotationMode != RotationMode.None)
                {
                    // Rounds to the nearest multiple of the angle: with 90, a yRotation of 100
                    // gives round(1.11)=1, so 90; with the default 180, a yRotation of 80 gives
                    // round(0.44)=0, so 0.
                    var yRot = Mathf.Round(yRotation / this._rotationAngle) * this._rotationAngle;
                    rotation *= Quaternion.Euler(new Vector3(0f, yRot, 0f));
                }
                ghost.position = placement.Position;
                ghost.rotation = rotation;
            }

           
            
            return result;
        }

        /// <summary>
        /// Collects the connectors that overlap this piece's colliders before placing it.
        /// </summary>
        public virtual void Place()
        {
            var connectors = this.GetConnectorsAtPlacement();
            var result = true;

            if (result)
            {
                DoPlace(connectors);
            }
            else
            {
                this.Dismantle();
            }
        }

        protected virtual IList<Connector> GetConnectorsAtPlacement()
        {
            // Finds connectors inside the bounds of this piece's own colliders, limited to the
            // connector layer mask.
            return PrinelixPhysics.GetComponentsInBounds<Connector>(this._colliders, this._connectorLayerMask);
        }

        protected virtual void DoPlace(IList<Connector> connectors)
        {
            // Connectors are refreshed before the piece joins a structure.
            this.UpdateConnectorsAtPlacement(connectors);
            this.CheckStructure();
        }

        /// <summary>
        /// Refreshes the neighbouring connectors and then this piece's own, so each one
        /// re-evaluates against the current layout.
        /// </summary>
        protected virtual void UpdateConnectorsAtPlacement(IList<Connector> connectors)
        {
            for (int i = 0; i < connectors.Count; i++)
            {
                var connector = connectors[i];
                connector.Refresh();
            }

            for (int i = 0; i < _myConnectors.Length; i++)
            {
                var connector = this._myConnectors[i];
                connector.Refresh();
            }
        }

        protected virtual bool CheckPlacementIsSupported(IList<Connector> connectors)
        {
            // The base version accepts any set of connectors; subclasses can override it.
            return true;
        }

        

        public bool CheckProximity(Transform ghost)
        {
            // Delegates to the strategy chosen in Awake, passing this piece, the ghost and the
            // proximity distance.
            return this._proximityCheck.CheckProximity(this, ghost, this._proximityDistance);
        }

        /// <summary>
        /// Joins the structure of the connector snapped during the last Placing call. With no snap,
        /// it spawns a structure prefab that takes this piece's pose and layer.
        /// </summary>
        public virtual void CheckStructure()
        {
            if (this._snappedConnector != null)
            {
                Structure = this._snappedConnector.Constructing.Structure;
            }
            else
            {
                var structureGO = Instantiate(StructurePrefab);
                // If there is no StrandedWorld instance, the parent becomes null and the new
                // structure stays at the scene root.
                structureGO.transform.parent = Singleton<StrandedWorld>.Instance?.SaveDynamicContainer;
                Structure = structureGO.GetComponent<Construction_STRUCTURE>();
                Structure.transform.position = this.transform.position;
                Structure.transform.rotation = this.transform.rotation;
                Structure.gameObject.layer = base.gameObject.layer;
            }

            // The piece is detached first and then re-parented through Parent onto the structure's
            // transform.
            this.transform.parent = null;
            this.TransformParent = this.Structure.transform;
            this.Parent();

            // Local scale is reset to one under the new parent, and only then is the piece
            // registered with the structure.
            this.transform.localScale = Vector3.one;
            this.Structure.AddConstruction(this);
        }

        /// <summary>
        /// Hysteresis: with a previous position of (0,0,0), a new one at (0.15,0,0) keeps the old
        /// pose, while (0.25,0,0) replaces both position and rotation.
        /// </summary>
        protected virtual Placement CheckPlacement(Placement placement)
        {
            if ((this._previousPlacement.Position - placement.Position).magnitude > SNAPPING_THRESHOLD)
            {
                this._previousPlacement.Position = placement.Position;
                this._previousPlacement.Rotation = placement.Rotation;
            }

            return this._previousPlacement;
        }

        public virtual void CheckHealth()
        {
            // Pieces without levels skip the health clamp and any visual update.
            if (this._constructingLevels == null || this._constructingLevels.Length == 0)
            {
                return;
            }

            HealthPoints = Mathf.Min(HealthPoints, this.MaximumHealthPoints);

            var percentage = HealthPoints - 25;

            // The level comes from health minus 25, as a fraction of the maximum, divided by 0.33.
            // With a maximum of 100 and 3 levels: 100 HP gives 0.75/0.33=2.27, so level 2; 60 HP
            // gives 1.06, so level 1; 20 HP gives a negative value, which is clamped to 0.
            var currentLevel = Mathf.FloorToInt((percentage / MaximumHealthPoints) / 0.33f);
            currentLevel = Mathf.Max(0, Mathf.Min(currentLevel, this._constructingLevels.Length - 1));
            for (int i = 0; i < this._constructingLevels.Length; i++)
            {
                var level = this._constructingLevels[i];
                var active = i == currentLevel;
                level.LevelGameObject.SetActive(active);

                if (active)
                {
                    for (int h = 0; h < this._constructingLevelColliders.Length; h++)
                    {
                        // Level colliders are solid only while the last level is active; at every
                        // earlier level they are triggers.
                        this._constructingLevelColliders[h].isTrigger = currentLevel != this._constructingLevels.Length - 1;
                    }
                }
            }
        }

        public override void Damage(float damage)
        {
            base.Damage(damage);

            // Re-evaluates the build level whenever health changes through damage.
            this.CheckHealth();
        }

        public virtual void Dismantle()
        {
            transform.CheckForProjectilesInChildren();
            // The object is deactivated before it is destroyed; a gib, if one is set, spawns at
            // the piece's last pose.
            gameObject.SetActive(false);

            BravaNia.Destroy(gameObject);

            if ( _gib != null )
            {
                Instantiate(this._gib, this.transform.position, this.transform.rotation);
            }
        }

        /// <summary>
        /// Dismantles, then refreshes the connectors it overlapped (found while it still stood) so neighbours see the gap,
        /// then leaves its structure; RemoveConstruction is skipped when there is no structure.
        /// </summary>
        public override void Destroy()
        {
            var connectors = this.GetConnectorsAtPlacement();
            this.Dismantle();

            this.UpdateConnectorsAtPlacement(connectors);
            this.Structure?.RemoveConstruction(this);
        }

        public override JObject Save()
        {
            var result = base.Save();

            var connectorData = new JObject();
            
            for (int i = 0; i < this._myConnectors.Length; i++)
            {
                try
                {
                    var data = this._myConnectors[i].Save();
                    // Each connector's data is stored under the key "[i]Connector", where i is its
                    // index.
                    connectorData.AddField("[" + i + "]Connector", data);
                }
                catch( Exception ex)
                {
                    // A connector that fails to save is logged and left out, and the rest are
                    // still saved.
                    Debug.LogError("Constructing::Load:: Error saving a connector [" + this._myConnectors[i].name + "]\n" + ex);
                }
            }
            result.AddField("Connectors", connectorData);
            
            return result;
        }


        public override void Load(JObject data)
        {
            base.Load(data);
            // Level visuals are resynced right after base.Load restores state.
            this.CheckHealth();

            // The key is the runtime type name of the transform component.
            var transformJO = data.GetField(transform.GetType().Name);

            if (transformJO != null)
            {
                Pos = JSerializer.Deserialize<Vector3>(transformJO.GetField("localPosition"));
                Rot = JSerializer.Deserialize<Quaternion>(transformJO.GetField("localRotation"));
            }

            var connectorData = data.GetField("Connectors");
            for (int i = 0; i < this._myConnectors.Length; i++)
            {
                try
                {
                    // A connector whose entry is missing or fails to load is logged, and loading
                    // continues with the next one.
                    var connector = connectorData.GetField("[" + i + "]Connector");

                    this._myConnectors[i].Load(connector);
                }
                catch (Exception ex)
                {
                    Debug.LogError("Constructing::Load:: Error loading a connector [" + this._myConnectors[i].name + "]\n" + ex);
                }
            }
        }

        GameObject IBase.gameObject
        {
            // Satisfies IBase by returning this component's own GameObject.
            get => gameObject;
        }
    }
}
