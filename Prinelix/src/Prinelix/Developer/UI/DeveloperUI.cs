/*
 * Holds a developer console presenter, a view adapter that exposes the testing console's widgets,
 * and a list element that reports its prefab when its Button is clicked. The presenter registers
 * its commands in Awake and shows or hides its view on the back-quote key. While open, it feeds
 * typed text into a line and, on submit, splits and runs the command, logging the echo, the answer
 * or the exception message. Refresh then writes the line and the last messages to the two labels.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Prinelix.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Prinelix.Developer.UI
{
    // The developer console: the back-quote key opens and closes it; a typed line runs the command named
    // by its first word with the rest as argument, and the answer goes to the log.
    public class DeveloperConsolePresenter : ControllerBase
    {
        /// <summary>
        /// Once the log grows past this count, the oldest entry is removed.
        /// </summary>
        private const int MAX_LOGS = 50;

        [SerializeField] private ViewAdapterBase _view;
        [SerializeField] private TMPLabelViewAdapter _inputLabel;
        [SerializeField] private TMPLabelViewAdapter _logLabel;

        /// <summary>
        /// Names are case-insensitive, so "HELP" finds the help command.
        /// </summary>
        private readonly Dictionary<string, DeveloperConsoleCommand> _commands = new Dictionary<string, DeveloperConsoleCommand>(StringComparer.OrdinalIgnoreCase);
        private readonly List<DeveloperConsoleLog> _logs = new List<DeveloperConsoleLog>();
        private string _line = "";

        public bool IsOpen { get; private set; }

        private void Awake()
        {
            _commands["help"] = new DeveloperConsoleCommand("Lists the commands.", Help);
            // The echo is logged before the command runs, so "clear" also wipes its own echo and
            // leaves the log empty.
            _commands["clear"] = new DeveloperConsoleCommand("Clears the log.", argument => { _logs.Clear(); return null; });
            _commands["fly"] = new DeveloperConsoleCommand("Switches fly mode.", Fly);
            // The view starts hidden only when one was assigned in the inspector.
            if (_view != null)
                _view.Hide();
        }

        public override void SetView(ViewAdapterBase view)
        {
            // Replaces the view, so the next toggle shows or hides the new one.
            _view = view;
        }

        private void Update()
        {
            if (Input.GetKeyDown(KeyCode.BackQuote))
            {
                // The key's own character is not typed into the line.
                IsOpen = !IsOpen;
                // Toggling discards any half-typed line, whether the console opens or closes.
                _line = "";
                if (IsOpen)
                    _view.Show();
                else
                    _view.Hide();
                Refresh();
                return;
            }

            // While the console is closed, no typing is captured.
            if (!IsOpen)
                return;

            _line = TextEntry.Type(_line, out bool submitted);
            if (submitted)
            {
                Execute(_line.Trim());
                // The line is cleared after every submission, including empty input and unknown
                // commands.
                _line = "";
            }
            Refresh();
        }

        private void Execute(string line)
        {
            // Empty or all-space input logs nothing, not even the echo.
            if (line.Length == 0)
                return;

            // Example: "spawn log 3" gives the name "spawn" and the argument "log 3"; "fly" alone
            // gives the argument "".
            int space = line.IndexOf(' ');
            string name = space < 0 ? line : line.Substring(0, space);
            string argument = space < 0 ? "" : line.Substring(space + 1).Trim();
            Log("> " + line, null);

            if (!_commands.TryGetValue(name, out DeveloperConsoleCommand command))
            {
                Log("Unknown command '" + name + "'. Type help.", null);
                return;
            }

            try
            {
                // The trace of a thrown exception is stored with its message, but Refresh shows
                // only messages.
                string answer = command.Callback(argument);
                if (!string.IsNullOrEmpty(answer))
                    Log(answer, null);
            }
            catch (Exception e)
            {
                Log(e.Message, e.StackTrace);
            }
        }

        private void Log(string message, string trace)
        {
            _logs.Add(new DeveloperConsoleLog { Message = message, Trace = trace });
            // Removing index 0 keeps the newest entries; the 51st entry pushes out the first.
            if (_logs.Count > MAX_LOGS)
                _logs.RemoveAt(0);
        }

        private void Refresh()
        {
            if (_inputLabel != null)
                _inputLabel.Text = _line;
            if (_logLabel != null)
                _logLabel.Text = string.Join("\n", _logs.Select(log => log.Message));
        }

        private string Help(string argument)
        {
            // Hidden commands are left out, and Parameters follow the name when set; for example
            // "fly: Switches fly mode."
            return string.Join("\n", _commands.Where(c => !c.Value.Hidden)
                .Select(c => c.Key + (c.Value.Parameters != null ? " " + c.Value.Parameters : "") + ": " + c.Value.Description));
        }

        private string Fly(string argument)
        {
            // With no local player, nothing is switched.
            if (PlayerRegistry.LocalPlayer == null)
                return "No local player.";
            PlayerRegistry.LocalPlayer.DeveloperMode.SwitchModes();
            // Reads InFlyMode after the switch, so the answer reports the new state.
            return "Fly mode " + (PlayerRegistry.LocalPlayer.DeveloperMode.InFlyMode ? "on." : "off.");
        }
    }

    public interface ITestingConsoleViewAdapter : IViewAdapter
    {
        IButtonViewAdapter CreatePrefabButton { get; }
        ILabelButtonViewAdapter FlyModeButton { get; }
        TestingConsolePrefabListElement PrefabListElementPrefab { get; }
        Transform PrefabListContainer { get; }
    }

    public class UTestingConsoleViewAdapter : ViewAdapterBase, ITestingConsoleViewAdapter
    {
        [SerializeField] private UButtonViewAdapter _createPrefabButton;
        [SerializeField] private TMPLabelButtonViewAdapter _flyModeButton;
        [SerializeField] private TestingConsolePrefabListElement _prefabListElementPrefab;
        [SerializeField] private Transform _prefabListContainer;

        public IButtonViewAdapter CreatePrefabButton => _createPrefabButton;
        public ILabelButtonViewAdapter FlyModeButton => _flyModeButton;
        public TestingConsolePrefabListElement PrefabListElementPrefab => _prefabListElementPrefab;
        public Transform PrefabListContainer => _prefabListContainer;
    }

    // One prefab of the testing console's list; a click picks its prefab.
    public class TestingConsolePrefabListElement : MonoBehaviour
    {
        public TMP_Text Text;
        public GameObject Prefab;

        public event Action<GameObject> Click;

        private void Awake()
        {
            // Expects a Button on the same GameObject.
            GetComponent<Button>().onClick.AddListener(Button_Click);
        }

        private void OnDestroy()
        {
            // Drops all subscribers when the element is destroyed.
            Click = null;
        }

        private void Button_Click()
        {
            // Sends whatever Prefab holds at the moment of the click.
            Click?.Invoke(Prefab);
        }
    }
}
