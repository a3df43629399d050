using UnityEngine;

namespace PostEffects
{
    // The camera effect behind an open menu (a blur masked by the menu's texture).
    public interface IMenuEffectsController
    {
        void SetMaskTexture(Texture2D mask);
        void Show();
        void Hide();
    }

    // On the player's camera; like any image effect it renders while enabled.
    public class MainMenuEffectsController : MonoBehaviour, IMenuEffectsController
    {
        [SerializeField] private Texture2D _maskTexture;

        private void Awake()
        {
            enabled = false;
        }

        public void SetMaskTexture(Texture2D mask)
        {
            _maskTexture = mask;
        }

        public void Show()
        {
            enabled = true;
        }

        public void Hide()
        {
            enabled = false;
        }
    }

    // Used when the camera has no menu effect.
    public class NullMenuEffectsController : IMenuEffectsController
    {
        public void SetMaskTexture(Texture2D mask) { }
        public void Show() { }
        public void Hide() { }
    }
}
