using UnityEngine;

namespace Prinelix
{
    // Rim-highlights an object's renderers while the player looks at it (the rim colour and power are
    // shader globals set by the Selecter). Becoming selected sends "Selecting_Selected" to the
    // object's scripts.
    public class Selecting : MonoBehaviour
    {
        [SerializeField] private Renderer[] _renderers;

        private MaterialPropertyBlock _block;
        private bool _selected;

        public void Select()
        {
            if (_selected)
            {
                return;
            }
            _selected = true;
            SetHighlight(1f);
            SendMessage("Selecting_Selected", SendMessageOptions.DontRequireReceiver);
        }

        public void Deselect()
        {
            if (!_selected)
            {
                return;
            }
            _selected = false;
            SetHighlight(0f);
        }

        private void SetHighlight(float value)
        {
            if (_renderers == null || _renderers.Length == 0)
            {
                _renderers = GetComponentsInChildren<Renderer>(true);
            }
            _block = _block ?? new MaterialPropertyBlock();
            foreach (Renderer renderer in _renderers)
            {
                if (renderer)
                {
                    renderer.GetPropertyBlock(_block);
                    _block.SetFloat("_Highlight", value);
                    renderer.SetPropertyBlock(_block);
                }
            }
        }
    }
}
