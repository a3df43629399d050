/*
 * Applies player cheats every frame while a game is loaded and the mod's PlayerTweaks setting is
 * on. Update boosts swimming with flippers while sprint is held, rewrites each frozen stat to its
 * stored value and keeps three status effects applied. LateUpdate overrides the underwater
 * visibility shader value. PlayerTweaksEvent sets the frozen values and freeze flags by field
 * name. The static switches have only public setters, and PlayerSpeedStats writes the swim bases.
 */
using Prinelix.UI;
using UnityEngine;
using Prinelix;
using StrandedMod.Settings;

namespace StrandedMod
{
	public class PlayerTweaks : MonoBehaviour
	{
		public static float UnderwaterVisibility { private get; set; }

		public static bool SharkRepellent { private get; set; }
		public static bool SunBlock { private get; set; }
		public static bool BreathBoost { private get; set; }
		public static bool IsDragging { get; set; }
		
		private void Update()
		{
			if(Game.State == GameState.Load)
				return;

			if(DeveloperMode.Instance == null)
				return;

			if(DeveloperMode.Instance.Player == null)
				return;

			if(DeveloperMode.Instance.Player.Statistics == null)
				return;

			if(!ModSettingsManager.ModSettings.GeneralSettings.PlayerTweaks)
				return;

			// Runs once per component and takes the movement's own swim speeds as boost bases;
			// PlayerSpeedStats also writes these statics from its settings and sliders.
			if(!init)
			{
				PlayerTweaks.OriginalSwimSpeed = (float)Prinelix.PlayerRegistry.LocalPlayer.Movement.GetPrivateFieldValue("swimSpeed");
				PlayerTweaks.OriginalSwimBackwardSpeed = (float)Prinelix.PlayerRegistry.LocalPlayer.Movement.GetPrivateFieldValue("swimBackwardSpeed");
				PlayerTweaks.OriginalDiveSpeed = (float)Prinelix.PlayerRegistry.LocalPlayer.Movement.GetPrivateFieldValue("diveSpeed");
				init = true;
			}

			// The boost scales the stored bases, not the current field, so it never compounds: a
			// base swim speed of 2 gives 3.6 on each frame sprint is held and 2 again on release.
			// Out of water nothing is written.
			if(ModSettingsManager.ModSettings.GeneralSettings.Flippers && Prinelix.PlayerRegistry.LocalPlayer.Movement.inWater)
			{
				if(Prinelix.PlayerRegistry.LocalPlayer.Input.GetButton(PlayerButton.SPRINT))
				{
					Prinelix.PlayerRegistry.LocalPlayer.Movement.SetPrivateFieldValue("swimSpeed", PlayerTweaks.OriginalSwimSpeed * 1.8f);
					Prinelix.PlayerRegistry.LocalPlayer.Movement.SetPrivateFieldValue("swimBackwardSpeed", PlayerTweaks.OriginalSwimBackwardSpeed * 1.8f);
					Prinelix.PlayerRegistry.LocalPlayer.Movement.SetPrivateFieldValue("diveSpeed", PlayerTweaks.OriginalDiveSpeed * 1.8f);
				}
				else
				{
					Prinelix.PlayerRegistry.LocalPlayer.Movement.SetPrivateFieldValue("swimSpeed",  PlayerTweaks.OriginalSwimSpeed);
					Prinelix.PlayerRegistry.LocalPlayer.Movement.SetPrivateFieldValue("swimBackwardSpeed", PlayerTweaks.OriginalSwimBackwardSpeed);
					Prinelix.PlayerRegistry.LocalPlayer.Movement.SetPrivateFieldValue("diveSpeed", PlayerTweaks.OriginalDiveSpeed);
				}
			}

			// While any stat slider is pressed, the freezes and status effects are skipped;
			// PlayerTweaksEvent writes the stat and the frozen value from the slider instead.
			if(PlayerTweaks.IsDragging)
				return;

			if(healthFreeze)
			{
				DeveloperMode.Instance.Player.Statistics.SetPrivateFieldValue("_health", this._health);
			}
			if(calorieFreeze)
			{
				DeveloperMode.Instance.Player.Statistics.SetPrivateFieldValue("_calories", this._calories);
			}
			if(fluidFreeze)
			{
				DeveloperMode.Instance.Player.Statistics.SetPrivateFieldValue("_fluids", this._fluids);
			}
			if(oxygenFreeze)
			{
				DeveloperMode.Instance.Player.Statistics.SetPrivateFieldValue("_oxygen", this._oxygen);
			}
			if(sleepFreeze)
			{
				DeveloperMode.Instance.Player.Statistics._sleep = this._sleep;
			}

			// Each effect is applied only when absent, so it is reapplied whenever it ends.
			// SunBlock resets sunburn exposure only at that moment, not every frame.
			if(PlayerTweaks.BreathBoost && !PlayerRegistry.LocalPlayer.Statistics.HasStatusEffect(StatusEffect.BOOST_BREATH))
			{
				PlayerRegistry.LocalPlayer.Statistics.ApplyStatusEffect(StatusEffect.BOOST_BREATH);
			}
			if(PlayerTweaks.SharkRepellent && !PlayerRegistry.LocalPlayer.Statistics.HasStatusEffect(StatusEffect.SHARK_REPELLENT))
			{
				PlayerRegistry.LocalPlayer.Statistics.ApplyStatusEffect(StatusEffect.SHARK_REPELLENT);
			}
			if(PlayerTweaks.SunBlock && !PlayerRegistry.LocalPlayer.Statistics.HasStatusEffect(StatusEffect.SUNBLOCK))
			{
				PlayerRegistry.LocalPlayer.Statistics.ApplyStatusEffect(StatusEffect.SUNBLOCK);

				Sunburn sunburn = PlayerRegistry.LocalPlayer.Statistics.GetPlayerEffect<Sunburn>();
				if(sunburn != null)
				{
					sunburn.ResetExposure();
				}
			}
		}

		private void LateUpdate()
		{
			if(Game.State == GameState.Load || PlayerRegistry.LocalPlayer == null || PlayerRegistry.LocalPlayer.Movement == null || Singleton<CetoSettings>.Instance == null)
				return;

			if(!ModSettingsManager.ModSettings.GeneralSettings.PlayerTweaks)
				return;

			// Zero or less leaves the shader global alone. Otherwise it is set every frame: in
			// water to the chosen visibility, out of water back to the CetoSettings value.
			if(PlayerTweaks.UnderwaterVisibility > 0.0f)
			{
				Shader.SetGlobalFloat("_BelowVisibility", DeveloperMode.Instance.Player.Movement.inWater ? PlayerTweaks.UnderwaterVisibility : Singleton<CetoSettings>.Instance.BelowVisibility);
			}
		}

		/// <summary>
		/// The frozen stat values carry the names of the statistics fields they overwrite, because
		/// PlayerTweaksEvent uses one name string for both.
		/// </summary>
		private float _health;
		private float _calories;
		private float _fluids;
		private float _sleep;
		private float _oxygen;

		private bool healthFreeze;
		private bool calorieFreeze;
		private bool fluidFreeze;
		private bool sleepFreeze;
		private bool oxygenFreeze;

		public static float OriginalSwimSpeed;
		public static float OriginalSwimBackwardSpeed;
		public static float OriginalDiveSpeed;

		private bool init;
	}
}
