/*
 * Builds the mod's settings window from a prefab in an asset bundle, attaches a component to each
 * settings page, and wires the buttons and hotkeys that bring one page to the front of the shared
 * window. A cloned "MOD SETTINGS" entry in the main menu toggles the window. New Game and Continue
 * clicks start a coroutine that waits for the crafting data and the local player, then adds the
 * gameplay components. The window panel and spawn menu panel are held in static fields that Start
 * fills, so Start must run before Show, Hide, SetLast or the coroutine use them. Outside the main
 * menu, Show and Hide also switch input maps and freeze or release mouse look.
 */
using System.Collections;
using Prinelix;
using Prinelix.Crafting;
using Prinelix.Developer.UI;
using Prinelix.UI;
using Prinelix.Utilities;
using StrandedMod.ExtraPrefabs;
using StrandedMod.Settings;
using UnityEngine;
using UnityEngine.UI;

namespace StrandedMod
{
    public class ModContainer: MonoBehaviour
    {
        /// <summary>
        /// The instantiated window prefab, set once in Start. It is static so the static Initialize
        /// and InitializePhaseTwo can reach it without an instance.
        /// </summary>
        public static GameObject Container { get; private set; }
        /// <summary>
        /// Static because the static Show, Hide and SetLast open and close this panel. It stays
        /// null until Start runs.
        /// </summary>
        private static RectTransform modContainerPanel;
        private RectTransform generalSettingsPanel;
        private RectTransform playerHudPanel;
        /// <summary>
        /// Static because the static coroutine adds SpawnMenu to it once the local player exists.
        /// </summary>
        private static RectTransform spawnMenuPanel;
        private RectTransform inputSettingsPanel;
        private RectTransform playerTweaksPanel;
        private RectTransform fastTravelPanel;
        private RectTransform weatherPanel;
        private Text headerText;
        
        /// <summary>
        /// Public and static, so these can be reached without an instance. They are null until
        /// Start assigns them from the window's children.
        /// </summary>
        public static GameObject PlayerHudButton;
        public static GameObject SpawnMenuButton;
        public static GameObject ToolTweaksButton;
        public static GameObject PlayerTweaksButton;
        public static GameObject FastTravelButton;
        public static GameObject WeatherButton;

        private RectTransform stackSizePanel;

        private RectTransform toolTweaksPanel;
        /// <summary>
        /// Kept so the Tool Tweaks button and the Tool Tweaks hotkey both call Initialize on the
        /// same component.
        /// </summary>
        private ToolTweaksPanel toolTweaks;

        private void Start()
        {
            Container = Instantiate(LoadAssetBundle.ModContainer, StrandedModMain.ModContainer.transform);
            modContainerPanel = Container.transform.SearchTransform<RectTransform>("ModContainerPanel");
            modContainerPanel.gameObject.AddComponent<ModContainerPanel>();

            PlayerHudButton = modContainerPanel.SearchTransform<Transform>("PlayerHudButton").gameObject;
            SpawnMenuButton = modContainerPanel.SearchTransform<Transform>("SpawnMenuButton").gameObject;
            ToolTweaksButton = modContainerPanel.SearchTransform<Transform>("ToolTweaksButton").gameObject;
            PlayerTweaksButton = modContainerPanel.SearchTransform<Transform>("PlayerTweaksButton").gameObject;
            FastTravelButton = modContainerPanel.SearchTransform<Transform>("FastTravelButton").gameObject;
            WeatherButton = modContainerPanel.SearchTransform<Transform>("WeatherButton").gameObject;
            
            ToolTweaksButton.GetComponent<Button>().onClick.AddListener(() =>
            {
                toolTweaks.Initialize();
            });

            // The pages and header below are looked up from this component's own transform, not
            // from Container.
            headerText = transform.SearchTransform<Text>("HeaderText");

            generalSettingsPanel = transform.SearchTransform<RectTransform>("GeneralSettingsPanel");
            generalSettingsPanel.gameObject.AddComponent<GeneralSettingsPanel>();

            playerHudPanel = transform.SearchTransform<RectTransform>("PlayerHudPanel");
            playerHudPanel.gameObject.AddComponent<PlayerHudSettings>();


            // No component is added here. SpawnMenu is added in InitializePhaseTwo, after the
            // local player's statistics exist.
            spawnMenuPanel = transform.SearchTransform<RectTransform>("SpawnMenuPanel");
            
            inputSettingsPanel = transform.SearchTransform<RectTransform>("InputSettingsPanel");
            inputSettingsPanel.gameObject.AddComponent<InputSettingsPanel>();

            toolTweaksPanel = transform.SearchTransform<RectTransform>("ToolTweaksPanel");
            toolTweaks = toolTweaksPanel.gameObject.AddComponent<ToolTweaksPanel>();

            playerTweaksPanel = transform.SearchTransform<RectTransform>("PlayerTweaksPanel");
            playerTweaksPanel.gameObject.AddComponent<PlayerTweaksPanel>();
            
            stackSizePanel = transform.SearchTransform<RectTransform>("StackSizePanel");
            stackSizePanel.gameObject.AddComponent<StackSizePanel>();

            // These Button lookups are separate from the static FastTravelButton and WeatherButton
            // objects found under the window panel above.
            Button fastTravelButton = transform.SearchTransform<Button>("FastTravelButton");
            Button weatherButton = transform.SearchTransform<Button>("WeatherButton");
            
            fastTravelPanel = transform.SearchTransform<RectTransform>("FastTravelPanel");
            // FastTravelPanel is added on first use. The null check stops a second copy, whether
            // the button or the hotkey added it first.
            fastTravelButton.onClick.AddListener(() =>
            {
                if(fastTravelPanel.gameObject.GetComponent<FastTravelPanel>() == null)
                    fastTravelPanel.gameObject.AddComponent<FastTravelPanel>();
            });
            
            weatherPanel = transform.SearchTransform<RectTransform>("WeatherPanel");
            weatherButton.onClick.AddListener(() =>
            {
                if(weatherPanel.gameObject.GetComponent<WeatherPanel>() == null)
                    weatherPanel.gameObject.AddComponent<WeatherPanel>();
            });
            
            // The pages have already run their setup while the window was active. Deactivating it
            // last means the window starts closed.
            AddModSettings();
            Initialize();
            modContainerPanel.gameObject.SetActive(false);
        }

