/*
 * Holds a mission's inspector-set name, description and reward provider, and exposes them
 * read-only through IMissionData. Serializable lets Unity store it inline in the component that
 * holds it.
 */
using System;
using Prinelix.UI;
using UnityEngine;

namespace Prinelix
{
	[Serializable]
	public class MissionData : IMissionData
	{
		[SerializeField] private string _name = null;
		[SerializeField] private string _description = null;

		[SerializeField] private MissionRewardProvider _rewardProvider = null;

		public string Name { get { return _name; } }
		public string Description { get { return _description; } }
		public IMissionRewardProvider RewardProvider { get { return _rewardProvider; } }
	}
}
