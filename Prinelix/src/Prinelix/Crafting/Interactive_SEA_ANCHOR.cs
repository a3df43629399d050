/*
 * Raft sea anchor that the player deploys or retrieves by interacting with it. Deploy first checks
 * the ground depth at the drop point, then swaps the packed model for a deployed anchor and rope.
 * It switches off wind on the raft's buoyancy and adds dampening, registers with the buoyancy
 * manager, and starts a coroutine that holds the anchor at a fixed depth under the local wave
 * surface. Retrieve undoes all of this, and it also runs automatically when the raft's movement is
 * operated while the anchor is deployed. Only the deployed flag is saved, and loading a true value
 * re-runs Deploy.
 */
using Prinelix.Serialization.Json;
using Ceto;
using MEC;
using System.Collections.Generic;
using UnityEngine;

namespace Prinelix.Crafting {
    public class Interactive_SEA_ANCHOR : MonoBehaviour, IInteractable, IQueryWaves, ISaveable {
        /// <summary>
        /// Horizontal distance from the raft's parent to the deployed anchor, measured opposite to
        /// Wind.Direction. CanDeploy samples the ground at this same point.
        /// </summary>
        private const float DISTANCE_TO_DEPLOY = 10f;
        /// <summary>
        /// Ground height at the drop point must be at or below this value. A height of -3 is
        /// refused and -8 is allowed.
        /// </summary>
        private const float MIN_OCEAN_DEPTH_TO_DEPLOY = -5f;
        /// <summary>
        /// How far the anchor sits below the parent position at deployment, and below the wave
        /// height afterwards.
        /// </summary>
        private const float ANCHOR_DEPTH_BELOW_OCEAN = 1.1f;
        [SerializeField]
        private string _displayName = string.Empty;
        [PREFAB_PROCESSOR_GetComponentAttribute, SerializeField]
        private Selecting _selecting;
        [SerializeField]
        private Transform _packedAnchorTransform;
        [SerializeField]
        private Transform _deployedAnchorTransform;
        [SerializeField]
        private SphereCollider _deployedAnchorCollider;
        [SerializeField]
        private VerletLine _deployedAnchorRope;
        [SerializeField]
        private InteractiveObject_LIFERAFT _raft;

        private WaveQuery _anchorWaveQuery = new WaveQuery();
        private List<WaveQuery> _waveQueries;
        private CoroutineHandle _deployedSequence;

        public string GetInteractionDescription(IBase obj) {
            return Deployed ? "RETRIEVE" : "DEPLOY";
        }

        public CraftingType CraftingType { get; } = new CraftingType(AttributeType.None, InteractiveType.None);
        public bool CanInteract { get; set; } = true;
        public bool CanParent { get; set; } = false;
        public bool IsDamageable { get; } = false;
        public RaycastMode RaycastMode { get { return RaycastMode.Collider; } }
        public string DisplayName { get { return _displayName; } }
        public Selecting Selecting { get { return _selecting; } }
        public Transform TransformParent { get; set; }
        public bool Deployed { get; private set; }

        /// <summary>
        /// Lazily wraps the single anchor query in a list, so the buoyancy manager can fill in its
        /// result while the anchor is registered.
        /// </summary>
        IEnumerable<WaveQuery> IQueryWaves.WaveQueries {
            get {
                if (_waveQueries == null) {
                    _waveQueries = new List<WaveQuery>() { _anchorWaveQuery };
                }
                return _waveQueries;
            }
        }

        private void Awake() {
            _raft.VehicleMovement.Operated += RaftVehicleMovement_Operated;
        }

        /// <summary>
        /// Operating the raft's movement while the anchor is deployed pulls it in. Operated(false),
        /// or an anchor that is not deployed, does nothing.
        /// </summary>
        private void RaftVehicleMovement_Operated(bool operated) {
            if (operated && Deployed) {
                Retrieve();
            }
        }

        private void OnDestroy() {
            Singleton<BuoyancyManager>.Instance?.Remove(this);
            _raft.VehicleMovement.Operated -= RaftVehicleMovement_Operated;
        }

