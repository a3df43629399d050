/*
 * Binds eight slider rows in a UI panel to the local player's movement component. Awake finds each
 * row by child name. Start fills each slider and its label from the mod settings, and gravity from
 * the movement's own field. Only after that does Initialize push the stored speeds into the
 * movement and attach the listeners. From then on, each slider change updates its label and writes
 * the movement field of the same name; every change except gravity is also saved to the mod
 * settings. The swim, swim backward and dive values are also copied into the static bases that
 * PlayerTweaks multiplies for its flippers boost.
 */
using UnityEngine;
using StrandedMod.Settings;

namespace StrandedMod
{
	/// <summary>
	/// Expects child objects named WalkSpeed, WalkBackwardSpeed, RunSpeed, SwimSpeed,
	/// SwimBackwardSpeed, DiveSpeed, JumpHeight and Gravity, each holding a Slider and a Text.
	/// </summary>
	public class PlayerSpeedStats : MonoBehaviour
	{
		/// <summary>
		/// These getters read the current mod settings on every access, not a saved copy, so once a
		/// listener has stored a new value they return that value.
		/// </summary>
		private static float OriginalWalkSpeed
		{
			get
			{
				return ModSettingsManager.ModSettings.PlayerTweaks.WalkSpeed;
			}
		}

		private static float OriginalWalkBackwardSpeed
		{
			get
			{
				return ModSettingsManager.ModSettings.PlayerTweaks.WalkBackwardSpeed;
			}
		}

		private static float OriginalRunSpeed
		{
			get
			{
				return ModSettingsManager.ModSettings.PlayerTweaks.RunSpeed;
			}
		}

		private static float OriginalSwimSpeed
		{
			get
			{
				return ModSettingsManager.ModSettings.PlayerTweaks.SwimSpeed;
			}
		}

		private static float OriginalSwimBackwardSpeed
		{
			get
			{
				return ModSettingsManager.ModSettings.PlayerTweaks.SwimBackwardSpeed;
			}
		}

		private static float OriginalDiveSpeed
		{
			get
			{
				return ModSettingsManager.ModSettings.PlayerTweaks.DiveSpeed;
			}
		}

		private static float OriginalJumpheight
		{
			get
			{
				return ModSettingsManager.ModSettings.PlayerTweaks.JumpHeight;
			}
		}

		/// <summary>
		/// Gravity is read from the movement's _gravity field by name and is not kept in the
		/// settings, so it starts from whatever the movement holds when Start runs.
		/// </summary>
		private static float OriginalGravity
		{
			get
			{
				return (float)Prinelix.PlayerRegistry.LocalPlayer.Movement.GetPrivateFieldValue("_gravity");
			}
		}

		/// <summary>
		/// Runs after Awake has found the rows. The sliders are set before Initialize adds its
		/// listeners, so these assignments change only the UI; the movement is updated by
		/// InitializeSpeed instead.
		/// </summary>
		private void Start()
		{
			// Labels use two decimals, so a stored 3.456 reads 3.46.
			this.walkSpeed.GetComponentInChildren<UnityEngine.UI.Slider>().value = PlayerSpeedStats.OriginalWalkSpeed;
			this.walkSpeed.GetComponentInChildren<UnityEngine.UI.Text>().text = "Walk Speed".ColorUppercase("FFFFFF") + " : " + PlayerSpeedStats.OriginalWalkSpeed.ToString("0.00");
			this.walkBackwardSpeed.GetComponentInChildren<UnityEngine.UI.Slider>().value = PlayerSpeedStats.OriginalWalkBackwardSpeed;
			this.walkBackwardSpeed.GetComponentInChildren<UnityEngine.UI.Text>().text = "Walk Backward Speed".ColorUppercase("FFFFFF") + " : " + PlayerSpeedStats.OriginalWalkBackwardSpeed.ToString("0.00");
			this.runSpeed.GetComponentInChildren<UnityEngine.UI.Slider>().value = PlayerSpeedStats.OriginalRunSpeed;
			this.runSpeed.GetComponentInChildren<UnityEngine.UI.Text>().text = "Run Speed".ColorUppercase("FFFFFF") + " : " + PlayerSpeedStats.OriginalRunSpeed.ToString("0.00");

			this.swimSpeed.GetComponentInChildren<UnityEngine.UI.Slider>().value = PlayerSpeedStats.OriginalSwimSpeed;
			// PlayerTweaks boosts these three speeds by scaling its static bases, so the bases
			// must match the settings values shown here.
			PlayerTweaks.OriginalSwimSpeed = PlayerSpeedStats.OriginalSwimSpeed;
			this.swimSpeed.GetComponentInChildren<UnityEngine.UI.Text>().text = "Swim Speed".ColorUppercase("FFFFFF") + " : " + PlayerSpeedStats.OriginalSwimSpeed.ToString("0.00");
			this.swimBackwardSpeed.GetComponentInChildren<UnityEngine.UI.Slider>().value = PlayerSpeedStats.OriginalSwimBackwardSpeed;
			PlayerTweaks.OriginalSwimBackwardSpeed = PlayerSpeedStats.OriginalSwimBackwardSpeed;
			this.swimBackwardSpeed.GetComponentInChildren<UnityEngine.UI.Text>().text = "Swim Backward Speed".ColorUppercase("FFFFFF") + " : " + PlayerSpeedStats.OriginalSwimBackwardSpeed.ToString("0.00");
			this.diveSpeed.GetComponentInChildren<UnityEngine.UI.Slider>().value = PlayerSpeedStats.OriginalDiveSpeed;
			PlayerTweaks.OriginalDiveSpeed = PlayerSpeedStats.OriginalDiveSpeed;
			this.diveSpeed.GetComponentInChildren<UnityEngine.UI.Text>().text = "Dive Speed".ColorUppercase("FFFFFF") + " : " + PlayerSpeedStats.OriginalDiveSpeed.ToString("0.00");

			this.jumpHeight.GetComponentInChildren<UnityEngine.UI.Slider>().value = PlayerSpeedStats.OriginalJumpheight;
			this.jumpHeight.GetComponentInChildren<UnityEngine.UI.Text>().text = "Jump Height".ColorUppercase("FFFFFF") + " : " + PlayerSpeedStats.OriginalJumpheight.ToString("0.00");
			this.gravity.GetComponentInChildren<UnityEngine.UI.Slider>().value = -PlayerSpeedStats.OriginalGravity;
			// The field is negative: the slider holds its negation, as the listener below expects, and
			// so does the label.
			this.gravity.GetComponentInChildren<UnityEngine.UI.Text>().text = "Gravity".ColorUppercase("FFFFFF") + " : " + -PlayerSpeedStats.OriginalGravity;
			// Must follow the slider assignments: with the listeners added first, each changed
			// slider above would fire its listener and write the movement and settings once more.
			this.Initialize();
		}

