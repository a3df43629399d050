using System.IO;
using Prinelix.Crafting;
using Rewired.StandIn;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Prinelix.Tests
{
    // The program booted (its key maps, options and managers) and a player built the way the game
    // builds one, over a flat beach ("Terrain", its top at sea level), with the game scene's audio
    // but without the world. The log is kept for the tests that look at it.
    public abstract class PlayerTestBase : GameTest
    {
        protected readonly StringWriter Log = new StringWriter();

        protected PlayerTestBase()
        {
            Engine.LogWriter = Log;
        }

        protected static Player Spawn()
        {
            Boot();
            Object.Instantiate(Resources.Load<GameObject>("AudioManager"));
            Box("Ground", new Vector3(0f, -0.5f, 0f), new Vector3(400f, 1f, 400f)).tag = "Terrain";
            PlayerRegistry.CreatePlayers();
            var player = (Player)PlayerRegistry.LocalPlayer;
            player.transform.position = new Vector3(0f, 1f, 0f);
            Engine.RunFrames(30);
            return player;
        }

        protected static GameObject Box(string name, Vector3 position, Vector3 size, bool trigger = false)
        {
            var box = new GameObject(name).AddComponent<BoxCollider>();
            box.size = size;
            box.isTrigger = trigger;
            box.transform.position = position;
            return box.gameObject;
        }

        // Into the hands, as a pickup does.
        protected static T Give<T>(Player player, string prefabId) where T : Component
        {
            var item = Create<T>(prefabId, player.transform.position + Vector3.right * 3f);
            Assert.True(player.Holder.Pickup((IPickupable)item, null, false));
            Engine.RunFrames(3);
            return item;
        }

        // The mouse moves the view down (or up) for that many frames.
        protected static void Look(int frames, int action = (int)RewiredManager.Actions.Look_Vertical, float axis = -1f)
        {
            RewiredInput.SetAxis(action, axis);
            Engine.RunFrames(frames);
            RewiredInput.SetAxis(action, 0f);
            Engine.RunFrames(3);
        }

        protected static void Hold(KeyCode key, int frames)
        {
            InputState.SetKey(key, true);
            Engine.RunFrames(frames);
            Release(key);
        }

        protected static void Release(KeyCode key)
        {
            InputState.SetKey(key, false);
            Engine.RunFrames(2);
        }

        protected static float Walk(Player player, int frames, KeyCode key = KeyCode.W)
        {
            Vector3 start = player.transform.position;
            Hold(key, frames);
            return Vector3.Distance(start, player.transform.position);
        }

        protected static object Looked(Player player) => player.GameInput.Raycaster.CurrentObject;

        protected static AudioSource Source(Player player, string path) => player.transform.Find(path).GetComponent<AudioSource>();

        protected static string Text(Player player, string path) => player.PlayerUI.transform.Find(path).GetComponentInChildren<TMPro.TMP_Text>(true).text;
    }
}
