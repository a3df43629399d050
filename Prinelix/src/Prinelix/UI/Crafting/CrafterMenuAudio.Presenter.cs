using UnityEngine;

namespace Prinelix.UI.Crafting
{
    /// <summary>
    /// Plays audio when the CrafterMenu UI is shown and hidden, and as categories are switched.
    /// </summary>
    public class CrafterMenuAudio : MonoBehaviour
    {
        #region Serialized fields
        /// <summary>
        /// The presenter whose events trigger the clips.
        /// </summary>
        [UnityEngine.SerializeField] private CrafterMenuPresenter _crafterMenuPresenter;
        /// <summary>
        /// The audio source used to play the clips.
        /// </summary>
        [UnityEngine.SerializeField] private AudioSource _audio;

        /// <summary>
        /// The clip to play when the menu is opened.
        /// </summary>
        [UnityEngine.SerializeField]
        private AudioClip _openClip;

        /// <summary>
        /// The clip to play when the menu is closed.
        /// </summary>
        [UnityEngine.SerializeField]
        private AudioClip _closeClip;

        /// <summary>
        /// The clip to play when switching categories.
        /// </summary>
        [UnityEngine.SerializeField]
        private AudioClip _nextClip;

        /// <summary>
        /// The clip to play when switching categories in the reverse direction.
        /// </summary>
        [UnityEngine.SerializeField]
        private AudioClip _previousClip;
        #endregion

        #region MonoBehaviour Events

        // Subscribe to events.
        private void Start()
        {
            // The presenter is optional; without it no handler is ever attached and the component
            // stays silent.
            if (_crafterMenuPresenter != null)
            {
                // Handlers are attached in Start and removed in OnDestroy, so a destroyed
                // component is never called back by a longer-lived presenter.
                _crafterMenuPresenter.Opened += CrafterMenuPresenter_Opened;
                _crafterMenuPresenter.Closed += CrafterMenuPresenter_Closed;
                _crafterMenuPresenter.CategoryIncremented += CrafterMenuPresenter_CategoryIncremented;
                _crafterMenuPresenter.CategoryDecremented += CrafterMenuPresenter_CategoryDecremented;
            }
        }
        

        // Unsubscribe from events.
        private void OnDestroy()
        {
            // The same null guard as in Start keeps teardown from failing when no presenter was
            // assigned.
            if (_crafterMenuPresenter != null)
            {
                _crafterMenuPresenter.Opened -= CrafterMenuPresenter_Opened;
                _crafterMenuPresenter.Closed -= CrafterMenuPresenter_Closed;
                _crafterMenuPresenter.CategoryIncremented -= CrafterMenuPresenter_CategoryIncremented;
                _crafterMenuPresenter.CategoryDecremented -= CrafterMenuPresenter_CategoryDecremented;
            }
        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// Event handler for when the CrafterMenu is opened.
        /// </summary>
        public void CrafterMenuPresenter_Opened()
        {
            // Each handler swaps the single source's clip before playing, so a new sound cuts off
            // whichever clip was still playing.
            _audio.clip = _openClip;
            _audio.Play();
        }


        /// <summary>
        /// Event handler for when the CrafterMenu is closed.
        /// </summary>
        public void CrafterMenuPresenter_Closed()
        {
            _audio.clip = _closeClip;
            _audio.Play();
        }


        /// <summary>
        /// Event handler for when a category is incremented.
        /// </summary>
        public void CrafterMenuPresenter_CategoryIncremented()
        {
            // Incrementing and decrementing use separate clips so the direction of a category
            // change can be heard.
            _audio.clip = _nextClip;
            _audio.Play();
        }


        /// <summary>
        /// Event handler for when a category is decremented.
        /// </summary>
        public void CrafterMenuPresenter_CategoryDecremented()
        {
            _audio.clip = _previousClip;
            _audio.Play();
        }
        #endregion
    }
}
