using Prinelix;
using UnityEngine;
using UnityEngine.StandIn;

namespace Prinelix.Tests
{
    public static class CreatureHelpers
    {
        // The player on a wide flat island (terrain layer) whose top is 1 above the sea, without the
        // world.
        public static IPlayer SpawnOnGround()
        {
            var ground = new GameObject("Ground");
            ground.layer = Layers.TERRAIN;
            ground.AddComponent<BoxCollider>().size = new Vector3(100f, 1f, 100f);
            ground.transform.position = new Vector3(0f, 0.5f, 0f);
            return Spawn(new Vector3(0f, 1.1f, 0f));
        }

        // The player at a place, with the mod's settings and the audio the program loads at boot
        // (unless already there).
        public static IPlayer Spawn(Vector3 position, bool boot = true)
        {
            if (boot)
            {
                new GameObject("ModContainer").AddComponent<StrandedMod.Settings.ModSettingsManager>();
                Object.Instantiate(Resources.Load<GameObject>("AudioManager"));
            }
            PlayerRegistry.CreatePlayers();
            IPlayer player = PlayerRegistry.LocalPlayer;
            player.transform.position = position;
            Engine.RunFrames(10);
            return player;
        }

        public static void Aim(IPlayer player, Vector3 target)
        {
            player.PlayerCamera.transform.rotation = Quaternion.LookRotation(target - player.PlayerCamera.transform.position);
        }

        // Moves the player a unit at a time (so what follows the camera keeps up) from where it
        // stands toward +x to 3 units short of the sea, looking out to it.
        public static void StandOnShore(IPlayer player)
        {
            StrandedWorld world = Singleton<StrandedWorld>.Instance;
            Vector3 position = player.transform.position;
            Vector3 dir = Vector3.right;
            while (world.GetHeight(position + dir * 3f) > -1f)
            {
                position += dir;
                position.y = world.GetHeight(position) + 1.1f;
                player.transform.position = position;
                Engine.RunFrames(4);
            }
            player.PlayerCamera.transform.rotation = Quaternion.LookRotation(dir + Vector3.down * 0.1f);
            Engine.RunFrames(30);
        }
    }
}
