using System.IO;
using Prinelix;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Prinelix.Tests
{
    public class StartTests : GameTest
    {
        [Fact]
        public void NewGameBuildsTheWorldAndPutsThePlayerOnTheIsland()
        {
            IPlayer player = StartGame();

            StrandedWorld world = Singleton<StrandedWorld>.Instance;
            Assert.Equal(25, world.Zones.Length);
            Assert.True(world.CurrentZone.Loaded);
            Assert.NotEmpty(Object.FindObjectsOfType<InteractiveObject>());
            Assert.False(GameTime.Instance.Paused);
            // On the island's ground, not inside or under it.
            float ground = world.GetHeight(player.transform.position);
            Assert.InRange(player.transform.position.y - ground, -0.1f, 2f);
            Assert.True(ground > 0f);
        }

        [Fact]
        public void ContinueLoadsTheQuickSave()
        {
            WriteSettings(s => s.GeneralSettings.QuickSave = true);
            IPlayer player = StartGame();
            InputState.SetKey(KeyCode.W, true);
            Engine.RunFrames(90);
            InputState.SetKey(KeyCode.W, false);
            Engine.RunFrames(5);
            Vector3 saved = player.transform.position;
            Press(KeyCode.F5, 30);
            Assert.True(File.Exists(Path.Combine(DataPath, "Saves", "Save.json")));
            Assert.Equal("Game saved successfully", Singleton<NotificationSystem>.Instance.GetComponentInChildren<UnityEngine.UI.Text>().text);

            Restart();
            player = StartGame("ContinueButton");

            Assert.True(Vector3.Distance(saved, player.transform.position) < 0.5f);
        }
    }
}
