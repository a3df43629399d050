using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Prinelix.Crafting;
using Prinelix.Events;
using Prinelix.Serialization;
using Prinelix.Serialization.Json;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using Object = UnityEngine.Object;

namespace Prinelix.Tests
{
    public class WorldSaveTests : WorldTest
    {
        private sealed class Broken : ISaveable
        {
            public JObject Save() => throw new InvalidOperationException("broken");
            public void Load(JObject data) => throw new InvalidOperationException("broken");
        }

        [Fact]
        public void QuickSaveAndContinueKeepTheItemsTheTimeAndTheWeather()
        {
            WriteSettings(s => s.GeneralSettings.QuickSave = true);
            IPlayer player = StartGame();
            InteractiveObject[] rocks = Object.FindObjectsOfType<InteractiveObject>().Where(o => o.PrefabId == "ROCK")
                .OrderBy(r => Vector3.Distance(r.transform.position, player.transform.position)).ToArray();
            string held = rocks[0].ReferenceId, stored = rocks[1].ReferenceId, moved = rocks[2].ReferenceId;
            player.Holder.Pickup(rocks[0], null, false);
            Engine.RunFrames(2);
            player.Holder.Pickup(rocks[1], null, false);
            rocks[2].transform.position = player.transform.position + new Vector3(2f, 1f, 0f);
            GameTime.Instance.MilitaryTime = 31f;
            AtmosphereStorm.Instance.WeatherEvents.First(e => e.name == "Rain").StartEvent();
            Engine.RunFrames(120);
            Vector3 place = rocks[2].transform.position;
            DateTime now = GameTime.Now;
            Press(KeyCode.F5, 30);
            Assert.True(File.Exists(Path.Combine(DataPath, "Saves", "Save.json")));
            Assert.Equal("Game saved successfully", Singleton<NotificationSystem>.Instance.GetComponentInChildren<UnityEngine.UI.Text>().text);

            Restart();
            player = StartGame("ContinueButton");

            Assert.InRange((GameTime.Now - now).TotalMinutes, 0, 5);
            Assert.Equal(1, GameCalendar.Instance.DaysElapsed);
            Assert.Equal("Rain", AtmosphereStorm.Instance.CurrentWeatherEvent?.name);
            Assert.Equal(held, player.Holder.CurrentObject.ReferenceId);
            Assert.Equal(new[] { stored }, player.Inventory.GetSlotStorage().Storage.Select(o => o.ReferenceId));
            SaveablePrefab[] all = Object.FindObjectsOfType<SaveablePrefab>();
            Assert.Single(all, o => o.ReferenceId == held);
            Assert.True(Vector3.Distance(place, all.Single(o => o.ReferenceId == moved).transform.position) < 0.1f);
        }

        [Fact]
        public void ABrokenObjectOrFileSpoilsNothingElse()
        {
            var broken = new Broken();
            Assert.Null(SavingUtilities.Save(broken));
            Assert.False(SavingUtilities.Load(broken, new JObject()));
            Assert.False(SavingUtilities.Load(broken, null));
            Assert.False(SavingUtilities.Load(broken, new JObject("null")));
            Assert.Contains("Error saving [Broken]", Log.ToString());

            SaveablePrefab rock = Prefabs.CreatePrefabFromId("ROCK");
            rock.transform.position = new Vector3(1f, 2f, 3f);
            JObject data = new JObject(rock.SavePrefabToJObject().ToString());
            string id = rock.ReferenceId;
            Object.DestroyImmediate(rock.gameObject);
            SaveablePrefab copy = SavingUtilities.LoadPrefabFromJData(data);
            Assert.Equal("Rock", copy.name);
            Assert.Equal(new Vector3(1f, 2f, 3f), copy.transform.position);
            Assert.Same(copy, SavingUtilities.FindObjectByReferenceIdOfType<SaveablePrefab>(id));
            SaveablePrefab clone = Object.Instantiate(copy);
            Assert.NotEqual(id, clone.ReferenceId);
            Object.DestroyImmediate(clone.gameObject);

            // Parts of a prefab have no id of their own; unknown ids and bad data give no object.
            Assert.Null(new GameObject("Part").AddComponent<SaveablePrefab>().SavePrefabToJObject());
            data.AddField("prefab", "NO_SUCH_PREFAB");
            Assert.Null(SavingUtilities.LoadPrefabFromJData(data));
            data.AddField("prefab", "ROCK");
            data.AddField("Transform", new JObject());
            Assert.Null(SavingUtilities.LoadPrefabFromJData(data));
            Engine.RunFrames(1);
            Assert.Single(Object.FindObjectsOfType<SaveablePrefab>(), o => o.PrefabId == "ROCK");

            Assert.Null(SaveManager.LoadSaveFile());
            Directory.CreateDirectory(Path.Combine(DataPath, "Saves"));
            File.WriteAllText(Path.Combine(DataPath, "Saves", "Save.json"), "{\"GameTime\":");
            Assert.Null(SaveManager.LoadSaveFile());
        }

