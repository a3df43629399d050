/*
 * Drives the mod through its own window and hotkeys the way a player would, then checks three
 * places for the result: the StrandedMod.json file (Saved), the settings object in memory (Live)
 * and the game objects the mod changes. ModTest adds a captured engine log and helpers that find
 * window controls by slash-separated names under the mod container. Each fact boots, or starts a
 * game, and then acts through clicks, keys and sliders. Settings written with WriteSettings before
 * Boot are what the mod loads at start. Restart between two phases stands for a new process that
 * keeps the same data folder and settings file.
 */
using System;
using System.IO;
using System.Linq;
using Prinelix.Crafting;
using Prinelix.Serialization;
using Rewired.StandIn;
using StrandedMod;
using StrandedMod.ExtraPrefabs;
using StrandedMod.Settings;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

namespace Prinelix.Tests
{
    // The mod as a player meets it: its window (MOD SETTINGS in the menu, hotkeys in a game), the
    // panels' toggles and sliders, and StrandedMod.json beside the data folder.
    public abstract class ModTest : GameTest, IDisposable
    {
        /// <summary>
        /// This replaces the TextWriter.Null that the base constructor installs, so Dispose can
        /// search every line the engine logged during the test.
        /// </summary>
        private readonly StringWriter _log = new StringWriter();

        protected ModTest()
        {
            // The base constructor has already run by this point, including Restart, so the log is
            // swapped in before any test code boots the engine.
            Engine.LogWriter = _log;
        }

        /// <summary>
        /// Re-reads and parses the file on every access, so it reflects the latest write.
        /// File.ReadAllText throws if the file is absent. The first test reads it two frames after
        /// Boot, before any window is closed, so it relies on the file existing once the game has
        /// started.
        /// </summary>
        protected ModSettings Saved => ModSettings.FromJson(File.ReadAllText(SettingsFile));
        /// <summary>
        /// Restart sets this static property to null through reflection, so Live only has a value
        /// once a boot has loaded the settings again.
        /// </summary>
        protected static ModSettings Live => ModSettingsManager.ModSettings;

        protected static T Ui<T>(string path) where T : Component
        {
            // Each segment of the path is looked up under the transform that the previous segment
            // found. "GodModeToggle/ButtonText" therefore reaches the label inside that particular
            // toggle, and not some other ButtonText.
            Transform t = ModContainer.Container.transform;
            foreach (string name in path.Split('/'))
                t = t.SearchTransform(name);
            return t.GetComponent<T>();
        }

        /// <summary>
        /// This checks activeSelf, the panel's own flag, so a panel switched on under an inactive
        /// parent still counts as open.
        /// </summary>
        protected static bool WindowOpen => Ui<Transform>("ModContainerPanel").gameObject.activeSelf;
        /// <summary>
        /// The tests expect the name of the panel currently shown to sit at child index 8 of
        /// RightPanel. Any change to how panels are ordered under it changes what Front reports.
        /// </summary>
        protected static string Front => Ui<Transform>("RightPanel").GetChild(8).name;

        protected static void Click(string path)
        {
            // The path goes into the failure message so a missing or unclickable control is named.
            // The single frame that follows lets the click's handlers run before the next
            // assertion.
            Assert.True(UIInput.Click(Ui<Transform>(path).gameObject), "could not click " + path);
            Engine.RunFrames(1);
        }

        protected static void ClickModSettings()
        {
            // This finds the label by its exact text across the whole scene. First throws if no
            // such label exists, so it only works while the main menu shows the button.
            Assert.True(UIInput.Click(UnityEngine.Object.FindObjectsOfType<TMPro.TMP_Text>().First(l => l.text == "MOD SETTINGS").gameObject));
            Engine.RunFrames(1);
        }

        // A slider dragged by the pointer to a value.
        protected static void Drag(Slider slider, float value)
        {
            // The value changes while the pointer is held down, and the release comes two frames
            // later. Code that reacts to either the change or the release therefore sees the final
            // value, as it would in a real drag.
            UIInput.Press(slider.gameObject);
            slider.value = value;
            Engine.RunFrames(2);
            UIInput.Release();
            Engine.RunFrames(2);
        }

