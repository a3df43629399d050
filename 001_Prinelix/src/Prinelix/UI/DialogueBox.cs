using UnityEngine;

namespace Prinelix.UI
{
    // Asks the player a question with up to three answers; the returned view raises the chosen
    // one's event.
    public static class DialogueBox
    {
        private static DialogueBoxViewAdapter _view;

        public static DialogueBoxViewAdapter Show(string title, string message, string accept, string decline, string cancel, DialogueIcon icon, DialogueType type)
        {
            if (_view == null)
            {
                _view = Object.FindObjectOfType<DialogueBoxViewAdapter>();
            }
            if (_view == null)
            {
                var view = new GameObject("DialogueBox");
                view.AddComponent<Canvas>().renderMode = RenderMode.ScreenSpaceOverlay;
                _view = view.AddComponent<DialogueBoxViewAdapter>();
            }
            _view.Show(title, message, accept, decline, cancel);
            return _view;
        }
    }
}