        public class Plain
        {
            public int Count;
            public string Text;
            public List<Vector3> Points;
            public InteractiveType Type;
        }

        [Fact]
        public void JsonKeepsTheValuesTheGameSaves()
        {
            var time = new DateTime(2000, 6, 3, 7, 30, 15, 250);
            var plain = new Plain { Count = 3, Text = "a \"wet\" rock\n\u00e9", Points = new List<Vector3> { new Vector3(0.1f, -2.5f, 1e-7f) }, Type = InteractiveType.TOOLS_AXE };
            var data = new JObject();
            data.AddField("Plain", JSerializer.Serialize(plain));
            data.AddField("Time", JSerializer.Serialize(time));
            data.AddField("Rotation", JSerializer.Serialize(Quaternion.Euler(10f, 20f, 30f)));
            data.AddField("Array", JSerializer.Serialize(new[] { 1.5f, 2f }));
            data.AddField("Ratio", 0.5f);
            data.AddField("Ratio", 0.1f);
            string text = data.ToString();
            Assert.Contains("\"Ratio\":0.1}", text);
            Assert.Contains("\"Type\":\"TOOLS_AXE\"", text);

            var read = new JObject(text);
            Assert.Equal(text, read.ToString());
            Plain back = JSerializer.Deserialize<Plain>(read.GetField("Plain"));
            Assert.Equal((plain.Count, plain.Text, plain.Points[0], plain.Type), (back.Count, back.Text, back.Points[0], back.Type));
            Assert.Equal(time, JSerializer.Deserialize<DateTime>(read.GetField("Time")));
            Assert.Equal(Quaternion.Euler(10f, 20f, 30f), JSerializer.Deserialize<Quaternion>(read.GetField("Rotation")));
            Assert.Equal(new[] { 1.5f, 2f }, JSerializer.Deserialize<float[]>(read.GetField("Array")));
            Assert.Equal(InteractiveType.TOOLS_AXE, new JObject("\"TOOLS_AXE\"").GetValue<InteractiveType>());
            Assert.True(new JObject("\"true\"").GetValue<bool>());
            Assert.Equal(2, new JObject("2.0").GetValue<int>());

            // A Transform is kept in its parent's space; a Rigidbody with its motion.
            var parent = new GameObject("Parent").transform;
            parent.position = new Vector3(10f, 0f, 0f);
            parent.rotation = Quaternion.Euler(0f, 90f, 0f);
            var child = new GameObject("Child").transform;
            child.SetParent(parent, false);
            child.localPosition = new Vector3(1f, 2f, 3f);
            var body = child.gameObject.AddComponent<Rigidbody>();
            body.velocity = new Vector3(0f, -3f, 1f);
            body.isKinematic = true;
            JObject transformData = new JObject(JSerializer.Serialize(child).ToString());
            JObject bodyData = new JObject(JSerializer.Serialize(body).ToString());
            var other = new GameObject("Other");
            JSerializer.DeserializeInto(transformData, other.transform);
            Assert.Equal(new Vector3(1f, 2f, 3f), other.transform.position);
            var otherBody = other.AddComponent<Rigidbody>();
            JSerializer.DeserializeInto(bodyData, otherBody);
            Assert.Equal((body.velocity, true), (otherBody.velocity, otherBody.isKinematic));

            Assert.Throws<JSerializerException>(() => JSerializer.DeserializeInto(bodyData, other.transform));
            Assert.Throws<JSerializerException>(() => JSerializer.Deserialize<GameObject>(read));
            Assert.Throws<JSerializerException>(() => read.GetValue<int>());
            Assert.Throws<JSerializerException>(() => JSerializer.Serialize(other));
        }
    }