        // New Game from the menu of a program already booted, by a player who has finished the intro before.
        protected static IPlayer NewGame()
        {
            // Unlike StartGame, this does not boot, so it only works while the menu is already on
            // screen: after a Boot, or after the mod window has been closed or quit in the menu.
            PlayerPrefs.SetInt("Completed_Tutorial", 1);
            Assert.True(UIInput.Click("NewGameButton"));
            RunUntil(() => Game.State == GameState.InGame);
            return PlayerRegistry.LocalPlayer;
        }

        protected static IPickupable Take(IPlayer player, string prefabId)
        {
            // The object is created one unit toward +z from the player. It is cast from its
            // BaseObject component, so a prefab whose component is not IPickupable throws here.
            // One frame runs before the pickup and twenty after it, so holders and the HUD are up
            // to date.
            var item = (IPickupable)Prefabs.CreatePrefabFromId(prefabId).GetComponent<BaseObject>();
            item.transform.position = player.transform.position + Vector3.forward;
            Engine.RunFrames(1);
            Assert.True(player.Holder.Pickup(item));
            Engine.RunFrames(20);
            return item;
        }

        // No engine message of the mod may throw.
        public new void Dispose()
        {
            // The base Dispose resets the engine and deletes the temporary folder first, so even a
            // failing check leaves no files behind. ModTest lists IDisposable again, so interface
            // calls from xUnit reach this method rather than the hidden base one. "at
            // StrandedMod." matches stack-trace frames of methods in that namespace, and the whole
            // log becomes the failure message.
            base.Dispose();
            Assert.False(_log.ToString().Contains("at StrandedMod."), _log.ToString());
        }
    }

    public class ModTests : ModTest
    {
        [Fact]
        public void ModWindowOpensFromTheMenuAndF1AndKeepsItsSettings()
        {
            Boot();
            Engine.RunFrames(2);
            // The file already exists two frames after boot, with god mode off by default.
            Assert.False(Saved.GeneralSettings.GodMode);
            ClickModSettings();
            Assert.True(WindowOpen);
            Assert.Equal("GeneralSettingsPanel", Front);
            Assert.Contains("GENERAL SETTINGS", Ui<Text>("HeaderText").text);
            // The HUD button is hidden in the menu. In a running game it is shown, as the check
            // after F1 expects.
            Assert.False(Ui<Transform>("PlayerHudButton").gameObject.activeSelf);
            Click("GodModeToggle");
            Assert.Equal("ON", Ui<Text>("GodModeToggle/ButtonText").text);
            Click("InputSettingsButton");
            Assert.Equal("InputSettingsPanel", Front);
            Assert.Contains("INPUT SETTINGS", Ui<Text>("HeaderText").text);
            Click("CloseButton");
            Assert.False(WindowOpen);
            // Closing the window is what writes the change to the file. Saved still read false
            // before the close.
            Assert.True(Saved.GeneralSettings.GodMode);

            // From here on the test is a new run. StartGame boots again, and god mode comes back
            // from the file alone.
            Restart();
            IPlayer player = StartGame();
            Assert.True(Live.GeneralSettings.GodMode);
            Press(KeyCode.F1);
            Assert.True(WindowOpen);
            Assert.Equal("GeneralSettingsPanel", Front);
            Assert.True(Ui<Transform>("PlayerHudButton").gameObject.activeSelf);
            // The window holds the game's input: walking starts only once Escape closed it.
            Vector3 start = player.transform.position;
            // W stays held through the 30 frames with the window open and keeps being held after
            // Escape. Walking more than 0.5 units afterwards proves the input was being held back,
            // not lost.
            InputState.SetKey(KeyCode.W, true);
            Engine.RunFrames(30);
            Assert.True(Vector3.Distance(start, player.transform.position) < 0.1f);
            Press(KeyCode.Escape, 30);
            Assert.False(WindowOpen);
            Assert.True(Vector3.Distance(start, player.transform.position) > 0.5f);
        }

        [Fact]
        public void SettingsMissingFromTheFileKeepTheirDefaults()
        {
            // Only SpawnMenu is present in the file. Every other value checked below must come
            // from the mod's defaults.
            File.WriteAllText(SettingsFile, "{ \"GeneralSettings\": { \"SpawnMenu\": true } }");
            Boot();
            Engine.RunFrames(2);
            Assert.True(Live.GeneralSettings.SpawnMenu);
            Assert.False(Live.GeneralSettings.GodMode);
            Assert.Equal(KeyCode.F1, KeyBindings.AssignedKeys["Mod Settings"]);
            Assert.Equal(4, Live.StackSizeSettings.StackSize);
            // Opening and closing the window makes the mod write the file again. A value that was
            // never in the input, the night multiplier of 36, then appears with its default.
            ClickModSettings();
            Click("CloseButton");
            Assert.Equal(36, Saved.WeatherSettings.NightTimeMultiplier);
        }

