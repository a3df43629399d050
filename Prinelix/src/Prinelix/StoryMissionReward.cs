/*
 * A display-only reward: it shows a name and quantity, but it has no icon and grants nothing when
 * DoReward runs.
 */
using UnityEngine;

namespace Prinelix
{
	public class StoryMissionReward : MissionRewardBase
	{
		[SerializeField] private string _name = null;
		[SerializeField] private int _quantity = 0;

		public override string Name { get { return _name; } }
		public override int Quantity { get { return _quantity; } }

		public override Sprite GetIcon()
		{
			return null;
		}

		public override void DoReward()
		{
		}
	}
}
