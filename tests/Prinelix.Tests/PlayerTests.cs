/*
 * Each test builds a player with the base class's Spawn (or the full game with StartGame, or only
 * the boot for key bindings), drives it through simulated keys, mouse axes and UI clicks, advances
 * engine frames or seconds, and then asserts on player state, its sound sources, its UI text or
 * saved data. The test classes are grouped by game feature and share no fields, but some tests
 * change process-wide state, such as the crouch option or the input maps cached at death, and set
 * it back so later tests in the same process start from defaults. Most assertions hold within
 * ranges, because movement and timers run over whole frames.
 */
using System;
using System.IO;
using System.Linq;
using Prinelix.Crafting;
using Prinelix.Developer.UI;
using Prinelix.Events;
using Prinelix.Serialization.Json;
using Prinelix.UI;
using Rewired;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using Object = UnityEngine.Object;

namespace Prinelix.Tests
{
    // G3: movement and its sounds.
    public class PlayerMovementTests : PlayerTestBase
    {
        [Fact]
        public void KeysWalkAndJumpThePlayerWithItsSounds()
        {
            Player player = Spawn();
            // Walk measures from before W goes down to two frames after it is released, so the 2.7
            // to 3.3 range over 60 held frames includes any coasting after release.
            Assert.InRange(Walk(player, 60), 2.7f, 3.3f);
            // Footfalls on the beach at sea level splash.
            Assert.StartsWith("Footstep_Water", Source(player, "Audio/Feet").clip.name);
            var plankton = player.GetComponentInChildren<PlanktonSystem>();
            // The plankton system follows the player 0.8 above its position. The comparison rounds
            // to one decimal place.
            Assert.Equal(player.transform.position.y + 0.8f, plankton.transform.position.y, 1);
            // Every plankton quad stays within 13 units of the system's origin in local space, so
            // the effect is kept around the player.
            Assert.All(plankton.GetComponentsInChildren<MeshRenderer>(), quad => Assert.True(quad.transform.localPosition.magnitude < 13f));

            Press(KeyCode.Space, 3);
            Assert.True(Source(player, "Audio").isPlaying);
            // Only the peak height counts. The for loop samples before each Engine.Frame call, so
            // the first sample is taken right after the jump press.
            float top = 0f;
            for (int i = 0; i < 30; i++, Engine.Frame())
            {
                top = Mathf.Max(top, player.transform.position.y);
            }
            Assert.True(top > 1.5f);
            // Sixty more frames give the jump time to land before the grounded flag is read.
            Engine.RunFrames(60);
            Assert.True(player.Movement.grounded);
        }

        [Fact]
        public void FallsHurt()
        {
            Player player = Spawn();
            // The step's top is at 3 (centre 1.5, height 3) and the cliff's top is at 12 at z =
            // 10. Walking off the step is a 3 unit drop, which must cost no health.
            Box("Step", new Vector3(0f, 1.5f, 0f), new Vector3(2f, 3f, 2f));
            Box("Cliff", new Vector3(0f, 6f, 10f), new Vector3(2f, 12f, 2f));
            player.transform.position = new Vector3(0f, 4f, 0f);
            Engine.RunFrames(20);
            Walk(player, 60);
            Engine.RunFrames(60);
            Assert.Equal(1f, player.Statistics.HealthPercent);
            // 25 a unit past a 4 unit drop, and bones break past 10.
            player.transform.position = new Vector3(0f, 13f, 10f);
            Engine.RunFrames(20);
            Walk(player, 60);
            Engine.RunFrames(90);
            // Falling from the cliff top at 12 to the ground at 0 is expected to cost 12 × 25 =
            // 300 of 700, so HealthPercent is about 0.571, compared to two decimals.
            Assert.Equal(1f - 12f * 25f / 700f, player.Statistics.HealthPercent, 2);
            Assert.True(player.Statistics.HasStatusEffect(StatusEffect.BROKEN_BONES));
        }

