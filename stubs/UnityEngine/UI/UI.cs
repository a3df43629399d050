// Engine stand-in (UnityEngine.UI): the uGUI components the game and the mod use, holding their state and
// raising their events: Graphic, Image, Text, Selectable (+ Navigation), Button, Toggle, ToggleGroup,
// Slider, ScrollRect. Nothing is drawn; a click is the event system's click (see UnityEngine.StandIn.UIInput).
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        public Color color = Color.white;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        [SerializeField] private float _fillAmount = 1f;
        public float fillAmount { get => _fillAmount; set => _fillAmount = Mathf.Clamp01(value); }
    }

    public class Text : Graphic
    {
        [SerializeField] private string _text = "";
        public int fontSize = 14;
        public virtual string text { get => _text; set => _text = value ?? ""; }
    }

    [Serializable]
    public struct Navigation
    {
        public enum Mode { None = 0, Horizontal = 1, Vertical = 2, Automatic = 3, Explicit = 4 }
        public Mode mode;
        public Selectable selectOnUp, selectOnDown, selectOnLeft, selectOnRight;
    }

    public class Selectable : UIBehaviour, IPointerDownHandler
    {
        [SerializeField] private Navigation _navigation = new Navigation { mode = Navigation.Mode.Automatic };
        [SerializeField] private bool _interactable = true;

        public Navigation navigation { get => _navigation; set => _navigation = value; }

        public bool interactable
        {
            get => _interactable;
            set
            {
                _interactable = value;
                var es = EventSystem.s_current;
                if (!value && es != null && es.currentSelectedGameObject == gameObject) es.SetSelectedGameObject(null);
            }
        }

        // Interactable unless switched off, here or by an enabled CanvasGroup above (up to one that
        // ignores its parents).
        public virtual bool IsInteractable()
        {
            if (!_interactable) return false;
            for (var t = transform; t != null; t = t.parent)
            {
                foreach (var g in t.GetComponents<CanvasGroup>())
                {
                    if (!g.enabled) continue;
                    if (!g.interactable) return false;
                    if (g.ignoreParentGroups) return true;
                }
            }
            return true;
        }

        public virtual void Select()
        {
            var es = EventSystem.current;
            if (!es.alreadySelecting) es.SetSelectedGameObject(gameObject);
        }

        // Pressing an interactable, navigable selectable selects it.
        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left && IsInteractable() && _navigation.mode != Navigation.Mode.None)
                EventSystem.current.SetSelectedGameObject(gameObject);
        }
    }

    public class Button : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        private void Press()
        {
            if (IsActive() && IsInteractable()) onClick.Invoke();
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left) Press();
        }

        public virtual void OnSubmit(BaseEventData eventData) => Press();
    }

    public class Toggle : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }

        public ToggleEvent onValueChanged = new ToggleEvent();
        [SerializeField] private ToggleGroup _group;
        [SerializeField] private bool _isOn;

        public bool isOn { get => _isOn; set => Set(value, true); }
        public ToggleGroup group { get => _group; set { _group = value; JoinGroup(); } }
        public void SetIsOnWithoutNotify(bool value) => Set(value, false);

        // The group only counts while this toggle and the group are active. Turning on, or turning off
        // the last one of a group that allows none off, keeps this on and turns the others off.
        private void Set(bool value, bool notify)
        {
            if (_isOn == value) return;
            _isOn = value;
            if (_group != null && _group.isActiveAndEnabled && IsActive() && (_isOn || !_group.allowSwitchOff && !_group.AnyTogglesOn()))
            {
                _isOn = true;
                _group.NotifyToggleOn(this, notify);
            }
            if (notify) onValueChanged.Invoke(_isOn);
        }

        // Joining (or becoming active in) a group while on turns the group's other toggles off.
        private void JoinGroup()
        {
            if (_group != null && _isOn && IsActive()) _group.NotifyToggleOn(this);
        }

        private void OnEnable() => JoinGroup();

        private void Flip()
        {
            if (IsActive() && IsInteractable()) isOn = !isOn;
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left) Flip();
        }

        public virtual void OnSubmit(BaseEventData eventData) => Flip();
    }

    // Its toggles are the active toggles that name it (as those register with it in the engine).
    public class ToggleGroup : UIBehaviour
    {
        public bool allowSwitchOff;

        private List<Toggle> Toggles() => new List<Toggle>(FindObjectsOfType<Toggle>()).FindAll(t => t.group == this && t.IsActive());

        public bool AnyTogglesOn() => Toggles().Exists(t => t.isOn);

        public void NotifyToggleOn(Toggle toggle, bool sendCallback = true)
        {
            foreach (var t in Toggles())
            {
                if (t == toggle) continue;
                if (sendCallback) t.isOn = false;
                else t.SetIsOnWithoutNotify(false);
            }
        }

        // At start a group that allows none off gets exactly one toggle on.
        private void Start()
        {
            var toggles = Toggles();
            var on = toggles.Find(t => t.isOn);
            if (on != null) NotifyToggleOn(on);
            else if (!allowSwitchOff && toggles.Count > 0) toggles[0].isOn = true;
        }
    }

    public class Slider : Selectable
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }

        public SliderEvent onValueChanged = new SliderEvent();
        [SerializeField] private float _minValue;
        [SerializeField] private float _maxValue = 1f;
        [SerializeField] private bool _wholeNumbers;
        [SerializeField] private float _value;

        // Changing a limit re-clamps the value (raising the event if it moves).
        public float minValue { get => _minValue; set { _minValue = value; Set(_value); } }
        public float maxValue { get => _maxValue; set { _maxValue = value; Set(_value); } }
        public bool wholeNumbers { get => _wholeNumbers; set { _wholeNumbers = value; Set(_value); } }
        public float value { get => _wholeNumbers ? Mathf.Round(_value) : _value; set => Set(value); }

        private void Set(float input)
        {
            float v = Mathf.Clamp(input, _minValue, _maxValue);
            if (_wholeNumbers) v = Mathf.Round(v);
            if (v == _value) return;
            _value = v;
            onValueChanged.Invoke(v);
        }
    }

    // Scrolls by moving its content inside the viewport (or itself); normalized positions run from 0
    // (content's left/bottom edge at the view's) to 1 (right/top edge at the view's).
    public class ScrollRect : UIBehaviour
    {
        [Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }

        public RectTransform content;
        public RectTransform viewport;
        public ScrollRectEvent onValueChanged = new ScrollRectEvent();

        public float horizontalNormalizedPosition { get => GetNormalized(0); set => SetNormalized(0, value); }
        public float verticalNormalizedPosition { get => GetNormalized(1); set => SetNormalized(1, value); }

        public Vector2 normalizedPosition => new Vector2(GetNormalized(0), GetNormalized(1));

        // The view's rect and the content's rect along one axis, in the view's space.
        private void Span(int axis, out float viewMin, out float viewSize, out float contentMin, out float contentSize)
        {
            var view = viewport != null ? viewport : (RectTransform)transform;
            Rect v = view.rect, c = content.rect;
            Vector3 pivot = view.InverseTransformPoint(content.position);
            viewMin = axis == 0 ? v.xMin : v.yMin;
            viewSize = axis == 0 ? v.width : v.height;
            contentMin = axis == 0 ? c.xMin + pivot.x : c.yMin + pivot.y;
            contentSize = axis == 0 ? c.width : c.height;
        }

        private float GetNormalized(int axis)
        {
            if (content == null) return 0f;
            Span(axis, out var viewMin, out var viewSize, out var contentMin, out var contentSize);
            if (contentSize <= viewSize) return viewMin > contentMin ? 1f : 0f;
            return (viewMin - contentMin) / (contentSize - viewSize);
        }

        private void SetNormalized(int axis, float value)
        {
            if (content == null) return;
            Span(axis, out var viewMin, out var viewSize, out var contentMin, out var contentSize);
            float delta = viewMin - value * (contentSize - viewSize) - contentMin;
            if (Mathf.Abs(delta) <= 0.01f) return;
            var pos = content.anchoredPosition;
            if (axis == 0) pos.x += delta;
            else pos.y += delta;
            content.anchoredPosition = pos;
            onValueChanged.Invoke(normalizedPosition);
        }
    }
}