        private void AddModSettings()
        {
            // The main menu's Options button is cloned so the new entry gets the same look and
            // behaviour as the menu's own buttons.
            ILabelButtonViewAdapter optionsButton = Singleton<UMainMenuViewAdapter>.Instance.OptionsButton;
            GameObject modSettings = Instantiate(optionsButton.transform.gameObject);
            if (modSettings != null)
            {
                // The clone keeps the source's active state, so it is switched on here in case the
                // Options button was hidden.
                if(!modSettings.activeSelf)
                    modSettings.SetActive(true);
                
                // Passing false keeps the clone's local layout values, so it sits in the menu like
                // its sibling buttons.
                modSettings.transform.SetParent(optionsButton.transform.parent, false);
                modSettings.GetComponent<TMPLabelButtonViewAdapter>().Text = "MOD SETTINGS";
                modSettings.GetComponent<TMPLabelButtonViewAdapter>().Click += sender =>
                {
                    // This toggles the window directly instead of calling Show or Hide, so these
                    // clicks neither save settings nor change input maps.
                    modContainerPanel.gameObject.SetActive(!modContainerPanel.gameObject.activeSelf);
                };
            }

            // Only New Game resets the time settings before the gameplay components are added.
            // Continue keeps the saved values.
            Singleton<UMainMenuViewAdapter>.Instance.NewGameButton.Click += sender =>
            {
                ResetTimeScale();
                Init();
            };

            // The Continue handler is attached only if the button exists and is visible when Start
            // runs. If it appears later, it gets no handler.
            if (Singleton<UMainMenuViewAdapter>.Instance.ContinueButton != null)
            {
                if(Singleton<UMainMenuViewAdapter>.Instance.ContinueButton.Visible)
                {
                    Singleton<UMainMenuViewAdapter>.Instance.ContinueButton.Click += sender =>
                    {
                        Init();
                    };
                }
            }
        }

        /// <summary>
        /// The coroutine is static, so it is started here on this MonoBehaviour and stops if this
        /// object is destroyed.
        /// </summary>
        private void Init()
        {
            StartCoroutine(InitializePhaseTwo());
        }

