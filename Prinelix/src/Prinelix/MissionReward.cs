/*
 * MissionRewardBase defines a reward's display data and its grant action. MissionRewardProvider
 * holds an inspector array of rewards, grants each one in array order, and GetRewards returns that
 * same array.
 */
using UnityEngine;

namespace Prinelix
{
	public abstract class MissionRewardBase : MonoBehaviour, IMissionReward
	{
		public abstract string Name { get; }
		public abstract int Quantity { get; }

		public abstract Sprite GetIcon();

		public abstract void DoReward();
	}

	public class MissionRewardProvider : MonoBehaviour, IMissionRewardProvider
	{
		[SerializeField] private MissionRewardBase[] _rewards = null;

		public IMissionReward[] GetRewards() { return _rewards; }

		public void DoRewards()
		{
			foreach (var reward in _rewards)
				reward.DoReward();
		}
	}
}