        [Fact]
        public void GeneralSettingsStoreTheSwitchesAndTheCreatureModes()
        {
            Boot();
            Engine.RunFrames(2);
            ClickModSettings();
            // Each creature has a group of three toggles, and this test expects at most one of
            // them to be on. Harmless and then Removed leaves only the third toggle on, and saves
            // as 2. Clicking the scuba toggle twice returns it to off.
            Click("SnakeSettingsHolder/Removed");
            Click("SharkSettingsHolder/Harmless");
            Click("SharkSettingsHolder/Removed");
            Click("ScubaTankToggle");
            Click("ScubaTankToggle");
            Assert.Equal(new[] { false, false, true }, Ui<Transform>("SharkSettingsHolder").GetComponentsInChildren<Toggle>().Select(t => t.isOn));
            // Quitting the window also writes the file, just as CloseButton does.
            Click("QuitButton");
            Assert.Equal(2, Saved.GeneralSettings.SharkSettings);
            Assert.Equal(2, Saved.GeneralSettings.SnakeSettings);
            Assert.False(Saved.GeneralSettings.ScubaTank);

            NewGame();
            // The game reads the mod's settings: a removed snake is gone as it is made, and the
            // scuba tank stays off.
            GameObject snake = Prefabs.CreatePrefabFromId("SNAKE").gameObject;
            Engine.RunFrames(1);
            Assert.True(snake == null);
            // The existing comment ties the scuba tank to this Testing component being disabled.
            Assert.False(StrandedModMain.ModContainer.GetComponent<Testing>().enabled);
        }

        [Fact]
        public void RebindingAKeyCapturesTheNextFreeKey()
        {
            Boot();
            Engine.RunFrames(2);
            ClickModSettings();
            Click("InputSettingsButton");
            Click("ModSettingsKey");
            // Clicking the key button switches its toggle on and starts capturing the next key.
            Assert.StartsWith("Press a key", Ui<Text>("Footer").text);
            Press(KeyCode.F2);
            // A key that is already taken is refused. The toggle stays on and keeps waiting for
            // another key.
            Assert.Contains("already in use", Ui<Text>("Footer").text);
            Assert.True(Ui<Toggle>("ModSettingsKey").isOn);
            Press(KeyCode.F8);
            Assert.False(Ui<Toggle>("ModSettingsKey").isOn);
            // An accepted key ends the capture: the toggle turns off, the label shows the key and
            // the footer is cleared.
            Assert.Equal("F8", Ui<Text>("ModSettingsKey/ButtonText").text);
            Assert.Equal("", Ui<Text>("Footer").text);
            Click("CloseButton");
            // The binding is stored as the integer value of the KeyCode.
            Assert.Equal((int)KeyCode.F8, Saved.InputSettings.ModSettingsKey);

            NewGame();
            Press(KeyCode.F1);
            // After the rebind, F1 no longer opens the window in game, and the new key does.
            Assert.False(WindowOpen);
            Press(KeyCode.F8);
            Assert.True(WindowOpen);
        }