        [Fact]
        public void SprintTiresAndCrouchFollowsItsOption()
        {
            Player player = Spawn();
            // Shift stays down through the Walk calls below, because Walk only holds and releases
            // its own key.
            InputState.SetKey(KeyCode.LeftShift, true);
            // Sprinting covers 5 to 6 units in 60 frames, against about 3 when walking.
            Assert.InRange(Walk(player, 60), 5f, 6f);
            // A 900 frame sprint tires the player. The next 60 frames with Shift still down fall
            // back to walking distance, and the breathing source becomes audible.
            Walk(player, 900);
            Assert.InRange(Walk(player, 60), 2.7f, 3.3f);
            Assert.True(Source(player, "Audio/Breathing").volume > 0f);
            InputState.SetKey(KeyCode.LeftShift, false);

            InputState.SetKey(KeyCode.C, true);
            Engine.RunFrames(10);
            Assert.True(player.Movement.crouched);
            // The controller shrinks to 1.2 while crouched.
            Assert.Equal(1.2f, player.Movement.CharacterController.height);
            // By default, crouch lasts only while C is held, so releasing it must stand the player
            // up.
            Release(KeyCode.C);
            Engine.RunFrames(10);
            Assert.False(player.Movement.crouched);
            // CrouchToggle is process-wide, so the finally block puts it back to OFF whether or
            // not the asserts pass.
            try
            {
                Options.InputSettings.CrouchToggle = Quality_OFF_ON.ON;
                // The movement code reads the changed option when OptionsAppliedEvent is raised.
                EventManager.RaiseEvent(new OptionsAppliedEvent());
                // With the toggle on, each tap of C flips the crouch state: the first tap crouches
                // and the second stands.
                Press(KeyCode.C, 10);
                Assert.True(player.Movement.crouched);
                Press(KeyCode.C, 10);
                Assert.False(player.Movement.crouched);
            }
            finally
            {
                Options.InputSettings.CrouchToggle = Quality_OFF_ON.OFF;
            }
        }

        [Fact]
        public void WalkingFromTheBeachIntoDeepWaterFloatsWithoutSpendingBreath()
        {
            // StartGame loads the real world rather than the flat test beach.
            var player = (Player)StartGame();
            // The sea starts some 40 m ahead of the start; the last few metres are a swim.
            Walk(player, 60 * 16);
            Assert.True(player.Movement.isFloating);
            // Floating keeps the player within 0.2 of sea level, and breathing at the surface
            // leaves oxygen at the full 100.
            Assert.InRange(player.transform.position.y, -0.2f, 0.2f);
            Assert.Equal(100f, player.Statistics.Oxygen);
        }

        [Fact]
        public void DivingSpendsBreathThatTheTankAndTheSurfaceGiveBack()
        {
            Player player = Spawn();
            // Moving the ground's centre to -30 puts its top at -29.5, so the player spawned at y
            // = 1 ends up in deep water.
            GameObject.Find("Ground").transform.position = new Vector3(0f, -30f, 0f);
            var tank = Give<InteractiveObject>(player, "AIRTANK");
            float dive = 0f;
            // Resurfaced reports the length of the dive in seconds. The value is kept for the
            // check after surfacing.
            player.Statistics.Resurfaced += seconds => dive = seconds;
            // Afloat, swimming with the view turned down dives.
            Engine.RunFrames(120);
            Assert.True(player.Movement.isFloating);
            // The view turns down for 20 frames, so the following walk swims downward.
            Look(20);
            Walk(player, 60);
            Assert.True(player.Movement.IsUnderwater);
            Assert.True(Source(player, "Audio/Drowning").isPlaying);
            // Ten seconds under water take oxygen from 100 to between 60 and 75.
            Engine.RunSeconds(10);
            Assert.InRange(player.Statistics.Oxygen, 60f, 75f);
            // Using the tank under water costs one durability point, leaving 2, and refills oxygen
            // above 98.
            Press(KeyCode.Mouse0, 80);
            Assert.Equal(2f, tank.DurabilityPoints);
            Assert.True(player.Statistics.Oxygen > 98f);

            // Holding Space for 480 frames swims back up. The dive reported on surfacing must have
            // lasted more than 10 seconds.
            Hold(KeyCode.Space, 480);
            Assert.True(player.Movement.isFloating);
            Assert.True(dive > 10f);
            // At the surface, the tank use costs no durability, so it stays at 2.
            Press(KeyCode.Mouse0, 80);
            Assert.Equal(2f, tank.DurabilityPoints);
        }
    }