    public class WorldTimeTests : WorldTest
    {
        [Fact]
        public void DayNightAndWeatherRunOnTheGameClock()
        {
            StartGame();
            var atmosphere = Object.FindObjectOfType<Atmosphere>();
            var storm = Object.FindObjectOfType<AtmosphereStorm>();
            Assert.Equal("World", storm.transform.root.name);
            // No weather at once: the first comes 4 to 20 hours after the evening the game starts at.
            Assert.Null(storm.CurrentWeatherEvent);
            JObject weatherData = storm.Save();
            float next = weatherData.GetField("Events").GetField(weatherData.GetField("Next").GetValue<string>()).GetField("StartTime").GetValue<float>();
            Assert.InRange(Mathf.Repeat(next - 20f, 24f), 4f, 20f);
            Assert.False(atmosphere.DayTime);
            int sunsets = 0, stopped = 0;
            var started = new List<WeatherEvent>();
            atmosphere.SunsetEvent += () => sunsets++;
            storm.WeatherStarted += started.Add;
            storm.WeatherStopped += () => stopped++;

            // The mod's day and night speeds: two game hours a second.
            StrandedMod.Settings.ModSettingsManager.ModSettings.WeatherSettings.DayTimeMultiplier = 7200;
            StrandedMod.Settings.ModSettingsManager.ModSettings.WeatherSettings.NightTimeMultiplier = 7200;
            RunUntil(() => atmosphere.DayTime, 600);
            Assert.Equal(1, sunsets);
            RunUntil(() => stopped > 0, 1200);
            WeatherEvent weather = started[0];
            Assert.Same(weather, storm.CurrentWeatherEvent);
            RunUntil(() => storm.CurrentWeatherEvent == null, 120);
            Assert.Equal((1, 1, false), (started.Count, stopped, weather.gameObject.activeSelf));
            Assert.Equal(Mathf.Approximately(weather.Humidity, 100f) ? 1 : 0, storm.Rain);
        }

        [Fact]
        public void TheClockGoesOnlyForwardAndStopsWhenPaused()
        {
            GameTime time = Singleton<GameTime>.Instance;
            Assert.Equal(GameTime.START, GameTime.Now);
            float changed = 0f;
            int ticks = 0;
            time.HourChanged += hours => changed = hours;
            time.HourTick += () => ticks++;

            time.MilitaryTime = 7f;
            Assert.Equal((new DateTime(2000, 6, 2, 7, 0, 0), 22f, 1), (GameTime.Now, changed, ticks));
            time.MilitaryTime_NoEvents = 29.5f;
            Assert.Equal((new DateTime(2000, 6, 2, 5, 30, 0), 1), (GameTime.Now, ticks));
            Engine.RunFrames(60);
            Assert.InRange(GameTime.GetMinutesSince(new DateTime(2000, 6, 2, 5, 30, 0)), 0.58f, 0.62f);
            time.MilitaryTime = 31f;
            Assert.Equal((new DateTime(2000, 6, 3, 7, 0, 0), 2), (GameTime.Now, ticks));
            Assert.InRange(changed, 25.48f, 25.5f);
            Assert.Equal((2, "03 JUN"), (Singleton<GameCalendar>.Instance.DaysElapsed, GameCalendar.Instance.GetDate()));

            JObject saved = new JObject(time.Save().ToString());
            time.Paused = true;
            DateTime paused = GameTime.Now;
            Engine.RunFrames(60);
            Assert.Equal((paused, 0f), (GameTime.Now, GameTime.DeltaTimeHour));

            time.MilitaryTime = 12f;
            time.Load(saved);
            Assert.Equal(paused, GameTime.Now);
        }

