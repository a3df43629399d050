using System;
using System.IO;
using Prinelix;
using UnityEngine;
using UnityEngine.StandIn;

namespace Prinelix.Tests
{
    // The world systems' tests: the shipped asset bundles beside the resources, the log kept, and the
    // clock's speed (process-wide, as the mod leaves it) that of a new process, before and after.
    public abstract class WorldTest : GameTest, IDisposable
    {
        protected readonly StringWriter Log = new StringWriter();

        protected WorldTest()
        {
            string bundles = Path.Combine(DataPath, "AssetBundles");
            if (!Directory.Exists(bundles))
            {
                Directory.CreateSymbolicLink(bundles, Path.Combine(AppContext.BaseDirectory, "Data", "AssetBundles"));
            }
            Engine.LogWriter = Log;
            GameTime.TIME_SCALE = 36f;
        }

        public new void Dispose()
        {
            GameTime.TIME_SCALE = 36f;
            base.Dispose();
        }

        // Holds the interact key long enough to run the first action on what the player looks at.
        protected static void Interact()
        {
            InputState.SetKey(KeyCode.E, true);
            Engine.RunFrames(30);
            InputState.SetKey(KeyCode.E, false);
            Engine.RunFrames(5);
        }

        protected static void Teleport(IPlayer player, Vector3 position)
        {
            player.Movement.transform.position = position;
            Engine.RunFrames(2);
        }
    }
}