    // G4: looking at, selecting, interacting, holding, storing.
    public class PlayerInteractionTests : PlayerTestBase
    {
        /// <summary>
        /// Reads the _Highlight float that the selection writes into the renderer's property block
        /// rather than into the shared material.
        /// </summary>
        private static float Highlight(Component item)
        {
            var block = new MaterialPropertyBlock();
            item.GetComponent<Renderer>().GetPropertyBlock(block);
            return block.GetFloat("_Highlight");
        }

        [Fact]
        public void LookingSelectsAndTapsPickUpStoreAndDrop()
        {
            Player player = Spawn();
            // The stick and the rock lie 0.6 apart, 1.6 ahead, so a short turn of the view moves
            // the aim from one to the other.
            var stick = Create<InteractiveObject>("STICK", new Vector3(0f, 0.1f, 1.6f));
            var rock = Create<InteractiveObject>("ROCK", new Vector3(0.6f, 0.1f, 1.6f));
            // Twenty-two frames of looking down bring the stick under the centre ray, which
            // selects and highlights it.
            Look(22);
            Assert.Same(stick, Looked(player));
            Assert.Equal(1f, Highlight(stick));
            Press(KeyCode.E, 40);
            Assert.Same(stick, player.Holder.CurrentObject);
            // A picked-up item is parented under the player's Hands object.
            Assert.Equal("Hands", stick.transform.parent.name);

            // Ten frames of looking right move the aim onto the rock.
            Look(10, (int)RewiredManager.Actions.Look_Horizontal, 1f);
            Assert.Same(rock, Looked(player));
            // With the stick in hand, tapping E on the rock sends the rock to storage and
            // deactivates it, while the stick stays held.
            Press(KeyCode.E, 40);
            Assert.Same(stick, player.Holder.CurrentObject);
            Assert.True(player.Holder.Storage.Has(rock));
            Assert.False(rock.gameObject.activeSelf);
            // H stows the held stick, leaving the hands empty and two items in storage.
            Press(KeyCode.H);
            Assert.Null(player.Holder.CurrentObject);
            Assert.Equal(2, player.Holder.Storage.Storage.Count);

            // Selecting the stick brings it back into the hands. G then drops it free of any
            // parent, it falls below 0.5, and only the rock remains stored.
            player.Holder.Storage.Select(stick);
            Press(KeyCode.G, 60);
            Assert.Null(player.Holder.CurrentObject);
            Assert.Null(stick.transform.parent);
            Assert.True(stick.transform.position.y < 0.5f);
            Assert.Equal(1, player.Holder.Storage.Storage.Count);
        }

        [Fact]
        public void ContainersOpenOnAHoldAndKeepTheirContents()
        {
            Player player = Spawn();
            var crate = Create<Interactive_STORAGE>("CRATE", new Vector3(0f, 0.4f, 1.4f));
            // The crate sits 1.4 ahead and low, so 18 frames of looking down aim at it. A 30 frame
            // hold of E opens its menu.
            Look(18);
            Hold(KeyCode.E, 30);
            var menu = player.PlayerUI.GetUIComponent<StorageMenuPresenter>();
            ISlotStorage<IPickupable> storage = crate.GetSlotStorage();
            // The menu shows the crate's own storage instance, not a copy of it.
            Assert.Same(storage, menu.Storage);
            int count = storage.Storage.Count;
            Assert.InRange(count, 1, 10);
            // Picks the first of the ten slots that holds anything. The range check above
            // guarantees that such a slot exists.
            int slot = Enumerable.Range(0, 10).First(i => storage.SlotData[i].Objects.Count > 0);
            IPickupable first = storage.SlotData[slot].Objects[0];
            Assert.StartsWith(first.GetDisplayName(), Text(player, "StorageMenu/View/StorageSlot" + slot));
            // Clicking a slot takes its first item into the hands, so the crate holds one item
            // fewer.
            Assert.True(UIInput.Click("StorageSlot" + slot));
            Engine.RunFrames(3);
            Assert.Same(first, player.Holder.CurrentObject);
            Assert.Equal(count - 1, storage.Storage.Count);
            Assert.True(UIInput.Click("StoreButton"));
            Engine.RunFrames(3);
            Assert.Null(player.Holder.CurrentObject);
            Assert.True(storage.Has(first));
            // While the menu is open, W moves the player nothing to two decimals. After Escape,
            // the menu's storage is null and walking works again.
            Assert.Equal(0f, Walk(player, 10), 2);
            Press(KeyCode.Escape);
            Assert.Null(menu.Storage);
            Assert.True(Walk(player, 10) > 0.3f);

            // Saved contents come back on opening, and no loot is rolled again.
            JObject saved = crate.Save();
            var copy = Create<Interactive_STORAGE>("CRATE", new Vector3(5f, 0.4f, 5f));
            copy.Load(saved);
            copy.GetSlotStorage().Open();
            Engine.RunFrames(3);
            Assert.Equal(storage.Storage.Select(item => item.GetDisplayName()), copy.GetSlotStorage().Storage.Select(item => item.GetDisplayName()));
        }

