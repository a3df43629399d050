// Stand-in for the engine's player executable (the host's part): loads the game assembly, runs its
// [RuntimeInitializeOnLoadMethod] methods as the engine does at boot, then plays frames. Each line on
// standard input is one input event for the next frame; Debug.Log goes to standard output.
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.StandIn;

namespace Player
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int limit = 100000;
            for (int i = 0; i + 1 < args.Length; i++)
                if (args[i] == "--frames") limit = int.Parse(args[i + 1]);

            Engine.Boot(Assembly.Load("Assembly-CSharp"));
            int frames = 0;
            void Run(int n)
            {
                for (int i = 0; i < n && frames < limit && !Engine.QuitRequested; i++, frames++)
                    Engine.Frame();
            }

            string line;
            while (frames < limit && !Engine.QuitRequested && (line = Console.In.ReadLine()) != null)
            {
                string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0 || words[0].StartsWith("#"))
                    continue;
                string arg = words.Length > 1 ? words[1].Trim() : null;
                switch (words[0])
                {
                    case "quit":
                        Engine.QuitRequested = true;
                        continue;
                    case "frames":
                        Run(int.Parse(arg));
                        continue;
                    case "click":
                        if (!UIInput.Click(arg) && !ClickLabel(arg))
                            Console.WriteLine("Player: no active button named " + arg);
                        break;
                    case "hold":
                    case "release":
                        InputState.SetKey(Enum.Parse<KeyCode>(arg, true), words[0] == "hold");
                        break;
                    default:
                        if (Enum.TryParse(words[0], true, out KeyCode key))
                            InputState.PressKey(key);
                        else
                            Console.WriteLine("Player: unknown input " + line);
                        break;
                }
                Run(1);
            }
            Console.WriteLine("Player: stopped after " + frames + " frames.");
            return 0;
        }

        // A button may also be named by its label, e.g. "MOD SETTINGS".
        private static bool ClickLabel(string text)
        {
            foreach (var label in UnityEngine.Object.FindObjectsOfType<TMPro.TMP_Text>())
                if (label.isActiveAndEnabled && label.text == text && UIInput.Click(label.gameObject))
                    return true;
            return false;
        }
    }
}
