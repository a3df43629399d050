/*
 * Closes the settings window when a mouse click lands outside it or Escape is pressed. It saves
 * settings and, in game, gives input and mouse look back to the player, the same steps
 * ModContainer.Hide takes, since this component sits on that same window panel. Each time the
 * window is enabled, the page buttons are shown only in game or developer mode. Awake wires a
 * button that widens or narrows the right panel.
 */
using Prinelix;
using StrandedMod.Settings;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace StrandedMod
{
    public class ModContainerPanel: MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        /// <summary>
        /// Set by the EventSystem's pointer callbacks and read in Update, so a click inside the
        /// window does not close it.
        /// </summary>
        private bool isOver;
        public void OnPointerEnter(PointerEventData eventData)
        {
            isOver = true;
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            isOver = false;
        }

        /// <summary>
        /// Runs each time the window opens, so the page buttons match the game state at that
        /// moment.
        /// </summary>
        private void OnEnable()
        {
            Init();
        }

        private void Awake()
        {
            RectTransform rightPanel = transform.SearchTransform<RectTransform>("RightPanel");
            Button showHide = transform.SearchTransform<Button>("ShowHideButton");
            showHide.onClick.AddListener(() =>
            {
                Vector2 offsetMin = rightPanel.offsetMin;
                // Float tolerance check: an offset of 200 becomes 60, and any other value,
                // including 60, becomes 200.
                offsetMin.x = Mathf.Abs(offsetMin.x - 200F) < 0.1f ? 60 : 200;
                rightPanel.offsetMin = offsetMin;
            });
        }

        private void Init()
        {
            // Looked up by name on each enable rather than cached.
            Button playerHudButton = transform.SearchTransform<Button>("PlayerHudButton");
            Button spawnMenuButton = transform.SearchTransform<Button>("SpawnMenuButton");
            Button playerTweaksButton = transform.SearchTransform<Button>("PlayerTweaksButton");
            Button toolTweaksButton = transform.SearchTransform<Button>("ToolTweaksButton");
            Button fastTravelButton = transform.SearchTransform<Button>("FastTravelButton");
            Button weatherButton = transform.SearchTransform<Button>("WeatherButton");

            if (Game.State == GameState.InGame || Game.State == GameState.Develop)
            {
                playerHudButton.gameObject.SetActive(true);
                spawnMenuButton.gameObject.SetActive(true);
                playerTweaksButton.gameObject.SetActive(true);
                toolTweaksButton.gameObject.SetActive(true);
                fastTravelButton.gameObject.SetActive(true);
                weatherButton.gameObject.SetActive(true);
            }
            else
            {
                playerHudButton.gameObject.SetActive(false);
                spawnMenuButton.gameObject.SetActive(false);
                playerTweaksButton.gameObject.SetActive(false);
                toolTweaksButton.gameObject.SetActive(false);
                fastTravelButton.gameObject.SetActive(false);
                weatherButton.gameObject.SetActive(false);
            }
        }
        
        private void Update()
        {
            // Escape closes the window even while the pointer is over it. The left mouse button
            // closes it only when the pointer is outside.
            if ((!isOver && Input.GetMouseButtonDown(0)) || Input.GetKeyDown(KeyCode.Escape))
            {
                // The main menu has no in-game player input to restore, so this runs only in game
                // or developer mode, matching the early return in Show.
                if (Game.State == GameState.InGame || Game.State == GameState.Develop)
                {
                    RewiredUtilities.SetAndCacheMapsEnabled(Singleton<DeveloperMode>.Instance.Player.Input, true, (int)ControllerMapPriority.Default);
                    RewiredUtilities.SetAndCacheMapsEnabled(Singleton<DeveloperMode>.Instance.Player.Input, false, (int)RewiredUtilities.ActionCategory.Menu);
                    Singleton<DeveloperMode>.Instance.Player.PlayerCamera.MouseLook.Freeze(false);
                }
                ModSettingsManager.Save();
                gameObject.SetActive(false);
            }
        }
    }
}