        public bool Interact(IPlayer player) {
            if (!Deployed) {
                if (!CanDeploy()) {
                    // Any notification already on screen is dropped so this message shows at once.
                    Singleton<NotificationSystem>.Instance.KillCurrentNotification();
                    Singleton<NotificationSystem>.Instance.NewNotification("It's too shallow to deploy the Sea Anchor!", 3f);
                    return false;
                }

                Deploy();
                return true;
            }
            else if (Deployed) {
                Retrieve();
                return true;
            }

            return false;
        }

        private void Deploy() {
            Singleton<BuoyancyManager>.Instance?.Add(this);
            _deployedAnchorTransform.gameObject.SetActive(true);
            // For example, with the parent at y=0 the anchor starts at y=-1.1, ten units opposite
            // Wind.Direction. The coroutine then re-snaps its y to the wave height every frame.
            _deployedAnchorTransform.position = transform.parent.position + Vector3.down * ANCHOR_DEPTH_BELOW_OCEAN + -Wind.Direction * DISTANCE_TO_DEPLOY;
            _deployedAnchorTransform.rotation = Quaternion.LookRotation(Wind.Direction, Vector3.up);
            _deployedAnchorCollider.enabled = true;
            // The collider center is in the collider's local space, so it is set from the anchor's
            // local position to sit on the anchor. The coroutine keeps the two in step.
            _deployedAnchorCollider.center = _deployedAnchorTransform.localPosition;
            _deployedAnchorRope.gameObject.SetActive(true);
            _packedAnchorTransform.gameObject.SetActive(false);

            // While deployed, the raft's buoyancy ignores wind and uses a dampening of 0.7.
            // Retrieve restores both.
            _raft.Buoyancy.EnableWind(false);
            _raft.Buoyancy.SetDampening(0.7f);

            _deployedSequence = Timing.RunCoroutine(Deployed_Sequence());
            Deployed = true;
        }

        public void Retrieve() {
            Singleton<BuoyancyManager>.Instance?.Remove(this);
            _deployedAnchorTransform.gameObject.SetActive(false);
            _deployedAnchorTransform.localPosition = Vector3.zero;
            _deployedAnchorCollider.enabled = false;
            _deployedAnchorCollider.center = _packedAnchorTransform.localPosition;
            _deployedAnchorRope.gameObject.SetActive(false);
            _packedAnchorTransform.gameObject.SetActive(true);

            _raft.Buoyancy.EnableWind(true);
            _raft.Buoyancy.ResetDampening();
            Timing.KillCoroutines(_deployedSequence);
            Deployed = false;
        }

        public bool InteractWithObject(IPlayer player, IBase obj) {
            return Interact(player);
        }

        private bool CanDeploy() {
            // Without a world instance there is no terrain to sample, so deployment is allowed.
            if (Singleton<StrandedWorld>.Instance == null) {
                return true;
            }

            float height = Singleton<StrandedWorld>.Instance.GetHeight(transform.parent.position + -Wind.Direction * DISTANCE_TO_DEPLOY);
            if (height > MIN_OCEAN_DEPTH_TO_DEPLOY) {
                return false;
            }

            return true;
        }

        private IEnumerator<float> Deployed_Sequence() {
            while (true) {
                // The query follows the anchor's horizontal position. Its result height, filled in
                // by the buoyancy manager, sets the anchor's y.
                _anchorWaveQuery.posX = _deployedAnchorTransform.position.x;
                _anchorWaveQuery.posZ = _deployedAnchorTransform.position.z;

                var pos = _deployedAnchorTransform.position;
                // Secondary_Wave is useful for effects, but poses some problems with duration.
                // The drag effect doesn't stick with the boat hitting a wave. Just goes back to normal wave height
                pos.y = _anchorWaveQuery.result.height - ANCHOR_DEPTH_BELOW_OCEAN;

                _deployedAnchorTransform.position = pos;
                _deployedAnchorCollider.center = _deployedAnchorTransform.localPosition;

                yield return 0f;
            }
        }

        public void Parent() { }
        public void Damage(float damage) { }
        public void Destroy() { }

        public JObject Save() {
            var data = new JObject();
            data.AddField("Deployed", Deployed);
            return data;
        }

        public void Load(JObject data) {
            // A saved deployed state calls Deploy directly, without the depth check in CanDeploy.
            var deployed = data.GetField("Deployed").GetValue<bool>();
            if (deployed) {
                Deploy();
            }
        }
    }
}
