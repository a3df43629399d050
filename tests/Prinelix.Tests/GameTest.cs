using System;
using System.Linq;
using System.IO;
using System.Reflection;
using Prinelix;
using Prinelix.Crafting;
using Prinelix.Serialization;
using Rewired.StandIn;
using StrandedMod.Settings;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Prinelix.Tests
{
    // Each test starts as a fresh run of the program: an empty engine, a data folder of its own
    // (the shipped Resources, no save, options or mod settings), and the process-wide state a new
    // process would have.
    public abstract class GameTest : IDisposable
    {
        protected readonly string DataPath;

        protected GameTest()
        {
            string shipped = Path.Combine(AppContext.BaseDirectory, "Data", "Resources");
            DataPath = Path.Combine(Path.GetTempPath(), "prinelix-tests", Guid.NewGuid().ToString("N"), "Data");
            Directory.CreateDirectory(DataPath);
            Directory.CreateSymbolicLink(Path.Combine(DataPath, "Resources"), shipped);
            Directory.CreateSymbolicLink(Path.Combine(DataPath, "AssetBundles"), Path.Combine(AppContext.BaseDirectory, "Data", "AssetBundles"));
            Engine.DataPath = DataPath;
            Engine.LogWriter = TextWriter.Null;
            Restart();
        }

        // What a new process of the program starts with; the data folder stays.
        protected static void Restart()
        {
            Engine.Reset();
            RewiredInput.Clear();
            UnityEngine.Random.InitState(1);
            StrandedMod.KeyBindings.AssignedKeys.Clear();
            typeof(StrandedMod.Settings.ModSettingsManager).GetProperty("ModSettings").SetValue(null, null);
            StrandedMod.PlayerTweaks.SunBlock = StrandedMod.PlayerTweaks.SharkRepellent = StrandedMod.PlayerTweaks.BreathBoost = false;
            GameTime.TIME_SCALE = 36f;
        }

        public void Dispose()
        {
            Engine.Reset();
            Directory.Delete(Path.GetDirectoryName(DataPath), true);
        }

        protected string SettingsFile => Path.Combine(DataPath, "..", "StrandedMod.json");

        // The mod's settings as the file holds them before the program starts (F5 quick saves only
        // with its Quick Save on).
        protected void WriteSettings(Action<ModSettings> edit)
        {
            var settings = new ModSettings { GeneralSettings = new GeneralSettings(), InputSettings = new InputSettings(), PlayerTweaks = new StrandedMod.Settings.PlayerTweaks(), WeatherSettings = new WeatherSettings(), StackSizeSettings = new StackSizeSettings() };
            edit(settings);
            File.WriteAllText(SettingsFile, ModSettings.ToJson(settings));
        }

        protected static void Boot() => Engine.Boot(typeof(LevelLoader).Assembly);

        protected static void RunUntil(Func<bool> done, int maxFrames = 3000)
        {
            for (int i = 0; i < maxFrames && !done(); i++)
                Engine.Frame();
            Assert.True(done(), "the condition was not met within " + maxFrames + " frames");
        }

        // Boots and starts a game from the main menu (New Game, or Continue), as a player would: one who
        // has played the intro to its end before, so New Game starts on the island.
        protected static IPlayer StartGame(string button = "NewGameButton")
        {
            PlayerPrefs.SetInt("Completed_Tutorial", 1);
            Boot();
            Engine.RunFrames(2);
            Assert.True(UIInput.Click(button));
            RunUntil(() => Game.State == GameState.InGame);
            return PlayerRegistry.LocalPlayer;
        }

        // A prefab of the catalogue, made as the game makes one, at a place.
        protected static T Create<T>(string prefabId, Vector3 position = default) where T : Component
        {
            SaveablePrefab prefab = Prefabs.CreatePrefabFromId(prefabId);
            prefab.transform.position = position;
            return prefab.GetComponent<T>();
        }

        // The object of that type (and kind) of the world nearest the player.
        protected static T Nearest<T>(IPlayer player, Func<T, bool> kind = null) where T : Component =>
            UnityEngine.Object.FindObjectsOfType<T>().Where(kind ?? (t => true)).OrderBy(t => Vector3.Distance(t.transform.position, player.transform.position)).First();

        protected static InteractiveObject Give(IPlayer player, string prefabId)
        {
            var item = (InteractiveObject)Prefabs.CreatePrefabFromId(prefabId);
            item.transform.position = player.transform.position;
            Assert.True(player.Holder.Pickup(item, null, false));
            Engine.RunFrames(2);
            return item;
        }

        protected static void LookAt(IPlayer player, Vector3 point)
        {
            Engine.RunFrames(1);
            player.PlayerCamera.transform.rotation = Quaternion.LookRotation(point - player.PlayerCamera.transform.position);
            Engine.RunFrames(2);
        }

        // Crafts the recipe from the given materials and places it where the player looks (down
        // ahead, or at a point) with the use button; returns the new piece.
        protected static T Build<T>(IPlayer player, string recipe, Vector3? aim, params string[] materials) where T : Component
        {
            T[] before = UnityEngine.Object.FindObjectsOfType<T>();
            foreach (string id in materials)
                Give(player, id);
            if (aim.HasValue)
                LookAt(player, aim.Value);
            else
                player.PlayerCamera.transform.rotation = Quaternion.Euler(35f, 0f, 0f);
            player.Crafter.Construct(CraftingCombinations.Combinations.Single(c => c.Name == recipe));
            Engine.RunFrames(5);
            Press(KeyCode.Mouse0);
            return UnityEngine.Object.FindObjectsOfType<T>().SingleOrDefault(piece => !before.Contains(piece));
        }

        protected static void Press(KeyCode key, int frames = 2)
        {
            InputState.PressKey(key);
            Engine.RunFrames(frames);
        }

        // Swings the held tool at what the player looks at until it is gone (or 20 swings); a swing
        // lands as its second-long animation ends.
        protected static void Swing(UnityEngine.Object target, int swings = 20)
        {
            for (int i = 0; i < swings && target; i++)
                Press(KeyCode.Mouse0, 70);
        }

        // Moves the player onto the ground 1.5 units short of the point (on its -z side), looking at it.
        protected static void StepUpTo(IPlayer player, Vector3 point)
        {
            Vector3 foot = point - Vector3.forward * 1.5f;
            player.transform.position = new Vector3(foot.x, Singleton<StrandedWorld>.Instance.GetHeight(foot) + 1f, foot.z);
            Engine.RunFrames(20);
            LookAt(player, point);
        }

        // Stands before the world's yucca nearest the player and cuts it down with the held tool.
        protected static void CutTheNearestYucca(IPlayer player)
        {
            var yucca = Nearest<InteractiveObject_HARVESTRESOURCE>(player, p => p.PrefabId == "YUCCA");
            StepUpTo(player, yucca.transform.position + Vector3.up * 0.5f);
            Swing(yucca);
            Assert.False(yucca);
        }

        protected static void HoldKey(KeyCode key, float seconds)
        {
            InputState.SetKey(key, true);
            Engine.RunSeconds(seconds);
            InputState.SetKey(key, false);
            Engine.RunFrames(2);
        }
    }
}
