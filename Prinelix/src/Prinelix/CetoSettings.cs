using UnityEngine;

namespace Prinelix
{
    // The ocean's own settings, kept on the ocean object; it hands its underwater visibility to
    // the water shaders.
    public class CetoSettings : MonoBehaviour
    {
        [SerializeField] private float _belowVisibility = 30f;

        public float BelowVisibility => _belowVisibility;

        private void OnEnable()
        {
            Shader.SetGlobalFloat("_BelowVisibility", _belowVisibility);
        }
    }
}