        [Fact]
        public void TapsFallThroughHoldsDragAndTheBackpackFills()
        {
            Player player = Spawn();
            // The door is not looked at, so the E taps must neither open it nor put anything in
            // the hands.
            var door = Create<InteractiveObject_DOOR>("DOOR", new Vector3(0f, 1f, 1.5f));
            Engine.RunFrames(3);
            Press(KeyCode.E, 60);
            Assert.False(door.IsOpened);
            Assert.Null(player.Holder.CurrentObject);
            // The door is destroyed so that it does not block the view for the drag below.
            Object.Destroy(door.gameObject);

            // Empty hands drag a body before the view while use is held.
            var log = Create<InteractiveObject>("STICK", new Vector3(0f, 0.1f, 1.6f));
            Look(22);
            // Holding use with empty hands for 40 frames lifts the aimed stick above 0.2.
            InputState.SetKey(KeyCode.Mouse0, true);
            Engine.RunFrames(40);
            Assert.True(log.transform.position.y > 0.2f);
            // Hold with zero frames only releases Mouse0 and runs its two frames. The stick then
            // drops below 0.1 within 60 frames.
            Hold(KeyCode.Mouse0, 0);
            Engine.RunFrames(60);
            Assert.True(log.transform.position.y < 0.1f);

            // Four of a kind a slot, ten slots: then nothing more fits, nor swaps into the hands.
            var rock = Give<InteractiveObject>(player, "ROCK");
            // Ten slots of four sticks take exactly 40 pushes. The rock is in the hands, not in
            // storage.
            for (int i = 0; i < 40; i++)
            {
                Assert.True(player.Holder.Storage.Push(Create<InteractiveObject>("STICK", Vector3.zero)));
            }
            var spare = Create<InteractiveObject>("STICK", new Vector3(3f, 0.1f, 0f));
            // A 41st stick is refused, and it stays active in the world.
            Assert.False(player.Holder.Pickup(spare));
            Assert.True(spare.gameObject.activeSelf);
            IPickupable stored = player.Holder.Storage.Storage[0];
            // Selecting a stored item fails while storage is full, because the held rock would
            // have nowhere to go. The rock and the stored item both stay where they were.
            Assert.False(player.Holder.Select(stored));
            Assert.Same(rock, player.Holder.CurrentObject);
            Assert.True(player.Holder.Storage.Has(stored));
        }
    }

    // G8: eating, drinking, medicine, and the needs they answer.
    public class PlayerNeedsTests : PlayerTestBase
    {
        [Fact]
        public void EatingAndDrinkingWhatIsHeld()
        {
            Player player = Spawn();
            // Twelve game hours leave fluids between 73% and 75%. This sets the baseline for the
            // drink.
            GameTime.Instance.MilitaryTime += 12f;
            Engine.RunFrames(2);
            float fluids = player.Statistics.FluidsPercent;
            Assert.InRange(fluids, 0.73f, 0.75f);
            var coconut = Give<InteractiveObject_FOOD>(player, "COCONUT_GREEN");
            // Drinking the coconut adds 20 to 22 percentage points of fluids and consumes it.
            Press(KeyCode.Mouse0, 80);
            Assert.InRange(player.Statistics.FluidsPercent, fluids + 0.2f, fluids + 0.22f);
            Assert.True(Source(player, "Audio").isPlaying);
            // Unity's == overload reports a destroyed object as null, which Assert.Null would not
            // detect.
            Assert.True(coconut == null);
            Assert.Null(player.Holder.CurrentObject);

            var bottle = Give<ConstructionObject_WATERBOTTLE>(player, "WATER_BOTTLE");
            // Three uses empty the bottle. It stays in the hands, and fluids end above 99%.
            for (int i = 0; i < 3; i++)
            {
                Press(KeyCode.Mouse0, 80);
            }
            Assert.Equal(0, bottle.Servings);
            Assert.Same(bottle, player.Holder.CurrentObject);
            Assert.True(player.Statistics.FluidsPercent > 0.99f);
        }

