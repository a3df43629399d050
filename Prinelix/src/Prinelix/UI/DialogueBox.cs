using UnityEngine;

namespace Prinelix.UI
{
    // Asks the player a question with up to three answers; the returned view raises the chosen
    // one's event. The view is the scene's, or else the shipped one (Resources/DialogueBox).
    public static class DialogueBox
    {
        private const string VIEW_RESOURCE = "DialogueBox";

        private static DialogueBoxViewAdapter _view;

        public static DialogueBoxViewAdapter Show(string title, string message, string accept, string decline, string cancel, DialogueIcon icon, DialogueType type)
        {
            if (_view == null)
            {
                _view = Object.FindObjectOfType<DialogueBoxViewAdapter>();
            }
            if (_view == null)
            {
                _view = Object.Instantiate(Resources.Load<DialogueBoxViewAdapter>(VIEW_RESOURCE));
            }
            _view.Show(title, message, accept, decline, cancel);
            return _view;
        }
    }
}