        [Fact]
        public void TheStormRunsOneEventAtATimeAndResumesItAfterALoad()
        {
            GameTime.TIME_SCALE = 3600f;
            var storm = Singleton<AtmosphereStorm>.Instance;
            Engine.RunFrames(1);
            WeatherEvent light = storm.WeatherEvents.First(e => e.name == "Light Rain");
            WeatherEvent rain = storm.WeatherEvents.First(e => e.name == "Rain");
            var started = new List<string>();
            storm.WeatherStarted += weather => started.Add(weather.name);

            light.StartEvent();
            Engine.RunFrames(1);
            rain.StartEvent();
            Engine.RunFrames(1);
            Assert.Equal((false, rain), (light.HasStarted, storm.CurrentWeatherEvent));
            RunUntil(() => started.Count > 0, 90);
            Engine.RunFrames(60);
            Assert.Equal(new[] { "Rain" }, started);
            Assert.Equal(1, storm.Rain);

            // As a load does: the clock first, then the storm.
            JObject saved = new JObject(storm.Save().ToString());
            JObject time = new JObject(GameTime.Instance.Save().ToString());
            Restart();
            GameTime.TIME_SCALE = 3600f;
            Singleton<GameTime>.Instance.Load(time);
            storm = Singleton<AtmosphereStorm>.Instance;
            int stopped = 0;
            storm.WeatherStarted += weather => started.Add(weather.name);
            storm.WeatherStopped += () => stopped++;
            storm.Load(saved);
            Engine.RunFrames(1);
            Assert.Equal((1, "Rain", true), (storm.Rain, storm.CurrentWeatherEvent.name, storm.CurrentWeatherEvent.IsActive));
            RunUntil(() => storm.CurrentWeatherEvent == null, 400);
            Assert.Equal((1, 1), (started.Count, stopped));
            Assert.False(storm.Save().GetField("Next").IsNull());
        }
    }

    public class WorldMissionTests : WorldTest
    {
        private static readonly Vector3 Beacon = new Vector3(480f, 0f, 0f);

        private static MissionControllerBase ReachTheBeacon(IPlayer player)
        {
            Teleport(player, Beacon + new Vector3(0f, 1f, -3f));
            RunUntil(() => Object.FindObjectOfType<InteractiveMissionTrigger>() != null, 600);
            return Object.FindObjectOfType<MissionControllerBase>();
        }

        [Fact]
        public void AMissionOnTheMapIsOfferedAcceptedAndCompletedByThePlayerWhoSavesAtItsBedFromTheWater()
        {
            IPlayer player = StartGame();
            // The reward: the motor's recipe, locked until the mission is done.
            CraftingCombination reward = CraftingCombinations.Combinations.Single(c => c.Name == "MOTOR");
            Assert.True(reward.IsLocked);
            MissionControllerBase mission = ReachTheBeacon(player);
            Assert.Equal(Beacon, mission.transform.position);

            Interact();
            GameObject offer = GameObject.Find("MissionAccepter");
            Assert.True(offer.activeSelf);
            Assert.True(UIInput.Click("AcceptMissionButton"));
            RunUntil(() => mission.MissionGoal != null, 300);
            Assert.False(offer.activeSelf);
            Assert.Equal("Ship's Logbook", mission.MissionGoal.Name);
            // A bed to save at stands on the wreck's deck.
            Transform bed = Object.FindObjectOfType<ConstructionObject_BED>().transform;
            Assert.InRange(bed.position.y, 0f, 1f);

            bool near = false, completed = false;
            mission.EnteredMissionProximity += () => near = true;
            mission.MissionCompleted += m => completed = true;
            Teleport(player, mission.MissionGoal.Location + new Vector3(0f, 1f, -2f));
            RunUntil(() => near, 120);
            Interact();
            Assert.True(completed);
            Assert.False(reward.IsLocked);

            // A swimmer come up to the wreck's end saves at the bed.
            Teleport(player, Beacon + new Vector3(0f, 0f, 47f));
            LookAt(player, bed.position);
            HoldKey(KeyCode.W, 2f);
            Assert.True(player.Movement.inWater);
            LookAt(player, bed.position);
            Interact();
            Assert.True(UIInput.Click("DeclineButton"));
            Engine.RunFrames(30);
            Assert.True(File.Exists(Path.Combine(DataPath, "Saves", "Save.json")));
        }

