/*
 * Ties one stat slider to a field of the local player's statistics and to the matching freeze
 * fields of PlayerTweaks. Input holds the field name used on both objects, and Multi makes the
 * slider one seventh of the stat. Each frame the slider follows the stat, or drives it while
 * pressed. The toggle under Parent stores the slider value as the frozen value and sets both the
 * freeze flag and the saved setting. Init restores the slider and toggle from the game and the
 * settings.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Prinelix;
using StrandedMod.Settings;

namespace StrandedMod
{
	public class PlayerTweaksEvent : MonoBehaviour, IPointerDownHandler, IEventSystemHandler, IPointerUpHandler
	{
		/// <summary>
		/// Called by PlayerTweaksPanel as it adds this component, so the listener is in place
		/// before Init restores the toggle, also while the window is closed.
		/// </summary>
		public void InitializeToggle()
		{
			Transform parent = this.Parent;

			// Turning the toggle on captures the slider value once as the frozen value, times 7
			// when Multi is set, so slider 50 freezes the stat at 350. Turning it off only clears
			// the flag and setting; the stored value stays.
			parent.GetComponentInChildren<Toggle>().onValueChanged.AddListener((value) => {
				if(value)
				{
					if(this.Multi)
						Singleton<PlayerTweaks>.Instance.SetPrivateFieldValue(Input, this.GetComponent<UnityEngine.UI.Slider>().value * 7);
					else
						Singleton<PlayerTweaks>.Instance.SetPrivateFieldValue(Input, this.GetComponent<UnityEngine.UI.Slider>().value);

					// An Input matching none of these names sets no flag or setting.
					if(Input == "_health")
					{
						Singleton<PlayerTweaks>.Instance.SetPrivateFieldValue("healthFreeze", true);
						ModSettingsManager.ModSettings.PlayerTweaks.HealthFreeze = true;
					}
					if(Input == "_calories")
					{
						Singleton<PlayerTweaks>.Instance.SetPrivateFieldValue("calorieFreeze", true);
						ModSettingsManager.ModSettings.PlayerTweaks.CalorieFreeze = true;
					}
					if(Input == "_fluids")
					{
						Singleton<PlayerTweaks>.Instance.SetPrivateFieldValue("fluidFreeze", true);
						ModSettingsManager.ModSettings.PlayerTweaks.FluidFreeze = true;
					}
					if(Input == "_sleep")
					{
						Singleton<PlayerTweaks>.Instance.SetPrivateFieldValue("sleepFreeze", true);
						ModSettingsManager.ModSettings.PlayerTweaks.SleepFreeze = true;
					}
					if(Input == "_oxygen")
					{
						Singleton<PlayerTweaks>.Instance.SetPrivateFieldValue("oxygenFreeze", true);
						ModSettingsManager.ModSettings.PlayerTweaks.BreathFreeze = true;
					}
				}
				else
				{
					if(Input == "_health")
					{
						Singleton<PlayerTweaks>.Instance.SetPrivateFieldValue("healthFreeze", false);
						ModSettingsManager.ModSettings.PlayerTweaks.HealthFreeze = false;
					}
					if(Input == "_calories")
					{
						Singleton<PlayerTweaks>.Instance.SetPrivateFieldValue("calorieFreeze", false);
						ModSettingsManager.ModSettings.PlayerTweaks.CalorieFreeze = false;
					}
					if(Input == "_fluids")
					{
						Singleton<PlayerTweaks>.Instance.SetPrivateFieldValue("fluidFreeze", false);
						ModSettingsManager.ModSettings.PlayerTweaks.FluidFreeze = false;
					}
					if(Input == "_sleep")
					{
						Singleton<PlayerTweaks>.Instance.SetPrivateFieldValue("sleepFreeze", false);
						ModSettingsManager.ModSettings.PlayerTweaks.SleepFreeze = false;
					}
					if(Input == "_oxygen")
					{
						Singleton<PlayerTweaks>.Instance.SetPrivateFieldValue("oxygenFreeze", false);
						ModSettingsManager.ModSettings.PlayerTweaks.BreathFreeze = false;
					}
				}
			});
		}

		/// <summary>
		/// Health, calories, fluids and sleep come in as percent times 100, so HealthPercent 0.42
		/// gives 42; oxygen comes in as its raw value.
		/// </summary>
		public void Init()
		{
			Transform parent = this.Parent;

			if(Input == "_health")
			{
				// The slider takes the live stat first: setting isOn fires the toggle listener when
				// the value changes, and the listener captures the slider value. The toggle is
				// searched for inactive too, as the window is closed at the start of a game.
				this.GetComponent<Slider>().value = PlayerRegistry.LocalPlayer.Statistics.HealthPercent * 100;
				parent.GetComponentInChildren<Toggle>(true).isOn = ModSettingsManager.ModSettings.PlayerTweaks.HealthFreeze;
			}
			if(Input == "_calories")
			{
				this.GetComponent<Slider>().value = PlayerRegistry.LocalPlayer.Statistics.CaloriesPercent * 100;
				parent.GetComponentInChildren<Toggle>(true).isOn = ModSettingsManager.ModSettings.PlayerTweaks.CalorieFreeze;
			}
			if(Input == "_fluids")
			{
				this.GetComponent<Slider>().value = PlayerRegistry.LocalPlayer.Statistics.FluidsPercent * 100;
				parent.GetComponentInChildren<Toggle>(true).isOn = ModSettingsManager.ModSettings.PlayerTweaks.FluidFreeze;
			}
			if(Input == "_sleep")
			{
				this.GetComponent<Slider>().value = PlayerRegistry.LocalPlayer.Statistics.SleepPercent * 100;
				parent.GetComponentInChildren<Toggle>(true).isOn = ModSettingsManager.ModSettings.PlayerTweaks.SleepFreeze;
			}
			if(Input == "_oxygen")
			{
				this.GetComponent<Slider>().value = PlayerRegistry.LocalPlayer.Statistics.Oxygen;
				parent.GetComponentInChildren<Toggle>(true).isOn = ModSettingsManager.ModSettings.PlayerTweaks.BreathFreeze;
			}
		}

		private void Update()
		{
			// Added at setup, the component also runs while the window is open in the main menu.
			if(DeveloperMode.Instance == null || DeveloperMode.Instance.Player == null)
				return;

			// IsDragging is shared, so while any slider is pressed every row refreshes its own
			// frozen value from its own slider, not just the pressed row.
			if(PlayerTweaks.IsDragging)
			{
				if(this.Multi)
					Singleton<PlayerTweaks>.Instance.SetPrivateFieldValue(Input, this.GetComponent<UnityEngine.UI.Slider>().value * 7);
				else
					Singleton<PlayerTweaks>.Instance.SetPrivateFieldValue(Input, this.GetComponent<UnityEngine.UI.Slider>().value);
			}

			// Only the pressed row writes the stat. The other rows read it back, dividing by 7 for
			// Multi, so a stat of 700 puts the slider at 100.
			if(this.drag)
			{
				if(this.Multi)
					DeveloperMode.Instance.Player.Statistics.SetPrivateFieldValue(Input, this.GetComponent<UnityEngine.UI.Slider>().value * 7);
				else
					DeveloperMode.Instance.Player.Statistics.SetPrivateFieldValue(Input, this.GetComponent<UnityEngine.UI.Slider>().value);
			}
			else
			{
				if(this.Multi)
					this.GetComponent<Slider>().value = (float)DeveloperMode.Instance.Player.Statistics.GetPrivateFieldValue(Input) / 7;
				else
					this.GetComponent<Slider>().value = (float)DeveloperMode.Instance.Player.Statistics.GetPrivateFieldValue(Input);
			}

			// The label is rebuilt every frame from the slider value, with two decimals.
			this.Parent.GetComponentInChildren<UnityEngine.UI.Text>().text = this.LabelText.ColorUppercase("FFFFFF") + " : " + this.GetComponent<Slider>().value.ToString("0.00");
		}

		/// <summary>
		/// Sets the shared flag, which PlayerTweaks and every row read, and this row's own flag,
		/// which only this row reads; release clears both.
		/// </summary>
		public void OnPointerDown(PointerEventData eventData)
		{
			PlayerTweaks.IsDragging = true;
			this.drag = true;
		}

		public void OnPointerUp(PointerEventData eventData)
		{
			PlayerTweaks.IsDragging = false;
			this.drag = false;
		}

		private bool drag;

		/// <summary>
		/// Name of the field written on both the statistics and PlayerTweaks, such as _health; the
		/// freeze flag and setting are chosen from it.
		/// </summary>
		public string Input;

		public UnityEngine.Transform Parent;

		public string LabelText;

		public bool Multi;
	}
}