		private void Initialize()
		{
			// The movement gets the stored values here once; after this it changes only through
			// the listeners below.
			PlayerSpeedStats.InitializeSpeed();

			// Each listener refreshes the label, writes the movement field of the same name, then
			// saves the value so InitializeSpeed and the next Start use it.
			walkSpeed.GetComponentInChildren<UnityEngine.UI.Slider>().onValueChanged.AddListener((value) => {
				this.walkSpeed.GetComponentInChildren<UnityEngine.UI.Text>().text = "Walk Speed".ColorUppercase("FFFFFF") + " : " + value.ToString("0.00");
				Prinelix.PlayerRegistry.LocalPlayer.Movement.SetPrivateFieldValue("walkSpeed", value);
				ModSettingsManager.ModSettings.PlayerTweaks.WalkSpeed = value;
			});

			walkBackwardSpeed.GetComponentInChildren<UnityEngine.UI.Slider>().onValueChanged.AddListener((value) => {
				this.walkBackwardSpeed.GetComponentInChildren<UnityEngine.UI.Text>().text = "Walk Backward Speed".ColorUppercase("FFFFFF") + " : " + value.ToString("0.00");
				Prinelix.PlayerRegistry.LocalPlayer.Movement.SetPrivateFieldValue("walkBackwardSpeed", value);
				ModSettingsManager.ModSettings.PlayerTweaks.WalkBackwardSpeed = value;
			});

			runSpeed.GetComponentInChildren<UnityEngine.UI.Slider>().onValueChanged.AddListener((value) => {
				this.runSpeed.GetComponentInChildren<UnityEngine.UI.Text>().text = "Run Speed".ColorUppercase("FFFFFF") + " : " + value.ToString("0.00");
				Prinelix.PlayerRegistry.LocalPlayer.Movement.SetPrivateFieldValue("runSpeed", value);
				ModSettingsManager.ModSettings.PlayerTweaks.RunSpeed = value;
			});

			swimSpeed.GetComponentInChildren<UnityEngine.UI.Slider>().onValueChanged.AddListener((value) => {
				this.swimSpeed.GetComponentInChildren<UnityEngine.UI.Text>().text = "Swim Speed".ColorUppercase("FFFFFF") + " : " + value.ToString("0.00");
				Prinelix.PlayerRegistry.LocalPlayer.Movement.SetPrivateFieldValue("swimSpeed", value);
				ModSettingsManager.ModSettings.PlayerTweaks.SwimSpeed = value;
				// Keeps the flippers boost in step: while flippers are on and the player is in
				// water, PlayerTweaks rewrites swimSpeed from this base each frame, which would
				// otherwise undo the new slider value.
				PlayerTweaks.OriginalSwimSpeed = value;
			});

			swimBackwardSpeed.GetComponentInChildren<UnityEngine.UI.Slider>().onValueChanged.AddListener((value) => {
				this.swimBackwardSpeed.GetComponentInChildren<UnityEngine.UI.Text>().text = "Swim Backward Speed".ColorUppercase("FFFFFF") + " : " + value.ToString("0.00");
				Prinelix.PlayerRegistry.LocalPlayer.Movement.SetPrivateFieldValue("swimBackwardSpeed", value);
				ModSettingsManager.ModSettings.PlayerTweaks.SwimBackwardSpeed = value;
				PlayerTweaks.OriginalSwimBackwardSpeed = value;
			});

			diveSpeed.GetComponentInChildren<UnityEngine.UI.Slider>().onValueChanged.AddListener((value) => {
				this.diveSpeed.GetComponentInChildren<UnityEngine.UI.Text>().text = "Dive Speed".ColorUppercase("FFFFFF") + " : " + value.ToString("0.00");
				Prinelix.PlayerRegistry.LocalPlayer.Movement.SetPrivateFieldValue("diveSpeed", value);
				ModSettingsManager.ModSettings.PlayerTweaks.DiveSpeed = value;
				PlayerTweaks.OriginalDiveSpeed = value;
			});

			jumpHeight.GetComponentInChildren<UnityEngine.UI.Slider>().onValueChanged.AddListener((value) => {
				this.jumpHeight.GetComponentInChildren<UnityEngine.UI.Text>().text = "Jump Height".ColorUppercase("FFFFFF") + " : " + value.ToString("0.00");
				Prinelix.PlayerRegistry.LocalPlayer.Movement._jumpHeight = value;
				ModSettingsManager.ModSettings.PlayerTweaks.JumpHeight = value;
			});

			// The slider carries gravity as a positive number and the field gets it negated, so
			// slider 20 sets _gravity to -20. Gravity is not saved, so InitializeSpeed never
			// restores it.
			gravity.GetComponentInChildren<UnityEngine.UI.Slider>().onValueChanged.AddListener((value) => {
				this.gravity.GetComponentInChildren<UnityEngine.UI.Text>().text = "Gravity".ColorUppercase("FFFFFF") + " : -" + value.ToString("0.00");
				Prinelix.PlayerRegistry.LocalPlayer.Movement._gravity = -value;
			});

		}

