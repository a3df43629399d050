/*
 * Gyrocopter build site. It reports progress as the share of required pieces collected. Once every
 * connector on every piece reports not valid, it replaces itself with the gyrocopter prefab at its
 * own pose.
 */
using Prinelix.Utilities;
using System.Linq;
using UnityEngine;

namespace Prinelix.Crafting
{
	public class Construction_STRUCTURE_GYRO : Construction_STRUCTURE, ISelectable, IHaveAttribute
	{
		[SerializeField, PREFAB_PROCESSOR_GetComponent]
		private Selecting _selecting;
		[SerializeField]
		private GameObject _gyrocopterPrefab;
		[SerializeField]
		private int _piecesRequired;

		[SerializeField, Header("ATTRIBUTE")]
		private IconType _type;
		public Selecting Selecting { get { return _selecting; } }

		GameObject IBase.gameObject { get { return gameObject; } }

		public IconType Type { get { return _type; } }

		float IHaveAttribute.GetValue()
		{
			// Float division, so 3 of 6 required pieces gives 0.5.
			return (float)Constructions.Count / _piecesRequired;
		}

		public override void AddConstruction(Constructing constructing)
		{
			base.AddConstruction(constructing);

			// All() is true when there are no connectors to test, so pieces without connectors
			// never block completion.
			bool allConnectorsInvalid = Constructions.All(construction => construction.MyConnectors.All(connector => !connector.IsValid));

			if (!allConnectorsInvalid)
				return;

			GameObject gyrocopter = Instantiate(_gyrocopterPrefab);
			gyrocopter.transform.position = transform.position;
			gyrocopter.transform.rotation = transform.rotation;
			gameObject.Destroy();
		}

		public override void Recenter()
		{
			// Skipped during level loading, when pieces are positioned from saved local poses
			// instead.
			if (LevelLoader.IsLoading)
				return;

			Vector3 center = Vector3.zero;

			for (int i = 0; i < Constructions.Count; i++)
			{
				center += Constructions[i].transform.position;
				// Pieces are detached before the parent moves and reattached afterwards, so they
				// keep their world positions. For pieces at x=0 and x=4 the structure moves to
				// x=2.
				Constructions[i].transform.parent = null;
			}

			center /= Constructions.Count;

			transform.position = center;

			for (int i = 0; i < Constructions.Count; i++)
			{
				Constructions[i].transform.parent = transform;
			}
		}
	}
}
