/*
 * Drives the mod's player HUD. Awake finds six named child widgets and adds colour components to
 * the health, food, thirst and sun widgets. While a game is running or paused and a player exists,
 * Update refreshes every widget each frame from the player's statistics, the sunburn state and the
 * game clock.
 */
using Prinelix;
using UnityEngine;
using UnityEngine.UI;

namespace StrandedMod
{
    public class PlayerHud : MonoBehaviour
    {
        private GameObject healthUi;
        private GameObject foodUi;
        private GameObject thirstUi;
        private GameObject sleepUi;
        private GameObject sunUi;
        private GameObject clockUi;

        private void Awake()
        {
            healthUi = Extensions.FindGameObject(gameObject, "HealthUI");
            foodUi = Extensions.FindGameObject(gameObject, "FoodUI");
            thirstUi = Extensions.FindGameObject(gameObject, "ThirstUI");
            sleepUi = Extensions.FindGameObject(gameObject, "SleepUI");
            sunUi = Extensions.FindGameObject(gameObject, "SunUI");
            clockUi = Extensions.FindGameObject(gameObject, "ClockUI");

            // Sleep and clock get no colour component, and each gradient is given as two endpoint
            // colours.
            healthUi.AddComponent<ImageColor>().SetGradient(new Color32(0, 100, 0, 255), new Color32(100, 255, 0, 255));
            foodUi.AddComponent<ImageColor>().SetGradient(new Color32(255, 255, 0, 255),
                new Color32(255, 150, 0, 255));
            thirstUi.AddComponent<ImageColor>().SetGradient(new Color32(0, 255, 255, 255),
                new Color32(0, 0, 255, 255));
            sunUi.AddComponent<SliderColor>().SetGradient(new Color32(255, 255, 0, 255), new Color32(255, 0, 0, 255));
        }

        private void Update()
        {
            var state = Game.State;

            // Stops in menus and other states, so the statistics below are read only during play
            // or pause.
            if (state != GameState.InGame && state != GameState.Pause) return;

            var developerMode = DeveloperMode.Instance;

            if (developerMode == null || developerMode.Player == null) return;
            
            healthUi.GetComponent<Image>().fillAmount = developerMode.Player.Statistics.HealthPercent;
            // The fraction is scaled to 0-100 and formatted with "#", which rounds to a whole
            // number, so 0.756 reads 76%. A value of exactly 0 prints no digits and shows only %.
            healthUi.GetComponentInChildren<Text>().text =
                (developerMode.Player.Statistics.HealthPercent * 100).ToString("#") + "%";

            foodUi.GetComponent<Image>().fillAmount = developerMode.Player.Statistics.CaloriesPercent;
            foodUi.GetComponentInChildren<Text>().text =
                (developerMode.Player.Statistics.CaloriesPercent * 100).ToString("#") + "%";

            thirstUi.GetComponent<Image>().fillAmount = developerMode.Player.Statistics.FluidsPercent;
            thirstUi.GetComponentInChildren<Text>().text =
                (developerMode.Player.Statistics.FluidsPercent * 100).ToString("#") + "%";

            // Sleep is read from a private field by reflection and divided by 7, so a value of 350
            // fills the 0-100 slider to 50. If the field is renamed this breaks at runtime.
            sleepUi.GetComponent<Slider>().value = (float)developerMode.Player.Statistics.GetPrivateFieldValue("_sleep") / 7f;

            // The cast unboxes the field value, so it only works if that value is a float. It is
            // then scaled by 100 for the slider.
            sunUi.GetComponent<Slider>().value = (float) Sunburn.Instance.GetPrivateFieldValue<Sunburn>("_sunExposureTime") * 100;

            clockUi.GetComponent<Text>().text = GameTime.GetFormattedTime();
        }
    }
}