		/// <summary>
		/// Copies the six speeds and jump height from the mod settings into the local player's
		/// movement. Being static, it needs no panel instance, but it dereferences
		/// PlayerRegistry.LocalPlayer.Movement, so a local player must exist.
		/// </summary>
		public static void InitializeSpeed()
		{
			Prinelix.PlayerRegistry.LocalPlayer.Movement.SetPrivateFieldValue("walkSpeed", ModSettingsManager.ModSettings.PlayerTweaks.WalkSpeed);
			Prinelix.PlayerRegistry.LocalPlayer.Movement.SetPrivateFieldValue("walkBackwardSpeed", ModSettingsManager.ModSettings.PlayerTweaks.WalkBackwardSpeed);
			Prinelix.PlayerRegistry.LocalPlayer.Movement.SetPrivateFieldValue("runSpeed", ModSettingsManager.ModSettings.PlayerTweaks.RunSpeed);
			Prinelix.PlayerRegistry.LocalPlayer.Movement.SetPrivateFieldValue("swimSpeed", ModSettingsManager.ModSettings.PlayerTweaks.SwimSpeed);
			Prinelix.PlayerRegistry.LocalPlayer.Movement.SetPrivateFieldValue("swimBackwardSpeed", ModSettingsManager.ModSettings.PlayerTweaks.SwimBackwardSpeed);
			Prinelix.PlayerRegistry.LocalPlayer.Movement.SetPrivateFieldValue("diveSpeed", ModSettingsManager.ModSettings.PlayerTweaks.DiveSpeed);
			Prinelix.PlayerRegistry.LocalPlayer.Movement._jumpHeight = ModSettingsManager.ModSettings.PlayerTweaks.JumpHeight;
		}

		/// <summary>
		/// Runs before Start, which uses all eight rows.
		/// </summary>
		private void Awake()
		{
			this.walkSpeed = base.transform.SearchTransform<RectTransform>("WalkSpeed");
			this.walkBackwardSpeed = base.transform.SearchTransform<RectTransform>("WalkBackwardSpeed");
			this.runSpeed = base.transform.SearchTransform<RectTransform>("RunSpeed");
			this.swimSpeed = base.transform.SearchTransform<RectTransform>("SwimSpeed");
			this.swimBackwardSpeed = base.transform.SearchTransform<RectTransform>("SwimBackwardSpeed");
			this.diveSpeed = base.transform.SearchTransform<RectTransform>("DiveSpeed");
			this.jumpHeight = base.transform.SearchTransform<RectTransform>("JumpHeight");
			this.gravity = base.transform.SearchTransform<RectTransform>("Gravity");
		}

		/// <summary>
		/// Row roots; Start, Initialize and the listeners look up each row's Slider and Text again
		/// on every use.
		/// </summary>
		private RectTransform walkSpeed;
		private RectTransform walkBackwardSpeed;
		private RectTransform runSpeed;
		private RectTransform swimSpeed;
		private RectTransform swimBackwardSpeed;
		private RectTransform diveSpeed;
		private RectTransform jumpHeight;
		private RectTransform gravity;
	}
}