        /// <summary>
        /// Each New Game or Continue click starts its own run, so every click adds the components
        /// below again, but for QuickSave, GodMode and Testing, which the settings panel may already
        /// have added (a second GodMode would undo each switch). QuickSave and Testing run only
        /// while their settings are on.
        /// </summary>
        private static IEnumerator InitializePhaseTwo()
        {
            yield return new WaitUntil(() => Singleton<CraftingCombinations>.Instance != null);
            // The flag is private, so it is read through GetPrivateFieldValue, each frame until it
            // is set. The unboxing cast throws if that returns null or a non-bool.
            yield return new WaitUntil(() => (bool) Singleton<CraftingCombinations>.Instance.GetPrivateFieldValue("_initialized"));

            StrandedModMain.ModContainer.GetOrAddComponent<QuickSave>().enabled = ModSettingsManager.ModSettings.GeneralSettings.QuickSave;
            StrandedModMain.ModContainer.GetOrAddComponent<GodMode>();
            StrandedModMain.ModContainer.AddComponent<Spawner>();
            StrandedModMain.ModContainer.GetOrAddComponent<Testing>().enabled = ModSettingsManager.ModSettings.GeneralSettings.ScubaTank;
            StrandedModMain.ModContainer.AddComponent<PlayerTweaks>();
            StrandedModMain.ModContainer.AddComponent<Building>();
            StrandedModMain.ModContainer.AddComponent<WeatherHelper>();
            StrandedModMain.ModContainer.AddComponent<Ak47Spawn>();
            
            // Speed setup and the tweak events need the local player's statistics, so they wait
            // for them after the components are added.
            yield return new WaitUntil(() => PlayerRegistry.LocalPlayer?.Statistics != null);
            PlayerSpeedStats.InitializeSpeed();

            // The player tweaks panel made every PlayerTweaksEvent at setup, under the window that
            // is closed now, so they are searched for inactive too.
            PlayerTweaksEvent[] events = Container.GetComponentsInChildren<PlayerTweaksEvent>(true);
            foreach(PlayerTweaksEvent eventObject in events)
            {
                eventObject.Init();
            }
            
            spawnMenuPanel.gameObject.AddComponent<SpawnMenu>();
        }

        /// <summary>
        /// Sets the game clock scale and both day and night multipliers to 36, and the day/night
        /// cycle to 0. It then saves, so a new game does not inherit the time settings from the
        /// last session.
        /// </summary>
        private static void ResetTimeScale()
        {
            GameTime.TIME_SCALE = 36;
            ModSettingsManager.ModSettings.WeatherSettings.DayTimeMultiplier = 36;
            ModSettingsManager.ModSettings.WeatherSettings.NightTimeMultiplier = 36;
            ModSettingsManager.ModSettings.WeatherSettings.DayNightCycle = 0;
            ModSettingsManager.Save();
        }

        private static void Initialize()
        {
            // The listeners run in the order they were added, so settings are saved before the
            // window closes.
            Button close = Container.transform.SearchTransform<Button>("CloseButton");
            close.onClick.AddListener(ModSettingsManager.Save);
            close.onClick.AddListener(Hide);

            Button quit = Container.transform.SearchTransform<Button>("QuitButton");
            quit.onClick.AddListener(ModSettingsManager.Save);
            quit.onClick.AddListener(Hide);
        }
        
        private void Update()
        {
            // Hotkeys and closing work only in game or developer mode. In the main menu the window
            // is opened only through the cloned menu button.
            if (Game.State != GameState.InGame && Game.State != GameState.Develop) return;
            if (Singleton<DeveloperConsolePresenter>.Instance != null && Singleton<DeveloperConsolePresenter>.Instance.IsOpen) return;
            if (PlayerRegistry.LocalPlayer != null)
            {
                // While the player holds an item whose interactive type is Mine, this returns
                // before the close keys and hotkeys are checked.
                if (PlayerRegistry.LocalPlayer.Holder != null && PlayerRegistry.LocalPlayer.Holder.CheckCurrent() && !PlayerRegistry.LocalPlayer.Holder.CurrentObject.IsNullOrDestroyed()
                    && PlayerRegistry.LocalPlayer.Holder.CurrentObject.CraftingType.InteractiveType == InteractiveType.Mine) return;
                
                if (modContainerPanel.gameObject.activeSelf)
                {
                    // Quit, Cancel_Inventory or the slash key closes an open window through Hide,
                    // which also restores input.
                    if (PlayerRegistry.LocalPlayer.Input.GetButtonDown((int) RewiredManager.Actions.Quit) || PlayerRegistry.LocalPlayer.Input.GetButtonDown((int) RewiredManager.Actions.Cancel_Inventory)
                        || Input.GetKeyDown(KeyCode.Slash))
                    {
                        Hide();
                    }
                }
            }

            // Reached even when there is no local player. Only the close-key check depends on one.
            InputKeys();
        }

