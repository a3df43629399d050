/*
 * A rock drawn as a series of stage models, with the visible one chosen from its health fraction.
 * Damage is ignored when a pick is required, while PickMine always applies it. Both then call
 * CheckHealth with hit set, which swaps the visible stage and, if a previously shown stage was
 * hidden, spawns a resource, an optional gib and an optional sound at that stage's transform.
 * Hiding the last stage destroys the rock. Awake and Load call CheckHealth without hit, so they
 * only set the visuals.
 */
using UnityEngine;

namespace Prinelix
{
	public class InteractiveObject_MININGROCK : InteractiveObject
	{
		#region Embeded Class
		[System.Serializable]
		public class RockStage
		{
			public GameObject obj;
			public Transform trans;
		}
		#endregion

		#region Inspector Variables
		[SerializeField]
		private GameObject _spawnPrefab = null;

		[SerializeField]
		private RockStage[] _STAGES = null;

		[SerializeField]
		private AudioClip _mineAudio = null;

		[SerializeField]
		private GameObject _mineGib = null;

		[SerializeField]
		private bool _requirePick = false;
		#endregion

		#region Methods
		protected override void Awake()
		{
			base.Awake();   
			CheckHealth();
		}

		public override void Damage(float damage)
		{
			if(_requirePick)
			{
                return;
			}

			base.Damage(damage);
			CheckHealth(true);
		}

		/// <summary>
		/// Bypasses the _requirePick check that Damage applies.
		/// </summary>
		public void PickMine(float damage)
		{
			base.Damage(damage);
			CheckHealth(true);
		}

		public virtual void CheckHealth(bool hit = false)
		{
			if (_STAGES == null || _STAGES.Length == 0) return;

			// Health above the original value is cut back, so the fraction stays at or below 1.
			HealthPoints = Mathf.Min(HealthPoints, OriginalHealthPoints);

			// Example with 4 stages and OriginalHealthPoints 100: health 60 gives ceil(0.6 / 0.25)
			// = 3, so index 4 - 3 = 1 is shown. Full health shows index 0, and zero health gives
			// index 4, which hides every stage.
			int stage = Mathf.CeilToInt(HealthPoints / OriginalHealthPoints / (1.0f / _STAGES.Length));

			stage = _STAGES.Length - Mathf.Max(0, Mathf.Min(stage, _STAGES.Length));

            int prevStageIndex = -1;

			for (int i = 0; i < _STAGES.Length; ++i)
			{
				RockStage s = _STAGES[i];

				bool showObj = (i == stage);

				// Records a stage that was visible and is now being hidden. If several were
				// active, the highest index wins.
				if (!showObj && s.obj.activeSelf)
				{
					prevStageIndex = i;
				}

				s.obj.SetActive(showObj);
			}

			if (prevStageIndex >= 0 && hit)
			{
                HarvestResource(_STAGES[prevStageIndex].trans);

                // Losing the final stage on a hit leaves no model visible, so the rock object is
                // destroyed.
                if (prevStageIndex == _STAGES.Length - 1)
                {
                    Destroy(gameObject);
                }
			}
		}

		private void HarvestResource(Transform pos)
		{
			GameObject rockObj = Instantiate(_spawnPrefab, pos.position, pos.rotation) as GameObject;

			if (_mineGib != null)
			{
				GameObject _mineGibbed = Instantiate(_mineGib, pos.position, pos.rotation) as GameObject;
			}

			if (_mineAudio != null)
			{
				AudioManager.Instance.PlaySound(_mineAudio);
			}
		}
        #endregion
        #region Saving
		public override void Load(Prinelix.Serialization.Json.JObject data)
		{
			base.Load(data);

			CheckHealth();
		}
        #endregion
    }
}