        [Fact]
        public void MedicineTreatsOnlyItsAilment()
        {
            Player player = Spawn();
            var bandage = Give<InteractiveObject_MEDICAL>(player, "BANDAGE");
            // At full health with no ailment, the bandage still spends a point, leaving 2.
            Press(KeyCode.Mouse0, 80);
            Assert.Equal(2f, bandage.DurabilityPoints);
            player.Statistics.ApplyDamage(300f, "Shark");
            player.Statistics.ApplyStatusEffect(StatusEffect.BLEEDING);
            // With bleeding, the bandage stops it and spends another point. Health is expected to
            // end at 600 of 700 after the 300 damage.
            Press(KeyCode.Mouse0, 80);
            Assert.False(player.Statistics.HasStatusEffect(StatusEffect.BLEEDING));
            Assert.Equal(1f, bandage.DurabilityPoints);
            Assert.Equal(600f / 700f, player.Statistics.HealthPercent, 2);
            player.Statistics.ApplyStatusEffect(StatusEffect.BLEEDING);
            Press(KeyCode.Mouse0, 80);
            // The use after bleeding returns spends the last point and destroys the bandage.
            Assert.True(bandage == null);
        }

        [Fact]
        public void AilmentsLastTheirTimeAcrossSleepAndDeathEndsTheGame()
        {
            Player player = Spawn();
            Statistics stats = player.Statistics;
            stats.ApplyStatusEffect(StatusEffect.POISON);
            // The save is taken right after the poison is applied, with its full time left.
            JObject saved = stats.Save();
            // 40 an hour for its 8 hours, though the clock jumps 20.
            GameTime.Instance.MilitaryTime += 20f;
            Engine.RunFrames(2);
            Assert.False(stats.HasStatusEffect(StatusEffect.POISON));
            // Eight hours at 40 an hour cost 320 of 700, leaving about 0.543.
            Assert.Equal(1f - 320f / 700f, stats.HealthPercent, 2);
            // Saved with the hours it had left.
            GameTime.Instance.MilitaryTime += 4f;
            // Four hours after the save, loading it restores the poison with its saved time. The
            // effect is still present 7 hours later and gone at 9.
            stats.Load(saved);
            GameTime.Instance.MilitaryTime += 7f;
            Assert.True(stats.HasStatusEffect(StatusEffect.POISON));
            GameTime.Instance.MilitaryTime += 2f;
            Assert.False(stats.HasStatusEffect(StatusEffect.POISON));

            bool over = false;
            // The listener is removed straight after the damage and still saw the event, so
            // GameOverEvent is raised during ApplyDamage itself.
            EventManager.EventDelegate<GameOverEvent> listener = e => over = true;
            EventManager.AddListener(listener);
            stats.ApplyDamage(1000f, "Falling");
            EventManager.RemoveListener(listener);
            Assert.True(over);
            // A dead player no longer moves.
            Assert.Equal(0f, Walk(player, 30), 2);
            // The maps cached at death are the process's: given back for the next test.
            player.Input.SetAndCacheMapsEnabled(true);
        }

