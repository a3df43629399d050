using UnityEngine;

namespace Prinelix
{
	/// <summary>
	/// Adds the helicopter turbulence warning to the shared vehicle audio: an alarm sound and a HUD
	/// light.
	/// </summary>
	public class HelicopterVehicleAudio : VehicleAudio<HelicopterVehicleMovement>
	{
		[SerializeField]
		private AudioSource _audioWarning;
		[SerializeField]
		private Light HUD_WarningLight;

		protected override void Start()
		{
			base.Start();

			if (VehicleMovement != null)
			{
				VehicleMovement.Turbulence += VehicleMovement_Turbulence;
			}

			// The warning light starts off and comes on only during a turbulence warning.
			HUD_WarningLight.enabled = false;
		}

		protected override void OnDestroy()
		{
			if (VehicleMovement != null)
			{
				VehicleMovement.Turbulence -= VehicleMovement_Turbulence;
			}

			base.OnDestroy();
		}

		protected override void VehicleMovement_Operated(bool active)
		{
			base.VehicleMovement_Operated(active);
			if (!active)
			{
				// Leaving the seat cancels any pending warning tween, so its completion callback
				// does not run later; the light and the alarm are turned off here instead.
				LeanTween.cancel(gameObject);
				HUD_WarningLight.enabled = false;
				_audioWarning.Stop();
			}
		}

		private void VehicleMovement_Turbulence()
		{
			// Turbulence is raised on every physics step of a gust, so only a new gust starts the
			// alarm. The alarm and light stay on for 2 seconds from that start.
			if (!_audioWarning.isPlaying)
			{
				_audioWarning.Play();
				HUD_WarningLight.enabled = true;
				LeanTween.cancel(gameObject);
				LeanTween.value(gameObject, 0.0f, 1.0f, 2.0f).setOnComplete(Turbulence_OnComplete);
			}
		}

		private void Turbulence_OnComplete()
		{
			HUD_WarningLight.enabled = false;
			_audioWarning.Stop();
		}
	}
}
