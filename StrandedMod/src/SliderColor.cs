/*
 * Colours a slider's fill along a two-colour gradient according to its value out of 100. Near the
 * top of the range it fades in a CanvasGroup and pulses a text's font size. SetGradient must have
 * been called before the first Update, which evaluates the gradient every frame.
 */
using UnityEngine;
using UnityEngine.UI;

namespace StrandedMod
{
    public class SliderColor : MonoBehaviour
    {
        Image fill;
        Slider slider;
        CanvasGroup canvasGroup;
        Text hotText;
        Gradient gradient;

        void Awake()
        {
            slider = GetComponent<Slider>();
            // Takes the second Image found in the hierarchy as the fill, so at least two Images
            // must exist.
            fill = GetComponentsInChildren<Image>()[1];
            canvasGroup = GetComponentInChildren<CanvasGroup>();
            hotText = GetComponentInChildren<Text>();
        }

        public void SetGradient(Color color1, Color color2)
        {
            gradient = new Gradient();

            GradientColorKey[] colorKey = new GradientColorKey[2];
            colorKey[0].color = color1;
            colorKey[0].time = 0f;
            colorKey[1].color = color2;
            colorKey[1].time = 1f;

            GradientAlphaKey[] alphaKey = new GradientAlphaKey[0];

            gradient.SetKeys(colorKey, alphaKey);
        }

        void Update()
        {
            // The value is read as 0 to 100: for example, 45 evaluates the gradient at 0.45.
            fill.color = gradient.Evaluate(slider.value / 100);

            // Above 90 the alpha follows the value, so 95 gives 0.95, and the font swings between
            // 12 and 16 about every 0.4 seconds. Values from 89.9 to 90 match neither branch and
            // keep the last state.
            if (slider.value > 90)
            {
                canvasGroup.alpha = slider.value / 100;
                hotText.fontSize = (int)Mathf.Lerp(12, 16, Mathf.PingPong(Time.time * 5, 1));
            }
            else if (slider.value < 89.9f)
            {
                canvasGroup.alpha = 0;
                hotText.fontSize = 12;
            }
        }
    }
}
