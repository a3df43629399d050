/*
 * Three UI pieces. LabelmakerController renames an object from typed keys, with the player's input
 * maps switched off while it is open. MissionAccepterPresenter shows a mission offer and exposes
 * its accept event through a lookup that falls back to a do-nothing accepter.
 * DialogueBoxViewAdapter shows a question whose buttons hide it and raise one of three events.
 */
using System;
using UnityEngine;

namespace Prinelix.UI
{
    // Names an object: typing edits the label, return writes it to the object, escape cancels.
    public class LabelmakerController : ControllerBase
    {
        [SerializeField] private ViewAdapterBase _view;
        [SerializeField] private TMPLabelViewAdapter _label;

        /// <summary>
        /// Editing is in progress only while this is non-null; Update does nothing otherwise.
        /// </summary>
        private BaseObject _target;
        private string _text;

        public override void SetView(ViewAdapterBase view)
        {
            _view = view;
        }

        public void Show(IBase obj)
        {
            _target = obj as BaseObject;
            // On this early return nothing is shown and the maps stay on, so maps are disabled
            // only when Close will later re-enable them.
            if (_target == null || _view == null)
                return;
            _text = _target.DisplayName;
            _label.Text = _text;
            _view.Show();
            // Typed keys are not play: the player's maps are off while the label is edited.
            PlayerRegistry.LocalPlayer.Input.SetAndCacheMapsEnabled(false);
        }

        private void Update()
        {
            // A view hidden from elsewhere also stops editing, even though a target is still set.
            if (_target == null || !_view.Visible)
                return;

            // Escape is checked before typing, so it closes without writing the name.
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                Close();
                return;
            }

            // Each frame's typing is applied to the running text, and the label shows the result
            // at once.
            _text = TextEntry.Type(_text, out bool submitted);
            _label.Text = _text;
            if (submitted)
            {
                // Surrounding spaces are dropped: "  Raft " is saved as "Raft", and whitespace
                // alone becomes an empty name.
                _target.DisplayName = _text.Trim();
                Close();
            }
        }

        private void Close()
        {
            _target = null;
            _view.Hide();
            // This turns back on the maps that Show switched off.
            PlayerRegistry.LocalPlayer.Input.SetAndCacheMapsEnabled(true);
        }
    }

    public interface IMissionAccepter
    {
        event EmptyEventHandler MissionAccepted;
    }

    // Returned when no accepter is in the scene: takes subscribers, never raises.
    public class NullMissionAccepter : IMissionAccepter
    {
        public event EmptyEventHandler MissionAccepted { add { } remove { } }
    }

    // Shows a mission offer (wired to the relay's MissionShow); Accept raises MissionAccepted.
    public class MissionAccepterPresenter : ControllerBase, IMissionAccepter
    {
        /// <summary>
        /// The cached presenter found by the lookup; it is cleared in OnDestroy.
        /// </summary>
        private static MissionAccepterPresenter _Instance;

        [SerializeField] private ViewAdapterBase _view;
        [SerializeField] private TMPLabelViewAdapter _nameLabel;
        [SerializeField] private TMPLabelViewAdapter _descriptionLabel;
        [SerializeField] private UButtonViewAdapter _acceptButton;
        [SerializeField] private UButtonViewAdapter _declineButton;

        public event EmptyEventHandler MissionAccepted;

        /// <summary>
        /// The lookup uses the cached presenter, else searches the scene. When nothing is found it
        /// logs an error and returns the shared null accepter without caching it, so the next call
        /// searches again.
        /// </summary>
        public static IMissionAccepter GetMissionAccepter()
        {
            if (_Instance == null)
            {
                _Instance = FindObjectOfType<MissionAccepterPresenter>();
                if (_Instance == null)
                {
                    Debug.LogError("MissionAccepterPresenter::Get:: No MissionAccepterPresenter found!");
                    return NullObject<NullMissionAccepter>.Instance;
                }
            }
            return _Instance;
        }

        public override void SetView(ViewAdapterBase view)
        {
            _view = view;
        }

        private void Start()
        {
            _acceptButton.Click += AcceptButton_Click;
            _declineButton.Click += DeclineButton_Click;
            // The view stays hidden until Show is called.
            _view.Hide();
        }

        private void OnDestroy()
        {
            // Drops every subscriber, so a destroyed presenter does not keep them alive.
            MissionAccepted = null;
            if (_Instance == this)
                _Instance = null;
        }

        public void Show(IMissionDetailsProvider mission)
        {
            // mission and its MissionData are dereferenced, so neither may be null.
            _nameLabel.Text = mission.MissionData.Name;
            _descriptionLabel.Text = mission.MissionData.Description;
            _view.Show();
        }

        private void AcceptButton_Click(object sender)
        {
            _view.Hide();
            // The view is hidden before the event is raised, so a handler that shows a new offer
            // stays visible.
            MissionAccepted?.Invoke();
        }

        private void DeclineButton_Click(object sender)
        {
            _view.Hide();
        }
    }

    // A question with up to three answers; each Show starts a new question (earlier handlers are
    // dropped), an answer closes the box and raises its event. An empty answer text hides its button.
    public class DialogueBoxViewAdapter : ViewAdapterBase
    {
        [SerializeField] private TMPLabelViewAdapter _titleLabel;
        [SerializeField] private TMPLabelViewAdapter _messageLabel;
        [SerializeField] private TMPLabelButtonViewAdapter _acceptButton;
        [SerializeField] private TMPLabelButtonViewAdapter _declineButton;
        [SerializeField] private TMPLabelButtonViewAdapter _cancelButton;

        public event Action Accept;
        public event Action Decline;
        public event Action Cancel;

        private void Awake()
        {
            // Each lambda reads the event field at click time, so it calls the handlers attached
            // after the latest Show.
            _acceptButton.Click += sender => Answer(Accept);
            _declineButton.Click += sender => Answer(Decline);
            _cancelButton.Click += sender => Answer(Cancel);
        }

        public void Show(string title, string message, string accept, string decline, string cancel)
        {
            // Callers therefore attach handlers to the returned view after Show.
            Accept = null;
            Decline = null;
            Cancel = null;
            _titleLabel.Text = title;
            _messageLabel.Text = message;
            SetButton(_acceptButton, accept);
            SetButton(_declineButton, decline);
            SetButton(_cancelButton, cancel);
            Show();
        }

        private static void SetButton(TMPLabelButtonViewAdapter button, string text)
        {
            // A null text is shown as an empty label, and its button is hidden.
            button.Text = text ?? "";
            if (string.IsNullOrEmpty(text))
                button.Hide();
            else
                button.Show();
        }

        private void Answer(Action answer)
        {
            // Hiding first lets an answer handler call Show for a follow-up question without it
            // being hidden again.
            Hide();
            answer?.Invoke();
        }
    }
}
