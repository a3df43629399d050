/*
 * Floating raft structure. Buoyancy pieces are listed in StructureBuoyancy, and the structure's
 * origin is kept at their average position. Damage is routed to the raft piece under the local
 * player's last raycast. The rigidbody is saved with the structure, and load restores it and
 * rebuilds the buoyancy list through the level loader's queues.
 */
using Prinelix.Serialization.Json;
using System.Linq;
using UnityEngine;

namespace Prinelix.Crafting
{
	[RequireComponent(typeof(Rigidbody))]
	public class Construction_STRUCTURE_RAFT: Construction_STRUCTURE, IDraggable, ISelectable
	{
		[SerializeField]
		private StructureBuoyancy _structureBuoyancy;
		public StructureBuoyancy StructureBuoyancy { get { return _structureBuoyancy; } }

		public bool IsPlatform { get; set; }

		public bool CanDrag { get; set; } = true;
		public bool IsDragging { get; set; }

		public bool NonKinematic { get { return _nonKinematic; } }
		[SerializeField]
		private bool _nonKinematic;

		public float CurrentDrag { get; set; }
		public float CurrentAngularDrag { get; set; }

		[SerializeField, PREFAB_PROCESSOR_GetComponent]
		private Selecting _selecting;
		public Selecting Selecting { get { return _selecting; } }

		protected override void Awake()
		{
			base.Awake();

			// The drag values are cached before anything else touches the rigidbody.
			CurrentDrag = rigidbody.drag;
			CurrentAngularDrag = rigidbody.angularDrag;

			// During loading the rigidbody is not initialised here; Load queues its restoration on
			// PhysicalLoading instead.
			if (LevelLoader.IsLoading)
				return;

			this.InitializeRigidbody(_nonKinematic);
		}

		public override void Damage(float damage)
		{
			RaycastHit hitInfo = PlayerRegistry.LocalPlayer.GameInput.Raycaster.LastHitInfo;

			// The hit collider decides which raft piece takes the damage, so this depends on the
			// local player's last raycast having hit this raft.
			Construction_RAFT raft = hitInfo.collider.GetComponent<Construction_RAFT>();

			if(raft != null)
			{
				raft.Damage(damage);

				// Once no buoyancy pieces remain, the whole structure is destroyed.
				if (_structureBuoyancy.RaftBuoyancys.Count == 0)
				{
					Destroy();
				}
			}
		}

		public override void Recenter()
		{
			// Position
			Vector3 center = Vector3.zero;

			// Only buoyancy pieces set the centre; other constructions are detached and reattached
			// purely so they keep their world positions when the parent moves.
			for (int i = 0; i < StructureBuoyancy.RaftBuoyancys.Count; i++)
			{
				center += StructureBuoyancy.RaftBuoyancys[i].transform.position;
				StructureBuoyancy.RaftBuoyancys[i].transform.parent = null;
			}

			for (int i = 0; i < Constructions.Count; i++)
			{
				Constructions[i].transform.parent = null;
			}

			center /= StructureBuoyancy.RaftBuoyancys.Count;

			transform.position = center;


			for (int i = 0; i < StructureBuoyancy.RaftBuoyancys.Count; i++)
			{
				StructureBuoyancy.RaftBuoyancys[i].transform.parent = transform;
			}

			for (int i = 0; i < Constructions.Count; i++)
			{
				Constructions[i].transform.parent = transform;
			}
		}

		public void EnablePhysics()
		{
		}

		public void DisablePhysics()
		{
		}

		public override JObject Save()
		{
			JObject data = base.Save();

			JObject jsonRigidbody = JSerializer.Serialize(rigidbody);

			// Stored under the key "Rigidbody", taken from the type name.
			data.AddField(typeof(Rigidbody).Name, jsonRigidbody);

			return data;
		}

		public override void Load(JObject data)
		{
			base.Load(data);

			LevelLoader.CurrentLoader.PhysicalLoading.Add(() => this.LoadRigidbody(data));

			// Queued after the base class's deferred reparenting entries, and rebuilt from
			// whatever RaftBuoyancy components are children at that point.
			LevelLoader.CurrentLoader.DeferredLoading.Add(delegate
			{
				StructureBuoyancy.RaftBuoyancys = GetComponentsInChildren<RaftBuoyancy>().ToList();
				StructureBuoyancy.Resize();
			});
		}
	}
}
