/*
 * Puts the engine's UI components behind the adapter interfaces, so presenters set text, sprites,
 * fills, alpha, interactivity and scroll positions without touching the components. Each adapter
 * looks up its component on first access and keeps it in its serialized field. The scroll view
 * adapter instead adds a transform adapter to its content object. The button adapter turns the
 * engine's onClick into a plain Click event, and the label button adds text on top of it.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Prinelix.UI
{
    // The view adapters over the engine's UI components. Each finds its component on its own object (or
    // the label in its children) when the field is left empty.
    public class TMPLabelViewAdapter : ViewAdapterBase, ILabelViewAdapter
    {
        [SerializeField] private TMP_Text _label;

        /// <summary>
        /// The true argument makes the search include inactive children; the result is stored, so
        /// later reads skip the search.
        /// </summary>
        protected TMP_Text Label => _label != null ? _label : (_label = GetComponentInChildren<TMP_Text>(true));

        public string Text
        {
            get => Label.text;
            set => Label.text = value;
        }
    }

    public class UButtonViewAdapter : ViewAdapterBase, IButtonViewAdapter
    {
        [SerializeField] private Button _button;

        /// <summary>
        /// Handlers get the adapter itself as sender, since PerformClick passes this.
        /// </summary>
        public event Action<object> Click;

        protected Button Button => _button != null ? _button : (_button = GetComponent<Button>());

        protected virtual void Awake()
        {
            // Real clicks go through the overridable PerformClick, so an override changes both
            // clicked and code-made presses.
            Button.onClick.AddListener(PerformClick);
        }

        protected virtual void OnDestroy()
        {
            // The getter may find no Button on the object, so removing is guarded.
            if (Button != null)
                Button.onClick.RemoveListener(PerformClick);
            // Dropping every subscriber releases the presenters' handlers along with the destroyed
            // button.
            Click = null;
        }

        protected void OnClick(object sender)
        {
            Click?.Invoke(sender);
        }

        // A press of the button, also from code.
        public virtual void PerformClick()
        {
            OnClick(this);
        }

        public void Select()
        {
            Button.Select();
        }
    }

    public class TMPLabelButtonViewAdapter : UButtonViewAdapter, ILabelButtonViewAdapter
    {
        [SerializeField] private TMP_Text _label;

        protected TMP_Text Label => _label != null ? _label : (_label = GetComponentInChildren<TMP_Text>(true));

        public string Text
        {
            get => Label.text;
            set => Label.text = value;
        }
    }

    public class UImageViewAdapter : ViewAdapterBase, IFilledImageViewAdapter
    {
        [SerializeField] private Image _image;

        private Image Image => _image != null ? _image : (_image = GetComponent<Image>());

        public Sprite Sprite
        {
            get => Image.sprite;
            set => Image.sprite = value;
        }

        public bool Enabled
        {
            get => Image.enabled;
            set => Image.enabled = value;
        }

        public float Fill
        {
            get => Image.fillAmount;
            // The engine clamps fillAmount to 0..1, so 1.4 shows a full bar.
            set => Image.fillAmount = value;
        }
    }

    public class UCanvasGroupViewAdapter : ViewAdapterBase, ICanvasGroupViewAdapter
    {
        [SerializeField] private CanvasGroup _canvasGroup;

        private CanvasGroup CanvasGroup => _canvasGroup != null ? _canvasGroup : (_canvasGroup = GetComponent<CanvasGroup>());

        public float Alpha
        {
            get => CanvasGroup.alpha;
            set => CanvasGroup.alpha = value;
        }

        public bool Interactable
        {
            get => CanvasGroup.interactable;
            set => CanvasGroup.interactable = value;
        }
    }

    public class UScrollviewViewAdapter : ViewAdapterBase, IScrollviewViewAdapter
    {
        [SerializeField] private ScrollRect _scrollRect;
        [SerializeField] private TransformViewAdapter _content;

        private ScrollRect ScrollRect => _scrollRect != null ? _scrollRect : (_scrollRect = GetComponent<ScrollRect>());

        /// <summary>
        /// With no adapter assigned, the first read adds one to the scroll rect's content object
        /// and stores it, and later reads return that one.
        /// </summary>
        public ITransformViewAdapter Content => _content != null ? _content : (_content = ScrollRect.content.gameObject.AddComponent<TransformViewAdapter>());

        public float NormalizedVerticalPosition
        {
            // In the engine's scroll rect, 0 is the bottom and 1 is the top.
            get => ScrollRect.verticalNormalizedPosition;
            set => ScrollRect.verticalNormalizedPosition = value;
        }

        public float NormalizedHorizontalPosition
        {
            get => ScrollRect.horizontalNormalizedPosition;
            set => ScrollRect.horizontalNormalizedPosition = value;
        }
    }

    public class USelectableViewAdapter : ViewAdapterBase, ISelectableViewAdapter
    {
        [SerializeField] private Selectable _selectable;

        private Selectable Selectable => _selectable != null ? _selectable : (_selectable = GetComponent<Selectable>());

        public bool Interactable
        {
            get => Selectable.interactable;
            set => Selectable.interactable = value;
        }
    }

    public class GameObjectViewAdapter : ViewAdapterBase, IGameObjectViewAdapter
    {
        public bool Active
        {
            // activeSelf is the object's own flag; a hidden parent can still hide an object that
            // reads true.
            get => gameObject.activeSelf;
            set => gameObject.SetActive(value);
        }
    }

    public class TransformViewAdapter : ViewAdapterBase, ITransformViewAdapter
    {
        public Transform Transform => transform;
    }
}