        // G26: left without water (the mod's clock at ten game hours a second), the player dies of
        // thirst and the game-over screen shows the cause and the days survived.
        [Fact]
        public void DyingOfThirstShowsTheGameOverScreen()
        {
            var player = (Player)StartGame();
            // Both multipliers are set so that days and nights pass quickly.
            StrandedMod.Settings.ModSettingsManager.ModSettings.WeatherSettings.DayTimeMultiplier = 36000;
            StrandedMod.Settings.ModSettingsManager.ModSettings.WeatherSettings.NightTimeMultiplier = 36000;
            var view = player.PlayerUI.GetUIComponent<IGameOverView>();
            Assert.False(view.Visible);
            // Waits up to 600 frames for the game-over view to appear.
            RunUntil(() => view.Visible, 60 * 10);
            Assert.Equal(("DEHYDRATION", "3"), (Text(player, "GameOver/View/CauseOfDeath"), Text(player, "GameOver/View/DaysSurvived")));
            // The maps cached at death are the process's: given back for the next test.
            player.Input.SetAndCacheMapsEnabled(true);
        }
    }

    // G19: the wrist watch.
    public class PlayerWatchTests : PlayerTestBase
    {
        [Fact]
        public void HoldingTheWatchKeyRaisesTheWatch()
        {
            Player player = Spawn();
            // The player takes damage before the watch is raised, so the health bar shows less
            // than full.
            player.Statistics.ApplyDamage(350f, "Test");
            InputState.SetKey(KeyCode.R, true);
            Engine.RunFrames(5);
            var watch = player.PlayerUI.GetUIComponent<UWatchViewAdapter>();
            Assert.True(watch.Visible);
            Assert.True(player.PlayerUI.GetUIComponent<UWatchScreenViewAdapter>().Visible);
            // The health bar's fill amount is compared to three decimal places.
            Assert.Equal(4f / 7f, player.PlayerUI.transform.Find("Watch/Status/Health").GetComponent<UnityEngine.UI.Image>().fillAmount, 3);
            Assert.Matches(@"^\d\d:\d\d$", Text(player, "Watch/Time/Clock"));
            // With the watch raised, W moves the player nothing to two decimals.
            Assert.Equal(0f, Walk(player, 30), 2);
            // Pressing E while the watch is raised leaves its Time section active.
            Press(KeyCode.E);
            Assert.True(player.PlayerUI.transform.Find("Watch/Time").gameObject.activeSelf);
            // Releasing R lowers the watch, and walking then covers more than one unit.
            Release(KeyCode.R);
            Assert.False(watch.Visible);
            Assert.True(Walk(player, 30) > 1f);
        }
    }

    // G22: the testing console and fly mode.
    public class PlayerDeveloperTests : PlayerTestBase
    {
        [Fact]
        public void SlashOpensTheConsoleToSpawnPrefabsAndFly()
        {
            Player player = Spawn();
            // The console blocks movement while it is open.
            Press(KeyCode.Slash);
            var console = player.PlayerUI.GetUIComponent<UTestingConsoleViewAdapter>();
            Assert.True(console.Visible);
            Assert.Equal(0f, Walk(player, 20), 2);
            // Finds the list element whose text reads Crate. First throws if no element matches.
            var crate = console.PrefabListContainer.GetComponentsInChildren<TestingConsolePrefabListElement>().First(e => e.Text.text == "Crate");
            Assert.True(UIInput.Click(crate.gameObject));
            Assert.True(UIInput.Click("CreatePrefabButton"));
            Engine.RunFrames(2);
            // The prefab is created 2 units from the camera, compared to one decimal place.
            Assert.Equal(2f, Vector3.Distance(player.PlayerCamera.transform.position, Object.FindObjectOfType<Interactive_STORAGE>().transform.position), 1);
            Assert.True(UIInput.Click("FlyModeButton"));
            Assert.True(player.DeveloperMode.InFlyMode);
            Assert.Equal("FLY MODE ON", Text(player, "TestingConsole/FlyModeButton"));

            Press(KeyCode.Slash);
            Assert.False(console.Visible);
            float y = player.transform.position.y;
            // In fly mode, holding Space for 30 frames raises the player 3.5 to 4.5 units.
            Hold(KeyCode.Space, 30);
            Assert.InRange(player.transform.position.y - y, 3.5f, 4.5f);
            // Fly mode ignores damage, so health stays full.
            player.Statistics.ApplyDamage(100f, "Test");
            Assert.Equal(1f, player.Statistics.HealthPercent);
        }
    }

