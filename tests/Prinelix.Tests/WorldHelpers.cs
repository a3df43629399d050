using System;
using System.IO;
using Prinelix;
using UnityEngine;
using UnityEngine.StandIn;

namespace Prinelix.Tests
{
    // The world systems' tests, with the log kept.
    public abstract class WorldTest : GameTest
    {
        protected readonly StringWriter Log = new StringWriter();

        protected WorldTest()
        {
            Engine.LogWriter = Log;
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
