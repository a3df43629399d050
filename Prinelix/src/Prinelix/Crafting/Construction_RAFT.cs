/*
 * Raft floor piece that keeps its parent raft structure's buoyancy list current. When the piece
 * joins or leaves a RAFT-type structure, it adds or removes its RaftBuoyancy, then recenters and
 * resizes that structure. Damage is refused while certain attachment connectors report not valid.
 */
using UnityEngine;

namespace Prinelix.Crafting
{
	public class Construction_RAFT : Construction_FOUNDATION
	{
		[SerializeField, PREFAB_PROCESSOR_GetComponent]
		private RaftBuoyancy _raftBuoyancy;

		protected override Placement CheckPlacement(Placement placement)
		{
			// Placement passes through unchanged, so rafts get no adjustment from the foundation
			// placement step.
			return placement;
		}

		public override void CheckStructure()
		{
			base.CheckStructure();

			if (MyConnector.Type == ConnectorType.RAFT)
			{
				Construction_STRUCTURE_RAFT raft = Structure as Construction_STRUCTURE_RAFT;

				// The piece must be in the list before Recenter, because the raft structure's
				// Recenter averages the positions of exactly these buoyancy entries.
				raft.StructureBuoyancy.RaftBuoyancys.Add(_raftBuoyancy);
				raft.Recenter();
				raft.StructureBuoyancy.Resize();
			}
		}

		public override void Damage(float damage)
		{
			for (int i = 0; i < MyConnectors.Length; i++)
			{
				Connector myConnector = MyConnectors[i];

				// Any floor, mast, motor or outrigger connector that reports not valid blocks the
				// damage entirely; the player gets a notification and base.Damage is never
				// reached.
				if ((myConnector.Type == ConnectorType.RAFT_FLOOR || myConnector.Type == ConnectorType.VEHICLE_MAST || myConnector.Type == ConnectorType.VEHICLE_MOTOR || myConnector.Type == ConnectorType.OUTRIGGER) && !myConnector.IsValid)
				{
					Singleton<NotificationSystem>.Instance.KillCurrentNotification();
					Singleton<NotificationSystem>.Instance.NewNotification("I can't destroy this. It supports other buildings.");

					return;
				}
			}

			base.Damage(damage);
		}

		public override void Destroy()
		{
			base.Destroy();

			if (MyConnector.Type == ConnectorType.RAFT)
			{
				Construction_STRUCTURE_RAFT raft = Structure as Construction_STRUCTURE_RAFT;

				// Removing before Recenter keeps the destroyed piece out of the averaged centre.
				raft.StructureBuoyancy.RaftBuoyancys.Remove(_raftBuoyancy);
				raft.Recenter();
				raft.StructureBuoyancy.Resize();
			}
		}
	}
}