        [Fact]
        public void AMissionLeftBehindFailsAndADoneOneStaysDone()
        {
            WriteSettings(s => s.GeneralSettings.QuickSave = true);
            IPlayer player = StartGame();
            MissionControllerBase mission = ReachTheBeacon(player);
            var trigger = Object.FindObjectOfType<InteractiveMissionTrigger>();
            bool failed = false;
            mission.MissionFailed += () => failed = true;
            mission.MissionAccepter_MissionAccepted();
            Assert.False(trigger.Enabled);
            RunUntil(() => mission.MissionGoal != null, 300);
            Transform goal = ((Component)mission.MissionGoal).transform;

            // Far out in the mission's zone, 424 units from its middle.
            Teleport(player, new Vector3(930f, 1f, 300f));
            RunUntil(() => failed, 120);
            Engine.RunFrames(1);
            Assert.True(goal == null);
            Assert.True(trigger.Enabled);

            Teleport(player, Beacon + new Vector3(0f, 1f, -3f));
            mission.MissionAccepter_MissionAccepted();
            RunUntil(() => Object.FindObjectOfType<InteractiveObject_GOAL>() != null, 300);
            Object.FindObjectOfType<InteractiveObject_GOAL>().Interact(player);
            Press(KeyCode.F5, 1);

            Restart();
            StartGame("ContinueButton");
            trigger = null;
            RunUntil(() => (trigger = Object.FindObjectOfType<InteractiveMissionTrigger>()) != null, 300);
            Assert.False(trigger.Enabled);
        }
    }

    public class WorldAudioTests : WorldTest
    {
        [Fact]
        public void MusicPlaysInTheMenuAndGameSoundsFollowTheirEvents()
        {
            Boot();
            Engine.RunFrames(2);
            AudioSource music = Object.FindObjectOfType<SoundtrackManager>().GetComponent<AudioSource>();
            Assert.Equal(("menu_ambience", true), (music.clip.name, music.isPlaying));
            Assert.InRange(music.volume, 0.0001f, 0.001f); // fading in, 0.01 a second
            PlayerPrefs.SetInt("Completed_Tutorial", 1); // past the intro, as in StartGame
            Assert.True(UIInput.Click("NewGameButton"));
            RunUntil(() => Game.State == GameState.InGame);

            AudioSource oneShots = AudioManager.Instance.transform.Find("2D").GetComponent<AudioSource>();
            var clip = Resources.Load<AudioClip>("Sounds/pick");
            clip.length = 1f;
            EventManager.RaiseEvent(new PlayAudioEvent(clip));
            Assert.True(oneShots.isPlaying);
            Engine.RunFrames(70);
            Assert.False(oneShots.isPlaying);

            // The soundtrack is checked every 10 s; in the game the menu music fades away.
            RunUntil(() => music.volume < 0.99f, 700);
            Assert.Equal("menu_ambience", music.clip.name);
        }

        [Fact]
        public void ComboSoundsFallBackToTheEmptyEntry()
        {
            var manager = Object.Instantiate(Resources.Load<GameObject>("AudioManager")).GetComponent<AudioManager>();
            AudioClip Clip(string name)
            {
                var clip = Resources.Load<AudioClip>("Sounds/" + name);
                clip.length = 1f;
                return clip;
            }
            var combo = new AudioManager.AudioCombo { Type = InteractiveType.TOOLS_AXE };
            combo.Combos[0].Value = Clip("swing");
            combo.Combos.Add(new AudioManager.AudioTypeCombo { Type = InteractiveType.CRAFTING_ROCK, Value = Clip("rock") });
            combo.Combos.Add(new AudioManager.AudioTypeCombo { Type = InteractiveType.CRAFTING_STICK });
            manager.Combos.Add(combo);
            Engine.RunFrames(1);
            Assert.True(manager.PlayComboAudio(InteractiveType.TOOLS_AXE, InteractiveType.CRAFTING_ROCK));
            Assert.True(manager.PlayComboAudio(InteractiveType.TOOLS_AXE, InteractiveType.CRAFTING_LASHING));
            Assert.False(manager.PlayComboAudio(InteractiveType.TOOLS_AXE, InteractiveType.CRAFTING_STICK));
            Assert.False(manager.PlayComboAudio(InteractiveType.TOOLS_HAMMER));
            combo.Combos[0].Value = null;
            Assert.False(manager.PlayComboAudio(InteractiveType.TOOLS_AXE));
        }
    }

