/*
 * Base behaviour for placeable constructions. Placing runs the ghost's pose through each placement
 * modifier, writes the result back to the ghost, then asks the connector's checks whether the spot
 * is valid. Place and CheckProximity are empty hooks for subclasses. The physics overrides and
 * mass helpers do nothing when there is no rigidbody.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Prinelix.Crafting
{
	public class ConstructionObject : InteractiveObject, ICraftable
	{
		[SerializeField]
		private float _placingDistance = 4;
		[Header("CRAFTING"), SerializeField]
		private GhostCollider.ColliderType _colliderType;
		public GhostCollider.ColliderType ColliderType { get { return _colliderType; } }

		[SerializeField]
		private GameObject _ghostObject;

		[HideInInspector, SerializeField]
		private Mesh _ghostMesh;
		public Mesh GhostMesh { get { return _ghostMesh; } }

		[HideInInspector, SerializeField]
		private Renderer _ghostRenderer;
		public Renderer GhostRenderer { get { return _ghostRenderer; } }

		[SerializeField]
		private GameObject _ghostColliders;
		/// <summary>
		/// Falls back to this object's own gameObject when nothing was assigned, and caches that
		/// fallback in the field.
		/// </summary>
		public GameObject GhostColliders
		{
			get
			{
				if (!_ghostColliders)
				{
					_ghostColliders = gameObject;
				}

				return _ghostColliders;
			}
		}

		[SerializeField]
		private bool _canPlace;

		public float PlacingDistance { get { return _placingDistance; } }

		[SerializeField, PREFAB_PROCESSOR_GetComponents]
		private PlacementModifier[] _placementModifiers;

		[SerializeField, PREFAB_PROCESSOR_GetComponent]
		private Connector _myConnector;

		public bool CanPlace { get { return _canPlace; } set { _canPlace = value; } }

		public bool Placing(Transform ghost, PrinelixRay ray, float yRotation)
		{
			Placement placement = new Placement();
			placement.Position = ghost.position;
			placement.Rotation = ghost.rotation;

			// Modifiers run in array order, and each one receives the previous one's output, so
			// reordering them can change the final pose.
			for (int i = 0; i < _placementModifiers.Length; i++)
			{
				PlacementModifier modifier = _placementModifiers[i];
				placement = modifier.Modify(placement, ray);
			}

			// The adjusted pose is written to the ghost before validation, so the ghost shows it
			// even when the checks then fail.
			ghost.position = placement.Position;
			ghost.rotation = placement.Rotation;

			// Stays true when there is no connector or it has no checks; otherwise the first
			// failing check ends the loop and its false is returned.
			bool result = true;

			if (_myConnector != null)
			{
				for (int i = 0; i < _myConnector.Checks.Count; i++)
				{
					ConnectorCheck check = _myConnector.Checks[i];

					result = check.Check(placement, _myConnector);

					if (!result)
					{
						break;
					}
				}
			}

			return result;
		}

		public virtual void Place()
		{
		}

		[SerializeField]
		private UnityEvent _onCrafted;
		public UnityEvent OnCrafted { get { return _onCrafted; } }

		public virtual bool CheckProximity(Transform ghost)
		{
			return false;
		}

		public override void EnablePhysics()
		{
			base.EnablePhysics();

			// Clears every constraint so the body moves freely again, undoing the FreezeAll
			// applied in DisablePhysics.
			if (rigidbody)
			{
				rigidbody.constraints = RigidbodyConstraints.None;
			}
		}

		public override void DisablePhysics()
		{
			base.DisablePhysics();

			if (rigidbody)
			{
				rigidbody.constraints = RigidbodyConstraints.FreezeAll;
			}
		}

		public void SetRigidBodyMass(float mass)
		{
			if (rigidbody)
			{
				rigidbody.mass = mass;
			}
		}

		public float GetRigidBodyMass()
		{
			// Reports 0 rather than throwing when there is no rigidbody.
			return rigidbody ? rigidbody.mass : 0;
		}
	}
}
