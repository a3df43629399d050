/*
 * Per-fish tuning set in the inspector, including the fish type, prefab, fight parameters and
 * population count.
 */
using UnityEngine;

namespace Prinelix
{
	[System.Serializable]
	public class FishingData
	{
		public FishSize FishType;
		public Interactive_FISH FishPrefab;

		public float Strength = 1f;
		public float DodgeSpeed = 1f;
		public float DodgeRate = 1f;
		public float RecoverTime = 1f;
		//How long before it starts resisting
		public float ResistTime = 1f;

		public int Population = 1;
	}
}