        [Fact]
        public void HudShowsTheStatsAndNumberKeysSelectBackpackItems()
        {
            WriteSettings(s => s.GeneralSettings.PlayerHud = s.GeneralSettings.PlayerTweaks = true);
            IPlayer player = StartGame();
            Press(KeyCode.F4);
            // F4 opened the tweaks panel. Dragging sleep to 30 is checked later on the HUD as 0.3
            // of the maximum.
            Drag(Ui<Slider>("PlayerSleep/Slider"), 30f);
            Press(KeyCode.F2);
            Assert.Equal("PlayerHudPanel", Front);
            Click("PlayerHudShowHide");
            Click("TopRightToggle");
            // 45% left means the 385 damage was 55% of the bar, which fits a maximum of 700 if
            // health started full.
            player.Statistics.ApplyDamage(385f, "test");
            Engine.RunFrames(2);
            Assert.True(Ui<Transform>("PlayerHud").gameObject.activeInHierarchy);
            Assert.Equal("45%", Ui<Text>("HealthUI/Text").text);
            Assert.Equal(0.45f, Ui<Image>("HealthUI").fillAmount, 3);
            // With TopRightToggle on, the HUD is anchored at (1,1), the top-right corner of its
            // parent.
            Assert.Equal(new Vector2(1, 1), Ui<RectTransform>("PlayerHud").anchorMin);
            Assert.Equal(0.3f, Ui<Slider>("SleepUI").value / Ui<Slider>("SleepUI").maxValue, 3);

            Take(player, "ROCK");
            Take(player, "STICK");
            Take(player, "LASHING");
            // Three pickups show two holders: Holder2 is active and Holder3 is not.
            Assert.True(Ui<Transform>("Holder2").gameObject.activeSelf);
            Assert.False(Ui<Transform>("Holder3").gameObject.activeSelf);
            // Held: the rock; the backpack: stick, lashing.
            Press(KeyCode.Alpha2, 20);
            Assert.Equal("Lashing", player.Holder.CurrentObject.gameObject.name);
        }

        [Fact]
        public void PlayerTweaksSetStatsAndSpeedsAndComeBackInTheNextRun()
        {
            WriteSettings(s => s.GeneralSettings.PlayerTweaks = s.GeneralSettings.SpawnMenu = true);
            IPlayer player = StartGame();
            Press(KeyCode.F4);
            Assert.Equal("PlayerTweaksPanel", Front);
            // The slider sets health to 40%, and Freeze then holds it there. The 30 damage that
            // follows leaves 0.4.
            Drag(Ui<Slider>("PlayerHealth/Slider"), 40f);
            Click("PlayerHealth/Freeze");
            player.Statistics.ApplyDamage(30f, "test");
            Engine.RunFrames(2);
            Assert.Equal(0.4f, player.Statistics.HealthPercent, 2);
            // Sliders set directly, without a drag, still apply at once. The walk speed is read
            // back from the movement's private field.
            Ui<Slider>("WalkSpeed/Slider").value = 10f;
            Assert.Equal(10f, (float)player.Movement.GetPrivateFieldValue("walkSpeed"));
            // The gravity field is negative; its slider holds the magnitude.
            Assert.Equal(20f, Ui<Slider>("Gravity/Slider").value);
            Ui<Slider>("Gravity/Slider").value = 30f;
            Assert.Equal(-30f, player.Movement._gravity);
            Click("Sunblock");

            // Reopened, the window shows the player's conditions; switching one off cures it.
            player.Statistics.ApplyStatusEffect(StatusEffect.POISON);
            // The poison is applied while the window is open. Closing and reopening with F4
            // refreshes the toggles so they show it.
            Press(KeyCode.F4);
            Press(KeyCode.F4);
            Assert.True(Ui<Toggle>("Poison").isOn);
            Click("Poison");
            Assert.False(player.Statistics.HasStatusEffect(StatusEffect.POISON));
            Click("CloseButton");
            Assert.Equal(10f, Saved.PlayerTweaks.WalkSpeed);

            // The next run keeps the freeze and the sunblock before the window is opened, and T
            // shows the spawn menu at once.
            Restart();
            player = StartGame();
            player.Statistics.ApplyDamage(30f, "test");
            Engine.RunFrames(2);
            // The freeze keeps health where a fresh game starts it, at full, not at the old 40%.
            // Restart cleared the static SunBlock flag, so the sunblock shown here can only come
            // from the file.
            Assert.Equal(1f, player.Statistics.HealthPercent);
            Assert.True(player.Statistics.HasStatusEffect(StatusEffect.SUNBLOCK));
            // A single frame after T is enough for the menu's content to be filled.
            Press(KeyCode.T, 1);
            Assert.NotEqual(0, Ui<Transform>("SpawnMenuPanel/Content").childCount);
        }

