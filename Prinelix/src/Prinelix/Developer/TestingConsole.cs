/*
 * Runs an in-game testing panel that the slash key toggles, letting the local player spawn a
 * chosen prefab or switch fly mode. Initialize must run first: it stores the view adapter, wires
 * its buttons and fills the prefab list, and every later method reads _view. Opening the panel
 * moves input from the players' normal maps to a separate map on player 0 and frees the cursor.
 * Closing reverses both and restores the cursor state saved on open. _open is the shared flag that
 * keeps the two transitions paired.
 */
using System.Linq;
using Prinelix.Developer.UI;
using Prinelix.Serialization;
using Rewired;
using UnityEngine;

namespace Prinelix.Developer {
    public class TestingConsole : Singleton<TestingConsole> {
        private ITestingConsoleViewAdapter _view;
        private GameObject _selectedPrefab;
        private bool _open;
        private CursorLockMode _cursorLockMode;
        private bool _cursorVisibility;

        /// <summary>
        /// Prefabs.Initialize runs before PrefabReferences is read, so the list is built from a
        /// populated registry; the elements are added in alphabetical order of prefab name.
        /// </summary>
        public void Initialize(ITestingConsoleViewAdapter view) {
            _view = view;
            _view.CreatePrefabButton.Click += CreatePrefabButton_Click;
            _view.FlyModeButton.Click += FlyModeButton_Click;

            Prefabs.Initialize();

            var items =
                Prefabs.PrefabReferences.OrderBy(p => p.Prefab.name);

            foreach (var item in items) {
                // The second argument of SetParent is false, so each element takes the container's
                // layout rather than keeping its world placement.
                var prefabListElement = Instantiate(_view.PrefabListElementPrefab);
                prefabListElement.transform.SetParent(_view.PrefabListContainer.transform,
                                                      false);

                prefabListElement.Text.text = item.Prefab.name;
                prefabListElement.Prefab = item.Prefab.gameObject;

                // A list click only records the selection; nothing is spawned until the create
                // button is pressed.
                prefabListElement.Click += PrefabElementButton_Click;
            }
        }

        private void Update() {
            // The same key opens and closes the panel, and _open decides which way it goes.
            if (Input.GetKeyDown(KeyCode.Slash)) {
                if (!_open) {
                    Show();
                }
                else {
                    Hide();
                }
            }
        }

        /// <summary>
        /// The cursor state is saved before it is overwritten, so Hide can put back whatever lock
        /// mode and visibility the game had.
        /// </summary>
        private void Show() {
            _open = true;
            _view.Show();

            // All players' maps are switched off with argument 0, then player 0's maps are
            // switched on with argument 16; Hide performs the same two calls with the flags
            // swapped, in reverse order.
            RewiredUtilities.SetAndCacheMapsEnabled(RewiredUtilities.Players,
                                                    false,
                                                    0);

            RewiredUtilities.SetAndCacheMapsEnabled(ReInput.players.GetPlayer(0),
                                                    true,
                                                    16);

            _cursorLockMode = Cursor.lockState;
            _cursorVisibility = Cursor.visible;

            Cursor.lockState = CursorLockMode.Confined;
            Cursor.visible = true;
        }

        /// <summary>
        /// The _open guard makes repeat calls harmless and keeps the cursor from being restored to
        /// values that Show never saved.
        /// </summary>
        private void Hide() {
            if (_open) {
                _open = false;
                _view.Hide();

                RewiredUtilities.SetAndCacheMapsEnabled(ReInput.players.GetPlayer(0),
                                                        false,
                                                        16);

                RewiredUtilities.SetAndCacheMapsEnabled(RewiredUtilities.Players,
                                                        true,
                                                        0);

                Cursor.lockState = _cursorLockMode;
                Cursor.visible = _cursorVisibility;
            }
        }

        /// <summary>
        /// Static entry point: it does nothing when no instance exists, when the component is
        /// disabled, or, through Hide's guard, when the panel is already closed.
        /// </summary>
        public static void Close() {
            if (Instance && Instance.enabled) {
                Instance.Hide();
            }
        }

        public void PrefabElementButton_Click(GameObject prefab) {
            _selectedPrefab = prefab;
        }

        /// <summary>
        /// Nothing happens until a prefab has been selected in the list; the chosen prefab is
        /// passed to DeveloperMode.Create with 0f as its second argument.
        /// </summary>
        public void CreatePrefabButton_Click(object sender) {
            if (_selectedPrefab != null) {
                PlayerRegistry.LocalPlayer.DeveloperMode.Create(_selectedPrefab, 0f);
            }
        }

        private void FlyModeButton_Click(object sender) {
            // The label is built from InFlyMode as it reads before SwitchModes runs: while in fly
            // mode it becomes "FLY MODE OFF", otherwise "FLY MODE ON".
            _view.FlyModeButton.Text = "FLY MODE " +
                                       (PlayerRegistry.LocalPlayer.DeveloperMode.InFlyMode
                                            ? "OFF"
                                            : "ON");

            PlayerRegistry.LocalPlayer.DeveloperMode.SwitchModes();
        }
    }
}
