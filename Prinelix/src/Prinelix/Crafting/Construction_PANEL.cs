/*
 * A wall panel that must rest on a foundation, either directly or through a neighbor snapped to
 * one, and that adds end caps where no construction sits next to its edges. Placement collects the
 * connectors inside the panel's bounds and refreshes them, leaving its own door connectors alone,
 * then checks for caps. The flags for which caps were made are saved, and loading rebuilds the
 * caps from those flags.
 */
using Prinelix.Utilities;
using Prinelix.Serialization.Json;
using System.Collections.Generic;
using UnityEngine;

namespace Prinelix.Crafting
{
    public class Construction_PANEL : Constructing, IHaveAttribute
    {
        [Header("ATTRIBUTE")]
        [SerializeField]
        private IconType _type;

        [SerializeField]
        private GameObject _cap;
        [SerializeField]
        private Transform _leftCapPosition;
        [SerializeField]
        private Transform _rightCapPosition;

        private bool _hasLeftCap;
        private bool _hasRightCap;

        IconType IHaveAttribute.Type { get { return _type; } }

        float IHaveAttribute.GetValue()
        {
            return HealthPoints / MaximumHealthPoints;
        }

        protected override IList<Connector> GetConnectorsAtPlacement()
        {
            // Only connectors on the connector layer mask that lie inside the panel's colliders
            // count.
            return PrinelixPhysics.GetComponentsInBounds<Connector>(this.Colliders, ConnectorLayerMask);
        }

        protected override void DoPlace(IList<Connector> connectors)
        {
            base.DoPlace(connectors);
            this.CheckForCaps();
        }

        protected override void UpdateConnectorsAtPlacement(IList<Connector> connectors)
        {
            for (int i = 0; i < connectors.Count; i++)
            {
                var connector = connectors[i];
                // The panel's own door connectors are not refreshed, both among the connectors
                // found at placement and in its own list.
                if (connector.Constructing == this && connector.Type == ConnectorType.DOOR)
                    continue;
                connectors[i].Refresh();
            }
            for (int i = 0; i < this.MyConnectors.Length; i++)
            {
                var connector = MyConnectors[i];
                if (connector.Type == ConnectorType.DOOR)
                    continue;
                connector.Refresh();
            }
        }

        protected override bool CheckPlacementIsSupported(IList<Connector> connectors)
        {
            // Checks if there is a collider with type foundation at placing conponents
            foreach (Connector connector in connectors)
            {
                // Direct support: any connector found at placement that belongs to a foundation,
                // which includes floors.
                if (connector.Constructing is Construction_FOUNDATION)
                {
                    return true;
                }
            }

            // Checks if there is a neighbor supported at one of this connectors
            foreach (Connector connector in connectors)
            {
                // Indirect support: the connector's construction is itself snapped onto a
                // foundation.
                if (connector.Constructing.SnappedConnector &&
                    connector.Constructing.SnappedConnector.Constructing is Construction_FOUNDATION)
                {
                    return true;
                }
            }
            return false;
        }

        private void CheckForCaps()
        {
            // No caps are made for a panel snapped onto a half wall. Each cap test uses a sphere
            // of radius 0.14 whose center sits 0.14 below the cap point, so the sphere reaches up
            // to that point. An edge with no construction collider in that sphere gets a cap, and
            // its flag is set.
            if (SnappedConnector.Constructing.ColliderType == GhostCollider.ColliderType.WALL_HALF)
                return;


            // left check
            if (!Physics.CheckSphere(_leftCapPosition.position - (new Vector3(0, 0.14f, 0)), 0.14f, 1 << Layers.CONSTRUCTIONS))
            {
                CreateCap(_leftCapPosition.position);
                _hasLeftCap = true;
            }
            // right check
            if (!Physics.CheckSphere(_rightCapPosition.position - (new Vector3(0, 0.14f, 0)), 0.14f, 1 << Layers.CONSTRUCTIONS))
            {
                CreateCap(_rightCapPosition.position);
                _hasRightCap = true;
            }
        }

        private void CreateCap(Vector3 position)
        {
            GameObject cap = Instantiate(_cap, position, Quaternion.identity);
            // The cap becomes a child of the panel, and the identity local rotation gives it the
            // panel's rotation.
            cap.transform.parent = this.transform;
            cap.transform.localRotation = Quaternion.identity;
        }

        public override void Damage(float damage)
        {
            base.Damage(damage);
        }

        public override JObject Save()
        {
            var data = base.Save();
            // Only the flags are saved, and the cap objects are rebuilt on load.
            data.AddField("HasLeftCap", JSerializer.Serialize(_hasLeftCap));
            data.AddField("HasRightCap", JSerializer.Serialize(_hasRightCap));
            return data;
        }

        public override void Load(JObject data)
        {
            base.Load(data);
            var hasLeftCap = data.GetField("HasLeftCap");
            _hasLeftCap = hasLeftCap.GetValue<bool>();
            var hasRightCap = data.GetField("HasRightCap");
            _hasRightCap = hasRightCap.GetValue<bool>();
            // Caps come from the saved flags, not from a new physics check.
            if(_hasLeftCap)
            {
                CreateCap(_leftCapPosition.position);
            }
            if(_hasRightCap)
            {
                CreateCap(_rightCapPosition.position);
            }
        }
    }
}
