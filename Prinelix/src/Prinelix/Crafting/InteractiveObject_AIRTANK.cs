/*
 * Air tank item. Using it underwater refills the local player's oxygen and spends one durability
 * point; otherwise it plays an empty sound.
 */
using UnityEngine;

namespace Prinelix.Crafting
{
	public class InteractiveObject_AIRTANK : InteractiveObject
	{
		[SerializeField]
		private AudioClip _emptyAudioClip;

		public override void Use(IPlayer player)
		{
			// Needs durability left, oxygen below max, and the local player in water but not
			// floating. If any condition fails, only the empty sound plays.
			if (DurabilityPoints > 0 && PlayerRegistry.LocalPlayer.Statistics.Oxygen < PlayerRegistry.LocalPlayer.Statistics.MaxOxygen && PlayerRegistry.LocalPlayer.Movement.inWater && !PlayerRegistry.LocalPlayer.Movement.isFloating)
			{
				--DurabilityPoints;

				// At zero the display name switches to the empty name, and the value is clamped so
				// it never goes negative.
				if (DurabilityPoints <= 0)
				{
					DurabilityPoints = 0;
					DisplayName = EmptyDisplayName;
				}

				PlayerRegistry.LocalPlayer.Statistics.AddOxygen(PlayerRegistry.LocalPlayer.Statistics.MaxOxygen);
				ParticleManager.CreateParticle(Singleton<ParticleManager>.Instance.bubbleBurst, transform.position);

				base.Use(player);
			}
			else
			{
				Singleton<AudioManager>.Instance.PlaySound(_emptyAudioClip);
			}
		}
	}
}