    // G23: key bindings kept in the options.
    public class PlayerOptionsTests : PlayerTestBase
    {
        [Fact]
        public void KeyBindingsAreSavedWithTheOptionsAndRestoredAtStart()
        {
            // Only the program is booted, so the Rewired player 0 is read directly.
            Boot();
            Engine.RunFrames(3);
            // Jump moved from Space to J, as a rebinding leaves the gameplay map.
            var maps = ReInput.players.GetPlayer(0).controllers.maps;
            // Category 0 keyboard maps are taken to be the gameplay map.
            ControllerMap gameplay = maps.GetAllMaps().First(m => m.categoryId == 0 && m.controllerType == ControllerType.Keyboard);
            // The search string holds both the numeric id and the key name of the Space binding,
            // so a single Replace on the XML rebinds both.
            string space = "<elementIdentifierId>" + (int)KeyCode.Space + "</elementIdentifierId><keyboardKeyCode>Space</keyboardKeyCode>";
            Assert.Contains(space, gameplay.ToXmlString());
            maps.AddMapsFromXml(ControllerType.Keyboard, 0, new[] { gameplay.ToXmlString().Replace(space, space.Replace("Space", "J").Replace(((int)KeyCode.Space).ToString(), ((int)KeyCode.J).ToString())) });
            // The options are saved with the rebound map. Restart and Boot then read them back.
            Options.Save();

            Restart();
            Boot();
            Engine.RunFrames(3);
            Assert.True(Jumps(KeyCode.J));
            Assert.False(Jumps(KeyCode.Space));
            // Walking with W still works, so the other bindings survived the rebinding.
            Assert.True(Walks());

            // Unreadable options leave the defaults.
            File.WriteAllText(Path.Combine(DataPath, "Options.json"), "{ \"Input\": ");
            Restart();
            Boot();
            Engine.RunFrames(3);
            Assert.True(Jumps(KeyCode.Space));
        }

        /// <summary>
        /// Presses the key for one frame and reads the Jump button. It releases the key and runs
        /// one more frame, so the next check starts with the key up.
        /// </summary>
        private static bool Jumps(KeyCode key)
        {
            InputState.SetKey(key, true);
            Engine.RunFrames(1);
            bool jump = ReInput.players.GetPlayer(0).GetButton((int)RewiredManager.Actions.Jump);
            InputState.SetKey(key, false);
            Engine.RunFrames(1);
            return jump;
        }

        /// <summary>
        /// Holds W for one frame and reports whether the Move_Vertical axis is positive.
        /// </summary>
        private static bool Walks()
        {
            InputState.SetKey(KeyCode.W, true);
            Engine.RunFrames(1);
            bool walk = ReInput.players.GetPlayer(0).GetAxis((int)RewiredManager.Actions.Move_Vertical) > 0f;
            InputState.SetKey(KeyCode.W, false);
            return walk;
        }
    }

    // G24: doors, beds, hand tools.
    public class PlayerToolTests : PlayerTestBase
    {
        [Fact]
        public void HoldingInteractSwingsADoorOpenAndShut()
        {
            Player player = Spawn();
            var door = Create<InteractiveObject_DOOR>("DOOR", new Vector3(0f, 1f, 1.5f));
            Engine.RunFrames(3);
            // Once the door is in reach, the first interaction on offer reads OPEN.
            Assert.Equal("OPEN", player.GameInput.Interacter.InteractionActions[0].ResultingActionDescription);
            // A 30 frame hold of E starts the swing, and 40 more frames let it finish at 120
            // degrees of yaw.
            Hold(KeyCode.E, 30);
            Engine.RunFrames(40);
            Assert.True(door.IsOpened);
            Assert.Equal(120f, door.Doors[0].transform.localEulerAngles.y, 1);
            // The door is saved while open, so a new door loaded from that save must end up open.
            JObject open = door.Save();
            // Holding E again swings the door back to 0 degrees over 80 frames.
            Hold(KeyCode.E, 30);
            Engine.RunFrames(80);
            Assert.False(door.IsOpened);
            Assert.Equal(0f, door.Doors[0].transform.localEulerAngles.y, 1);

            var loaded = Create<InteractiveObject_DOOR>("DOOR", new Vector3(5f, 1f, 5f));
            loaded.Load(open);
            Engine.RunFrames(40);
            Assert.True(loaded.IsOpened);
        }

