/*
 * A reward that spawns copies of a prefab, taking its display name and its small icon from the
 * prefab's crafting type.
 */
using UnityEngine;
using Prinelix.UI;

namespace Prinelix
{
	public class PrefabMissionReward : MissionRewardBase
	{
		[SerializeField] private BaseObject _rewardPrefab = null;
		[SerializeField] private int _quantity = 0;

		public override string Name { get { return _rewardPrefab.DisplayName; } }
		public override int Quantity { get { return _quantity; } }

		public override Sprite GetIcon()
		{
			return Icons.GetSmallIcon(_rewardPrefab.CraftingType.AttributeType, _rewardPrefab.CraftingType.InteractiveType);
		}

		public override void DoReward()
		{
			// Spawns one instance per unit of _quantity, and at least one.
			for (int i = 0; i < Mathf.Max(1, _quantity); i++)
			{
				// Each copy is spawned with no parent at the prefab's stored position. A quantity
				// of 3 yields three copies, while 0 or -2 yields one.
				Instantiate(_rewardPrefab);
			}
		}
	}
}