        [Fact]
        public void ToolTweaksEditTheHeldItem()
        {
            WriteSettings(s => s.GeneralSettings.ToolTweaks = true);
            IPlayer player = StartGame();
            var axe = (InteractiveObject)Take(player, "CRUDE_AXE");
            Press(KeyCode.F3);
            // When the panel opens, the sliders show the values of the held tool.
            Assert.Equal(axe.damage, Ui<Slider>("DamageHolder/Slider").value);
            Ui<Slider>("DamageHolder/Slider").value = 120f;
            Ui<Slider>("DurabalityHolder/Slider").value = 500f;
            Click("CanDamageToggle");
            Assert.Equal(120f, axe.damage);
            Assert.Equal(500f, axe.DurabilityPoints);
            Assert.False(axe.CanDamage);

            // Made usable again, a tool gets a fresh durability.
            Click("CanUseToggle");
            Assert.False(axe.CanUse);
            // Turning use back on resets durability to 100 and overwrites the 500 set above.
            Click("CanUseToggle");
            Assert.True(axe.CanUse);
            Assert.Equal(100f, axe.DurabilityPoints);
            // F3 toggles the window, so a second press closes it.
            Press(KeyCode.F3);
            Assert.False(WindowOpen);
        }

        [Fact]
        public void WeatherPanelSetsTheClockMultipliersAndWeather()
        {
            WriteSettings(s => s.GeneralSettings.WeatherSettings = true);
            StartGame();
            Press(KeyCode.N);
            Assert.Equal("WeatherPanel", Front);
            Click("DayTimePanel/X144");
            Click("NightTimePanel/X2");
            // The game is at night when the multipliers are chosen, so the night choice of 2 is
            // the scale now in force.
            Assert.False(Singleton<Atmosphere>.Instance.DayTime);
            Assert.Equal(2f, GameTime.TIME_SCALE);
            // Morning brings the day's multiplier.
            Drag(Ui<Slider>("TimeOfDaySlider"), 9f);
            Assert.Equal(9f, Singleton<GameTime>.Instance.MilitaryTime, 1);
            // Moving the clock to 9 makes it day, and the scale becomes the day choice of 144.
            Assert.Equal(144f, GameTime.TIME_SCALE);
            Click("WeatherSettingsPanel/DustStorm");
            Assert.Equal("Dust Storm", Singleton<AtmosphereStorm>.Instance.CurrentWeatherEvent.gameObject.name);
            // Reopened, the panel shows the weather that runs.
            Press(KeyCode.N);
            // The rain starts from outside the mod while its window is closed. This checks that
            // reopening the window reads the weather actually running.
            Singleton<AtmosphereStorm>.Instance.WeatherEvents.First(e => e.gameObject.name == "Light Rain").StartEvent();
            Press(KeyCode.N);
            Assert.False(Ui<Toggle>("WeatherSettingsPanel/Clear").isOn);
            Assert.True(Ui<Toggle>("WeatherSettingsPanel/LightRain").isOn);
            Click("WeatherSettingsPanel/Clear");
            // A cleared weather event is destroyed or unset, and Unity's == treats both as null.
            Assert.True(Singleton<AtmosphereStorm>.Instance.CurrentWeatherEvent == null);
            Click("CloseButton");
            Assert.Equal(144, Saved.WeatherSettings.DayTimeMultiplier);
        }

        [Fact]
        public void SpawnMenuPicksWhatAMiddleClickMakes()
        {
            WriteSettings(s => s.GeneralSettings.SpawnMenu = true);
            IPlayer player = StartGame();
            Press(KeyCode.T);
            Assert.Equal("SpawnMenuPanel", Front);
            Click("SpawnMenuPanel/Content/Lashing");
            Press(KeyCode.Escape);
            // Lashings are counted by name prefix because Unity appends text such as "(Clone)" to
            // the names of instances.
            int before = UnityEngine.Object.FindObjectsOfType<InteractiveObject>().Count(o => o.name.StartsWith("Lashing"));
            // The test issues two middle clicks two frames apart and expects exactly one new
            // lashing, within 3 units of the player.
            InputState.PressMouseButton(2);
            Engine.RunFrames(2);
            InputState.PressMouseButton(2);
            Engine.RunFrames(2);
            var made = UnityEngine.Object.FindObjectsOfType<InteractiveObject>().Where(o => o.name.StartsWith("Lashing")).ToList();
            Assert.Equal(before + 1, made.Count);
            Assert.Contains(made, o => Vector3.Distance(o.transform.position, player.transform.position) < 3f);
        }

