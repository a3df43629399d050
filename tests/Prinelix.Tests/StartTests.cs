using System.Linq;
using Prinelix.Crafting;
using Prinelix.UI;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Prinelix.Tests
{
    public class StartTests : GameTest
    {
        private static IPlayer ClickNewGame()
        {
            Boot();
            Engine.RunFrames(2);
            Assert.True(UIInput.Click("NewGameButton"));
            Engine.RunSeconds(1f);
            return PlayerRegistry.LocalPlayer;
        }

        [Fact]
        public void NewGamePlaysTheIntroWhoseSkipStartsTheShipwreckOnTheLifeRaftWhoseStorageKeepsWhatIsPutInIt()
        {
            WriteSettings(s => s.GeneralSettings.QuickSave = true);
            // Seated in the jet; the skip works only after the wake-up.
            IPlayer seated = ClickNewGame();
            Assert.Equal("IntroScene(Clone)", seated.transform.parent.name);
            HoldKey(KeyCode.Escape, 0.5f);
            Engine.RunSeconds(3f);
            Assert.Same(seated, PlayerRegistry.LocalPlayer);
            HoldKey(KeyCode.Escape, 0.5f);
            RunUntil(() => Game.State == GameState.InGame);

            IPlayer player = PlayerRegistry.LocalPlayer;
            var raft = Object.FindObjectOfType<InteractiveObject_LIFERAFT>();
            Assert.InRange(Vector2.Distance(new Vector2(60f, -60f), new Vector2(raft.transform.position.x, raft.transform.position.z)), 0f, 0.5f);
            Assert.IsType<Interactive_PADDLE>(raft.PaddleHook.Attached);
            Assert.InRange(Vector3.Distance(player.transform.position, raft.transform.position), 0f, 1.5f);
            Assert.True(Singleton<StrandedWorld>.Instance.CurrentZone.Loaded);
            // The intro's sky went with it: one weather runs.
            Assert.Single(Object.FindObjectsOfType<AtmosphereStorm>());
            Assert.Equal("Paddle the life raft to the nearest island.", Singleton<NotificationSystem>.Instance.GetComponentInChildren<UnityEngine.UI.Text>().text);
            float time = GameTime.Instance.MilitaryTime;
            Assert.Equal(9f, time, 1);
            Engine.RunSeconds(1f);
            Assert.True(GameTime.Instance.MilitaryTime > time);
            Assert.Equal(0, PlayerPrefs.GetInt("Completed_Tutorial"));

            // The raft's storage at its bow opens on a hold with the kit's knife in it, taken into the hands;
            // a stick stored in it is there after a quick save and Continue.
            string stick = Give(player, "STICK").ReferenceId;
            LookAt(player, raft.transform.Find("Storage").position);
            Assert.Equal("OPEN", player.GameInput.Interacter.InteractionActions.Single().ResultingActionDescription);
            HoldKey(KeyCode.E, 0.5f);
            Assert.Equal("KNIFE", ((InteractiveObject)player.PlayerUI.GetUIComponent<StorageMenuPresenter>().Storage.Storage.Single()).PrefabId);
            Assert.True(UIInput.Click("StoreButton"));
            Assert.True(UIInput.Click("StorageSlot0"));
            Engine.RunFrames(3);
            Press(KeyCode.Escape);
            Press(KeyCode.F5, 30);
            Restart();
            player = StartGame("ContinueButton");
            raft = Object.FindObjectOfType<InteractiveObject_LIFERAFT>();
            LookAt(player, raft.transform.Find("Storage").position);
            HoldKey(KeyCode.E, 0.5f);
            Assert.Equal(stick, player.PlayerUI.GetUIComponent<StorageMenuPresenter>().Storage.Storage.Single().ReferenceId);

            // That knife cuts a yucca of the world.
            Press(KeyCode.Escape);
            Assert.Equal("KNIFE", ((InteractiveObject)player.Holder.CurrentObject).PrefabId);
            CutTheNearestYucca(player);
        }

        [Fact]
        public void OnceTheIntroIsPlayedToItsEndNewGameBuildsTheWorldAndPutsThePlayerOnTheIsland()
        {
            // Seated in the cabin with the body hidden; the bundle's props are in.
            IPlayer player = ClickNewGame();
            var notification = Singleton<NotificationSystem>.Instance.GetComponentInChildren<UnityEngine.UI.Text>();
            Assert.False(player.Character.gameObject.activeSelf);
            Assert.True(player.transform.parent.Find("Props").gameObject.activeSelf);

            // After the crash: in the water by the wreck, the body shown, gravity back, then the objective on screen.
            RunUntil(() => notification.text.Contains("Life Raft"), 60 * 60);
            Assert.True(player.Movement.inWater);
            Assert.True(player.Character.gameObject.activeSelf);
            Assert.Equal(new Vector3(0f, -9.81f, 0f), Physics.gravity);

            // Swimming up to the life raft's spot on the surface ends the intro; the next run's New Game skips it.
            InputState.SetKey(KeyCode.W, true);
            InputState.SetKey(KeyCode.Space, true);
            RunUntil(() => Object.FindObjectOfType<PrivateJet>() == null, 60 * 20);
            Restart();
            Assert.Equal(1, PlayerPrefs.GetInt("Completed_Tutorial"));
            player = StartGame();

            StrandedWorld world = Singleton<StrandedWorld>.Instance;
            Assert.Equal(25, world.Zones.Length);
            Assert.True(world.CurrentZone.Loaded);
            Assert.NotEmpty(Object.FindObjectsOfType<InteractiveObject>());
            Assert.False(GameTime.Instance.Paused);
            // On the island's ground, not inside or under it.
            float ground = world.GetHeight(player.transform.position);
            Assert.InRange(player.transform.position.y - ground, -0.1f, 2f);
            Assert.True(ground > 0f);

            // Crates lie on the island, and the nearest opens on a hold with found items in it.
            var crates = Object.FindObjectsOfType<Interactive_STORAGE>();
            Assert.NotEmpty(crates);
            Assert.All(crates, crate => Assert.InRange(crate.transform.position.y - world.GetHeight(crate.transform.position), 0f, 1f));
            StepUpTo(player, Nearest<Interactive_STORAGE>(player).transform.position);
            HoldKey(KeyCode.E, 0.5f);
            string[] found = { "KNIFE", "SPEAR", "BOW", "ARROW", "FISHING_ROD", "FISHING_BOBBER", "WATER_BOTTLE", "BANDAGE", "AIRTANK", "LANTERN", "COMPASS", "FLARE", "FLAREGUN", "LABEL_MAKER", "TROPHY" };
            Assert.Contains(player.PlayerUI.GetUIComponent<StorageMenuPresenter>().Storage.Storage, item => found.Contains(((InteractiveObject)item).PrefabId));
        }
    }
}
