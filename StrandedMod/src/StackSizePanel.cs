using System.Reflection;
using System.Text.RegularExpressions;
using StrandedMod.Settings;
using UnityEngine;
using UnityEngine.UI;

namespace StrandedMod
{
    // One row per StackSizeSettings value, named after it, with a Slider and a Text. Moving a slider
    // stores the size in the settings (saved when the window closes).
    public class StackSizePanel : MonoBehaviour
    {
        private void Awake()
        {
            foreach (PropertyInfo setting in typeof(StackSizeSettings).GetProperties())
            {
                Transform row = transform.SearchTransform(setting.Name);
                if (row == null)
                    continue;

                Slider slider = row.GetComponentInChildren<Slider>();
                Text label = row.GetComponentInChildren<Text>();
                // "SpeargunArrow" is shown as "SPEARGUN ARROW : 24".
                string name = Regex.Replace(setting.Name, "(\\B[A-Z])", " $1").ColorUppercase("FFFFFF") + " : ";

                slider.value = (int) setting.GetValue(ModSettingsManager.ModSettings.StackSizeSettings);
                label.text = name + slider.value;
                slider.onValueChanged.AddListener(value =>
                {
                    setting.SetValue(ModSettingsManager.ModSettings.StackSizeSettings, (int) value);
                    label.text = name + value;
                });
            }
        }
    }
}