    public class WorldDetailTests : WorldTest
    {
        private static FollowSpawn WaitForDetails()
        {
            FollowSpawn spawn = null;
            RunUntil(() => (spawn = Object.FindObjectOfType<FollowSpawn>()) != null && spawn.transform.childCount == 9, 300);
            Engine.RunFrames(1);
            return spawn;
        }

        private static Transform Cell(FollowSpawn spawn, int x, int z) => spawn.transform.Find("Spawn_Grid_" + x + "_" + z);

        [Fact]
        public void GroundDetailsCoverTheGroundAroundThePlayerAndFollowHim()
        {
            IPlayer player = StartGame();
            FollowSpawn spawn = WaitForDetails();
            StrandedWorld world = StrandedWorld.Instance;
            MeshRenderer[] details = spawn.GetComponentsInChildren<MeshRenderer>();
            Assert.True(details.Length > 50);
            Assert.All(details, d => Assert.InRange(d.transform.position.y - world.GetHeight(d.transform.position), -0.05f, 0.05f));
            Assert.All(details.Where(d => d.name.StartsWith("Grass")), d => Assert.InRange(d.transform.position.y, 1f, 30f));

            InputState.SetKey(KeyCode.W, true);
            RunUntil(() => player.transform.position.z > 11f, 600);
            InputState.SetKey(KeyCode.W, false);
            Engine.RunFrames(5);
            Assert.Equal(new Vector3(0f, 0f, 20f), Cell(spawn, 1, 1).position);
            Assert.Equal(new Vector3(0f, 0f, 40f), Cell(spawn, 1, 0).position);
            Assert.Equal(new Vector3(0f, 0f, 0f), Cell(spawn, 1, 2).position);

            // On at the shore, shells and pebbles lie by the water.
            InputState.SetKey(KeyCode.W, true);
            RunUntil(() => player.transform.position.z > 31f, 900);
            InputState.SetKey(KeyCode.W, false);
            Engine.RunFrames(5);
            Assert.Contains(spawn.GetComponentsInChildren<MeshRenderer>(), d => (d.name.StartsWith("Shell") || d.name.StartsWith("Pebbles")) && d.transform.position.y < 2f);
        }

        [Fact]
        public void DetailCellsKeepTheirLayoutReuseTheirObjectsAndFollowTheGrassOption()
        {
            IPlayer player = StartGame();
            FollowSpawn spawn = WaitForDetails();
            StrandedWorld world = StrandedWorld.Instance;
            void MoveTo(float z)
            {
                var position = new Vector3(0f, 0f, z);
                Teleport(player, position + Vector3.up * (world.GetHeight(position) + 1f));
                Engine.RunFrames(5);
            }
            Transform[] SouthRow() => Enumerable.Range(0, 3).SelectMany(x => Cell(spawn, x, 2).GetChild(1).Cast<Transform>()).ToArray();
            string Layout(Transform[] row) => string.Join(";", row.Select(t => t.name + t.position).OrderBy(s => s));

            Transform[] south = SouthRow();
            string layout = Layout(south);
            Assert.Contains("Grass", layout);
            MoveTo(20f);
            MoveTo(0f);
            Transform[] again = SouthRow();
            Assert.Equal(layout, Layout(again));
            Assert.Subset(new HashSet<Transform>(south), new HashSet<Transform>(again));
            // A teleport past all nine cells brings the grid along, and one back lays the same details out again.
            MoveTo(100f);
            Assert.Equal(new Vector3(0f, 0f, 100f), Cell(spawn, 1, 1).position);
            MoveTo(0f);
            Assert.Equal(layout, Layout(SouthRow()));

            try
            {
                Options.GraphicsSettings.Grass = Quality_OFF_ON.OFF;
                EventManager.RaiseEvent(new OptionsAppliedEvent());
                MoveTo(20f);
                MoveTo(0f);
                Assert.DoesNotContain("Grass", Layout(SouthRow()));
            }
            finally
            {
                Options.GraphicsSettings.Grass = Quality_OFF_ON.ON;
            }
        }
    }
}
