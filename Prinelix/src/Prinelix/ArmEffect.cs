/*
 * Shows a renderer while the player statistics report a matching effect as applied and hides it
 * when that effect is removed. ArmEffect matches effects by name, and other subclasses of
 * ArmEffectBase can supply their own test.
 */
using UnityEngine;

namespace Prinelix
{
	/// <summary>
	/// ArmEffect = Player Arm Effects. These are effects that should be rendered on the players "arms".
	/// </summary>
	public class ArmEffect : ArmEffectBase
	{
		[SerializeField] private string _effectName = null;

		/// <summary>
		/// This is an exact, case-sensitive string comparison. An unset name stays null and matches
		/// only effects whose Name is null.
		/// </summary>
		protected override bool CheckPlayerEffect(PlayerEffect effect) { return effect.Name == _effectName; }
	}

	public abstract class ArmEffectBase : MonoBehaviour
	{
		[SerializeField] private Renderer _view = null;

		[SerializeField] private Statistics _statistics = null;

		protected abstract bool CheckPlayerEffect(PlayerEffect effect);

		#region Unity Events
		private void Start()
		{
			// The subscriptions are made in Start, so _statistics must be assigned in the
			// inspector before the object starts.
			_statistics.PlayerEffectApplied += PlayerStatistics_EffectApplied;
			_statistics.PlayerEffectRemoved += PlayerStatistics_EffectRemoved;
		}

		private void OnDestroy()
		{
			if (_statistics != null)
			{
				_statistics.PlayerEffectApplied -= PlayerStatistics_EffectApplied;
				_statistics.PlayerEffectRemoved -= PlayerStatistics_EffectRemoved;
			}
		}
		#endregion

		#region Player Effect Handlers
		private void PlayerStatistics_EffectApplied(PlayerEffect effect)
		{
			if (CheckPlayerEffect(effect))
				_view.enabled = true;
		}

		private void PlayerStatistics_EffectRemoved(PlayerEffect effect)
		{
			if (CheckPlayerEffect(effect))
				_view.enabled = false;
		}
		#endregion
	}
}
