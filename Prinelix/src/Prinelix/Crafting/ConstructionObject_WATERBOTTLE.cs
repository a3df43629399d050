/*
 * A food item that also carries the crafting and placing members: a crafted event, a ghost
 * collider type, a ghost mesh and renderer, and a placing distance. Awake runs the base food
 * setup, then reads the ghost renderer and mesh from the assigned ghost object once. The
 * properties return those cached values.
 */
using UnityEngine;

namespace Prinelix.Crafting
{
    public class ConstructionObject_WATERBOTTLE : InteractiveObject_FOOD, ICraftable, IBase, IPlaceable
    {
        [Header("CRAFTING")]
        [SerializeField]
        private UnityEngine.Events.UnityEvent _onCrafted;
        [SerializeField]
        private GhostCollider.ColliderType _colliderType;
        [SerializeField]
        private GameObject _ghostObject;
        private Mesh _ghostMesh;
        private Renderer _ghostRenderer;
        [SerializeField]
        private bool _canPlace;

        public UnityEngine.Events.UnityEvent OnCrafted { get { return _onCrafted; } }
        public GhostCollider.ColliderType ColliderType { get { return _colliderType; } }
        public Mesh GhostMesh { get { return _ghostMesh; } }
        public Renderer GhostRenderer { get { return _ghostRenderer; } }
        public float PlacingDistance { get { return _placingDistance; } }
        public bool CanPlace
        {
            get { return _canPlace; }
            set { _canPlace = value; }
        }

        protected override void Awake()
        {
            base.Awake();
            // The ghost object must have both a Renderer and a MeshFilter, or Awake fails here.
            // The mesh taken is the shared mesh reference.
            _ghostRenderer = _ghostObject.GetComponent<Renderer>();
            _ghostMesh = _ghostObject.GetComponent<MeshFilter>().sharedMesh;
        }

        public bool CheckProximity(Transform ghost)
        {
            return false;
        }

        public void Place()
        {

        }

        public bool Placing(Transform ghost, PrinelixRay ray, float yRotation)
        {
            return true;
        }

        [SerializeField]
        private float _placingDistance = 4f;
    }
}