        private void InputKeys()
        {
            // The General Settings key works whatever the settings flags say. Every other page
            // needs its GeneralSettings flag on. Several keys pressed in the same frame are
            // handled in this order, and each one calls SetLast.
            if (Input.GetKeyDown(KeyBindings.AssignedKeys["Mod Settings"]))
            {
                SetLast(generalSettingsPanel);
                // The header is set even when the SetLast call above has just closed the window.
                headerText.text = "General Settings".ColorUppercase();
            }
            if (Input.GetKeyDown(KeyBindings.AssignedKeys["Player Hud"]))
            {
                if (ModSettingsManager.ModSettings.GeneralSettings.PlayerHud)
                {
                    SetLast(playerHudPanel);
                    headerText.text = "Player Hud Settings".ColorUppercase();
                }
            }
            if (Input.GetKeyDown(KeyBindings.AssignedKeys["Spawn Menu"]))
            {
                if (ModSettingsManager.ModSettings.GeneralSettings.SpawnMenu)
                {
                    SetLast(spawnMenuPanel);
                    headerText.text = "Spawn Menu".ColorUppercase();
                }
            }
            if (Input.GetKeyDown(KeyBindings.AssignedKeys["Tool Tweaks"]))
            {
                if (ModSettingsManager.ModSettings.GeneralSettings.ToolTweaks)
                {
                    SetLast(toolTweaksPanel);
                    // Not on a press that closes the window: the closed panel has no active labels.
                    if (modContainerPanel.gameObject.activeSelf)
                        toolTweaks.Initialize();
                    headerText.text = "Tool Tweaks".ColorUppercase();
                }
            }

            if (Input.GetKeyDown(KeyBindings.AssignedKeys["Player Tweaks"]))
            {
                if (ModSettingsManager.ModSettings.GeneralSettings.PlayerTweaks)
                {
                    SetLast(playerTweaksPanel);
                    headerText.text = "Player Tweaks".ColorUppercase();
                }
            }

            if (Input.GetKeyDown(KeyBindings.AssignedKeys["Fast Travel"]))
            {
                if (ModSettingsManager.ModSettings.GeneralSettings.FastTravel)
                {
                    SetLast(fastTravelPanel);
                    headerText.text = "Fast Travel".ColorUppercase();
                    // Same add-once check as the Fast Travel button listener in Start.
                    if(fastTravelPanel.gameObject.GetComponent<FastTravelPanel>() == null)
                        fastTravelPanel.gameObject.AddComponent<FastTravelPanel>();
                }
            }
            
            if (Input.GetKeyDown(KeyBindings.AssignedKeys["Weather"]))
            {
                if (ModSettingsManager.ModSettings.GeneralSettings.WeatherSettings)
                {
                    SetLast(weatherPanel);
                    headerText.text = "Weather".ColorUppercase() + " & " + "Time Settings".ColorUppercase();
                    if(weatherPanel.gameObject.GetComponent<WeatherPanel>() == null)
                        weatherPanel.gameObject.AddComponent<WeatherPanel>();
                }
            }
        }

        /// <summary>
        /// Handles three cases. Window open and the page's sibling index not 8: the page moves to
        /// the end and is drawn on top. Window open and index 8: the window closes. Window closed:
        /// it opens and the page moves to the end.
        /// </summary>
        private static void SetLast(Transform rect)
        {
            if (modContainerPanel.gameObject.activeSelf && rect.GetSiblingIndex() != 8)
            {
                rect.SetAsLastSibling();
            }
            else
            {
                if (!modContainerPanel.gameObject.activeSelf)
                {
                    Show();
                    rect.SetAsLastSibling();
                }
                else
                {
                    Hide();
                }
            }
        }
        
        private static void Show()
        {
            modContainerPanel.gameObject.SetActive(true);
            if (Game.State == GameState.MainMenu) return;
            
            // Default-priority controller maps are turned off and the Menu category is turned on,
            // so game actions stop while the window is open. The player comes from DeveloperMode,
            // not PlayerRegistry.
            RewiredUtilities.SetAndCacheMapsEnabled(Singleton<DeveloperMode>.Instance.Player.Input, false, (int)ControllerMapPriority.Default);
            RewiredUtilities.SetAndCacheMapsEnabled(Singleton<DeveloperMode>.Instance.Player.Input, true, (int)RewiredUtilities.ActionCategory.Menu);
            Singleton<DeveloperMode>.Instance.Player.PlayerCamera.MouseLook.Freeze(true);
        }
        /// <summary>
        /// Public, so other code can close the window. Settings are saved first, and the input
        /// changes made by Show are reversed.
        /// </summary>
        public static void Hide()
        {
            ModSettingsManager.Save();
            modContainerPanel.gameObject.SetActive(false);
            if (Game.State == GameState.MainMenu) return;

            RewiredUtilities.SetAndCacheMapsEnabled(Singleton<DeveloperMode>.Instance.Player.Input, true, (int)ControllerMapPriority.Default);
            RewiredUtilities.SetAndCacheMapsEnabled(Singleton<DeveloperMode>.Instance.Player.Input, false, (int)RewiredUtilities.ActionCategory.Menu);
            Singleton<DeveloperMode>.Instance.Player.PlayerCamera.MouseLook.Freeze(false);
        }
    }
}