        [Fact]
        public void SpawnedBuildingsStartAtFullHealthOnlyWhileTheToggleIsOn()
        {
            WriteSettings(s => s.GeneralSettings.SpawnMenu = s.GeneralSettings.FreeCrafting = true);
            IPlayer player = StartGame();
            foreach (bool full in new[] { false, true })
            {
                // Each goes where the player turned to.
                RewiredInput.SetAxis((int)RewiredManager.Actions.Look_Horizontal, 1f);
                Engine.RunFrames(20);
                RewiredInput.SetAxis((int)RewiredManager.Actions.Look_Horizontal, 0f);
                Press(KeyCode.T, 5);
                // One click per pass flips the toggle: it is off in the first pass and on in the
                // second.
                Click("MaxHealthToggle");
                Assert.Equal(full, Ui<Toggle>("MaxHealthToggle").isOn);
                Click("SpawnMenuPanel/Content/FOUNDATION");
                Press(KeyCode.Escape);
                InputState.PressMouseButton(2);
                Engine.RunFrames(2);
                InputState.PressMouseButton(2);
                Engine.RunFrames(10);
                // The left click places the foundation chosen in the spawn menu.
                InputState.PressMouseButton(0);
                Engine.RunFrames(10);
            }
            // Sorting makes the check independent of the order objects are found in. It also
            // requires exactly two Constructing objects: one at 0 health and one at 100.
            Assert.Equal(new[] { 0f, 100f }, UnityEngine.Object.FindObjectsOfType<Constructing>().Select(c => c.HealthPoints).OrderBy(h => h));
        }

        [Fact]
        public void FastTravelMovesThePlayerToAZone()
        {
            WriteSettings(s => s.GeneralSettings.FastTravel = true);
            IPlayer player = StartGame();
            Press(KeyCode.F6);
            Transform buttons = Ui<Transform>("FastTravelPanel/Content");
            // Button 24 is expected to lead to Zones[24], so the buttons must follow the order of
            // the zone list.
            Assert.Equal(25, buttons.childCount);
            Zone zone = Singleton<StrandedWorld>.Instance.Zones[24];
            Assert.True(UIInput.Click(buttons.GetChild(24).gameObject));
            Engine.RunFrames(5);
            Assert.False(WindowOpen);
            Vector3 at = player.transform.position;
            // Only the horizontal distance is checked; the height the player ends up at is left
            // out.
            Assert.True(new Vector2(at.x - zone.WorldPosition.x, at.z - zone.WorldPosition.z).magnitude < 1f);
            // The fish cells follow him there.
            Engine.RunFrames(12);
            // After twelve more frames, at least one FishSpawner child cell must lie within 10
            // units of the arrival point on both x and z.
            Assert.Contains(UnityEngine.Object.FindObjectOfType<FishSpawner>().transform.Cast<Transform>(), cell => Mathf.Abs(cell.position.x - at.x) < 10f && Mathf.Abs(cell.position.z - at.z) < 10f);
        }

        [Fact]
        public void StackSizesSetHowManyItemsABackpackSlotHolds()
        {
            Boot();
            Engine.RunFrames(2);
            ClickModSettings();
            Click("StackSizeButton");
            Assert.Equal("StackSizePanel", Front);
            Ui<Slider>("StackSize/Slider").value = 2f;
            // The label shows the value after " : ".
            Assert.EndsWith(" : 2", Ui<Text>("StackSize/Label").text);
            Click("CloseButton");
            Assert.Equal(2, Saved.StackSizeSettings.StackSize);

            IPlayer player = NewGame();
            ISlotStorage<IPickupable> backpack = player.Inventory.GetSlotStorage();
            // Two sticks a slot; logs keep their own size, one a slot.
            foreach (string id in new[] { "STICK", "STICK", "STICK", "LOG", "LOG" })
                Assert.True(backpack.Push((IPickupable)Prefabs.CreatePrefabFromId(id).GetComponent<BaseObject>()));
            // The three sticks fill slots as 2 and 1, and the logs take one slot each. Empty slots
            // are dropped, so the list follows slot order.
            Assert.Equal(new[] { 2, 1, 1, 1 }, backpack.SlotData.Select(s => s.Objects.Count).Where(n => n > 0));
        }

