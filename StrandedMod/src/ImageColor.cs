/*
 * Tints an Image by how full it is: SetGradient builds a two-colour gradient, and Update evaluates
 * it at the current fillAmount each frame. SetGradient has to be called before the first Update,
 * because the gradient starts unset.
 */
using UnityEngine;
using UnityEngine.UI;

namespace StrandedMod
{
    public class ImageColor : MonoBehaviour
    {
        Gradient gradient;
        Image image;

        void Awake()
        {
            image = GetComponent<Image>();
        }

        public void SetGradient(Color color1, Color color2)
        {
            gradient = new Gradient();
            var colorKeys = new[]
            {
                new GradientColorKey
                {
                    color = color1,
                    time = 0f
                },
                new GradientColorKey
                {
                    color = color2,
                    time = 1f
                }
            };

            var alphaKeys = new GradientAlphaKey[0];

            gradient.SetKeys(colorKeys, alphaKeys);
        }

        void Update()
        {
            // Example: at fillAmount 0.25 the colour is a quarter of the way from color1 to
            // color2. fillAmount runs from 0 to 1, which matches the key times.
            image.color = gradient.Evaluate(image.fillAmount);
        }
    }
}