        [Fact]
        public void TheBedSleepsTheNightAwayButNotTwiceInARow()
        {
            Player player = Spawn();
            Create<ConstructionObject_BED>("BED_SHELTER", new Vector3(0f, 0.2f, 1.5f));
            Look(18);
            DateTime start = GameTime.Now;
            // Holding E on the bed brings up an offer. Accepting it sleeps 9.0 to 9.3 game hours
            // in 10 seconds, after which the player is no longer busy.
            Hold(KeyCode.E, 30);
            Assert.True(UIInput.Click("AcceptButton"));
            Engine.RunSeconds(10);
            Assert.InRange((GameTime.Now - start).TotalHours, 9.0, 9.3);
            Assert.False(player.Movement.IsBusy);

            // Another bed shares the cooldown.
            Create<ConstructionObject_BED>("BED_SHELTER", new Vector3(3f, 0.2f, 1.5f));
            // The offer is made as the bed comes into view.
            Look(20, (int)RewiredManager.Actions.Look_Vertical, 1f);
            // Looking up and back down brings the new bed into view, which is when its offer is
            // made.
            Look(20);
            start = GameTime.Now;
            Hold(KeyCode.E, 30);
            Assert.True(UIInput.Click("AcceptButton"));
            Engine.RunSeconds(3);
            // The cooldown is shared, so accepting on the second bed passes under 0.1 hours. The
            // player can still walk backward afterward.
            Assert.InRange((GameTime.Now - start).TotalHours, 0.0, 0.1);
            Assert.True(Walk(player, 20, KeyCode.S) > 0.5f);
        }

        [Fact]
        public void HandToolsLightMarkAndLabel()
        {
            Player player = Spawn();
            var lantern = Give<InteractiveObject_LANTERN>(player, "LANTERN");
            Light light = lantern.GetComponentInChildren<Light>();
            Assert.False(light.enabled);
            // The first use lights the lantern.
            Press(KeyCode.Mouse0, 80);
            Assert.True(light.enabled);
            // After a second use, setting the clock to 21 still finds the light on.
            Press(KeyCode.Mouse0, 80);
            GameTime.Instance.MilitaryTime = 21f;
            Engine.RunFrames(3);
            Assert.True(light.enabled);
            Press(KeyCode.H);

            var compass = Give<InteractiveObject_COMPASS>(player, "COMPASS");
            // Using the compass marks the player's position. After stowing the compass and
            // walking, its Waypoint child still sits at that world position.
            Press(KeyCode.Mouse0, 80);
            Vector3 marked = player.transform.position;
            Press(KeyCode.H);
            Walk(player, 60);
            player.Holder.Storage.Select(compass);
            Assert.Equal(marked, compass.transform.Find("Waypoint").position);
            Press(KeyCode.H);

            var flare = Give<InteractiveObject_FLARE>(player, "FLARE");
            // The flare's particles turn on when it is used and are off again after 70 seconds. G
            // then drops the spent flare.
            Press(KeyCode.Mouse0, 80);
            GameObject sparks = flare.transform.Find("Particles").gameObject;
            Assert.True(sparks.activeSelf);
            Engine.RunSeconds(70);
            Assert.False(sparks.activeSelf);
            Press(KeyCode.G);

            // Typed keys name the crate and don't play (G drops, E interacts).
            var crate = Create<Interactive_STORAGE>("CRATE", player.transform.position + new Vector3(0f, -0.5f, 1.4f));
            var labelMaker = Give<InteractiveObject>(player, "LABEL_MAKER");
            Look(18);
            Press(KeyCode.Mouse0, 80);
            // Five backspaces clear up to five characters of the current name before g, e, a, r
            // and Return are typed.
            foreach (KeyCode key in Enumerable.Repeat(KeyCode.Backspace, 5).Concat(new[] { KeyCode.G, KeyCode.E, KeyCode.A, KeyCode.R, KeyCode.Return }))
            {
                Press(key);
            }
            Assert.Equal("gear", crate.DisplayName);
            // The G and E typed into the name neither dropped the label maker nor opened the
            // crate's menu.
            Assert.Same(labelMaker, player.Holder.CurrentObject);
            Assert.Null(player.PlayerUI.GetUIComponent<StorageMenuPresenter>().Storage);
        }
    }
}