        [Fact]
        public void GodModeFreeCraftingAndQuickSave()
        {
            WriteSettings(s => s.GeneralSettings.GodMode = true);
            Boot();
            Engine.RunFrames(2);
            // Opened in the menu, the window adds god mode once; a second one would undo each switch.
            ClickModSettings();
            Click("FreeCraftingToggle");
            Click("CloseButton");
            NewGame();
            InputState.SetKey(KeyCode.LeftControl, true);
            InputState.SetKey(KeyCode.LeftShift, true);
            // Ctrl+Shift+G reaching fly mode shows the developer mode that god mode enables.
            Press(KeyCode.G);
            Assert.True(DeveloperMode.Instance.InFlyMode);
            InputState.SetKey(KeyCode.LeftControl, false);
            InputState.SetKey(KeyCode.LeftShift, false);

            Engine.RunFrames(2);
            // With free crafting on, every recipe has an empty materials list. Turning it off in
            // game brings the materials back.
            Assert.All(CraftingCombinations.Combinations, c => Assert.Empty(c.Materials));
            Press(KeyCode.F1);
            Click("FreeCraftingToggle");
            Assert.Contains(CraftingCombinations.Combinations, c => c.Materials.Count > 0);

            // Quick save works only once its setting is on.
            Press(KeyCode.F5, 10);
            Assert.False(File.Exists(Path.Combine(DataPath, "Saves", "Save.json")));
            Click("QuickSaveToggle");
            Press(KeyCode.F5, 10);
            Assert.True(File.Exists(Path.Combine(DataPath, "Saves", "Save.json")));
        }

        [Fact]
        public void ScubaTankKeepsADiverInAir()
        {
            IPlayer player = StartGame();
            StrandedWorld world = Singleton<StrandedWorld>.Instance;
            Vector3 sea = player.transform.position;
            // The search steps 5 units along +x until the ground is deeper than -8, then places
            // the player at -4, above the seabed.
            while (world.GetHeight(sea) > -8f)
                sea.x += 5f;
            player.Movement.transform.position = new Vector3(sea.x, -4f, sea.z);
            // Off by default, the air runs out as usual (it lasts 40 s).
            Engine.RunSeconds(10f);
            Assert.True(player.Movement.IsUnderwater);
            // If the air starts full at 100 and lasts 40 s, then 10 s use a quarter of it, about
            // 75, which is below 79.
            Assert.True(player.Statistics.Oxygen < 79f);

            // Switched on, the tank tops the air up from 80%.
            Press(KeyCode.F1);
            Click("ScubaTankToggle");
            Press(KeyCode.Escape);
            Engine.RunSeconds(10f);
            // Topped up from 80%, the air stays above 79 for the full 10 seconds.
            Assert.True(player.Statistics.Oxygen > 79f);
        }

        [Fact]
        public void Ak47FiresFromItsMagazineAndReloads()
        {
            Boot();
            Engine.RunFrames(2);
            // Boot has already run here, so NewGame is used instead of StartGame.
            IPlayer player = NewGame();
            var ak = (Ak47)Take(player, Ak47Spawn.Obj.GetComponent<Ak47>().PrefabId);
            // The name shows the capacity and, in brackets, the rounds left in the magazine.
            Assert.Equal("Ak-47 30/(30)", ak.GetDisplayName());
            // Aimed down at the ground.
            RewiredInput.SetAxis((int)RewiredManager.Actions.Look_Vertical, -1f);
            Engine.RunFrames(30);
            RewiredInput.SetAxis((int)RewiredManager.Actions.Look_Vertical, 0f);
            InputState.SetMouseButton(0, true);
            // One shot within 120 frames drops the count to 29, and a HitParticle shows it struck
            // the ground.
            RunUntil(() => ak.GetDisplayName() == "Ak-47 30/(29)", 120);
            Assert.NotEmpty(UnityEngine.Object.FindObjectsOfType<HitParticle>());

            // Fired empty, it reloads a full magazine, then fires again.
            RunUntil(() => ak.GetDisplayName() == "Ak-47 30/(0)", 2000);
            // After the magazine is emptied, the button is still held: it reloads to 30 within 120
            // frames and fires again within 180.
            RunUntil(() => ak.GetDisplayName() == "Ak-47 30/(30)", 120);
            RunUntil(() => ak.GetDisplayName() == "Ak-47 30/(29)", 180);
            InputState.SetMouseButton(0, false);
        }
    }
}
