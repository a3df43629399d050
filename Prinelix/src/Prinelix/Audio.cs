/*
 * Plays the player's sound effects in response to movement and statistics events, once SetPlayer
 * has wired them up. One-shot clips (jump, landing, eating, drinking, gasps) all go through one
 * source, which is stopped before each new clip, so a new sound cuts off the previous one. No clip
 * plays while a level is loading. Two more sources carry the drowning and heavy-breathing sounds,
 * whose volumes follow oxygen and stamina. Diving or resurfacing switches which of those two
 * sources is playing.
 */
using UnityEngine;
using Prinelix.Utilities;

namespace Prinelix
{
	public class Audio : MonoBehaviour, INeedPlayerComponent
	{
		[SerializeField] private AudioSource _audio = null;
		[SerializeField] private AudioSource _sourceDrowning = null;
		[SerializeField] private AudioSource _sourceHeavyBreathing = null;

		[SerializeField] private AudioClip[] _jump = null;
		[SerializeField] private AudioClip[] _landGround = null;
		[SerializeField] private AudioClip[] _landWater = null;

		[SerializeField] private AudioClip[] _airGaspQuick = null;
		[SerializeField] private AudioClip[] _airGaspLight = null;
		[SerializeField] private AudioClip[] _airGaspMed = null;
		[SerializeField] private AudioClip[] _airGaspHeavy = null;

		[SerializeField] private AudioClip _eat = null;
		[SerializeField] private AudioClip _drink = null;

		public AudioClip sharkAttack;
		public AudioClip[] Loot_Reward;


		private IPlayer _player;
		public IPlayer Player { get { return _player; } }

		#region INeedPlayerComponent
		public void SetPlayer(IPlayer player)
		{
			_player = player;
			_player.Movement.Jumped += PlayerMovement_Jumped;
			_player.Movement.Landed += PlayerMovement_Landed;
			_player.Statistics.Ate += PlayerStatistics_Ate;
			_player.Statistics.Drank += PlayerStatistics_Drank;
			_player.Statistics.Dived += PlayerStatistics_Dived;
			_player.Statistics.Resurfaced += PlayerStatistics_Resurfaced;
			_player.Statistics.OxygenUpdated += PlayerStatistics_OxygenUpdated;
			_player.Statistics.StaminaUpdated += PlayerStatistics_StaminaUpdated;

			// Heavy breathing starts at zero volume, so later stamina updates only need to change
			// its volume rather than start it.
			_sourceHeavyBreathing.volume = 0.0f;
			_sourceHeavyBreathing.Play();
		}
		#endregion
		
		#region Unity Events
		private void OnDestroy()
		{
			// _player is null when SetPlayer was never called, and then there is nothing to
			// unsubscribe.
			if (_player != null)
			{
				_player.Movement.Jumped -= PlayerMovement_Jumped;
				_player.Movement.Landed -= PlayerMovement_Landed;
				_player.Statistics.Ate -= PlayerStatistics_Ate;
				_player.Statistics.Drank -= PlayerStatistics_Drank;
				_player.Statistics.Dived -= PlayerStatistics_Dived;
				_player.Statistics.Resurfaced -= PlayerStatistics_Resurfaced;
				_player.Statistics.OxygenUpdated -= PlayerStatistics_OxygenUpdated;
				_player.Statistics.StaminaUpdated -= PlayerStatistics_StaminaUpdated;
			}
		}
		#endregion
		
		#region Event Handlers
		private void PlayerMovement_Jumped()
		{
			PlaySoundRange(_jump);
		}

		private void PlayerMovement_Landed(LandType land)
		{
			PlaySoundRange(land == LandType.Ground ? _landGround : _landWater);
		}

		private void PlayerStatistics_Ate()
		{
			PlaySound(_eat);
		}

		private void PlayerStatistics_Drank()
		{
			PlaySound(_drink);
		}

		private void PlayerStatistics_Dived()
		{
			_sourceHeavyBreathing.Stop();
			_sourceDrowning.volume = 0.0f;
			_sourceDrowning.Play();
		}

		private void PlayerStatistics_Resurfaced(float underwaterTime)
		{
			_sourceDrowning.Stop();

			_sourceHeavyBreathing.volume = 0.0f;
			_sourceHeavyBreathing.Play();

			// The thresholds are strict. For example, 25 seconds gives a heavy gasp, exactly 20
			// gives a medium one, 11 a light one, and 2 or less gives no gasp at all.
			if (underwaterTime > 20)
			{
				PlaySoundRange(_airGaspHeavy);
			}
			else if (underwaterTime > 12)
			{
				PlaySoundRange(_airGaspMed);
			}
			else if (underwaterTime > 10)
			{
				PlaySoundRange(_airGaspLight);
			}
			else if (underwaterTime > 2)
			{
				PlaySoundRange(_airGaspQuick);
			}
		}

		private void PlayerStatistics_OxygenUpdated(float oxygen)
		{
			var drownTimerVolume = 1.0f - Easing.EaseOut(PrinelixMath.Normalize(oxygen, 0.0f, 0.5f), EasingType.Quadratic);
			// At 0.5 oxygen or more the drowning sound is silent. Below that, its volume is one
			// minus the eased, normalized oxygen.
			_sourceDrowning.volume = oxygen < 0.5f ? drownTimerVolume : 0.0f;
		}

		private void PlayerStatistics_StaminaUpdated(float stamina)
		{
			var heavyBreathingVolume = 1.0f - Easing.EaseOut(PrinelixMath.Normalize(stamina, 0.0f, 0.5f), EasingType.Quintic);
			// This has the same shape as the oxygen mapping but uses a quintic curve. At stamina
			// 0.5 or above the breathing is muted.
			_sourceHeavyBreathing.volume = stamina < 0.5f ? heavyBreathingVolume : 0.0f;
		}
		#endregion

		public void PlaySound(AudioClip clip)
		{
			if (clip == null)
				return;

			StopAudio();
			PlayClip(clip);
		}

		public void PlaySoundRange(AudioClip[] clips)
		{
			// An empty array plays nothing and leaves the current sound running.
			if (clips.Length == 0)
				return;

			StopAudio();
			// The integer overload of Random.Range excludes its upper bound, so the index always
			// falls inside the array.
			PlayClip(clips[Random.Range(0, clips.Length)]);
		}

		private void PlayClip(AudioClip clip)
		{
			if (LevelLoader.IsLoading)
				return;

			_audio.PlayOneShot(clip);

		}

		public void StopAudio()
		{
			_audio.Stop();
		}
	}
}
