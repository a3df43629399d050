using System;
using System.Collections.Generic;
using UnityEngine;

namespace Prinelix.UI
{
    // What a presenter sees of a view: shown or hidden, and where it sits.
    public interface IViewAdapter
    {
        Transform transform { get; }
        bool Visible { get; }
        void Show();
        void Hide();
    }

    public interface ILabelViewAdapter : IViewAdapter
    {
        string Text { get; set; }
    }

    public interface IButtonViewAdapter : IViewAdapter
    {
        event Action<object> Click;
    }

    public interface ILabelButtonViewAdapter : ILabelViewAdapter, IButtonViewAdapter
    {
    }

    public interface IImageViewAdapter : IViewAdapter
    {
        Sprite Sprite { get; set; }
        bool Enabled { get; set; }
    }

    public interface IFilledImageViewAdapter : IImageViewAdapter
    {
        float Fill { get; set; }
    }

    public interface ICanvasGroupViewAdapter : IViewAdapter
    {
        float Alpha { get; set; }
        bool Interactable { get; set; }
    }

    public interface ITransformViewAdapter : IViewAdapter
    {
        Transform Transform { get; }
    }

    public interface IScrollviewViewAdapter : IViewAdapter
    {
        ITransformViewAdapter Content { get; }
        float NormalizedVerticalPosition { get; set; }
        float NormalizedHorizontalPosition { get; set; }
    }

    public interface IGameObjectViewAdapter : IViewAdapter
    {
        bool Active { get; set; }
    }

    public interface ISelectableViewAdapter : IViewAdapter
    {
        bool Interactable { get; set; }
    }

    // A panel that counts as an open menu while Active.
    public interface IMenuPanel
    {
        bool Active { get; }
    }

    // A menu that a key no other menu handles (a fall-through key) closes.
    public interface ICloseOnFallthrough
    {
        void Close();
    }

    // A view shows by activating its GameObject. Null views (made with new, without a GameObject) stay
    // hidden.
    public abstract class ViewAdapterBase : MonoBehaviour, IViewAdapter
    {
        public virtual bool Visible => gameObject != null && gameObject.activeSelf;

        public virtual void Show()
        {
            if (gameObject != null)
                gameObject.SetActive(true);
        }

        public virtual void Hide()
        {
            if (gameObject != null)
                gameObject.SetActive(false);
        }
    }

    public abstract class ControllerBase : MonoBehaviour
    {
        public abstract void SetView(ViewAdapterBase view);
    }

    // The menus that take the input while open. A fall-through key goes on only while none of them is
    // open, except those it closes.
    public class ControllerFocus
    {
        public static ControllerFocus Instance { get; } = new ControllerFocus();

        private readonly List<ControllerBase> _controllers = new List<ControllerBase>();

        public bool Blocked => _controllers.Exists(c => c && c is IMenuPanel panel && panel.Active && !(c is ICloseOnFallthrough));

        public void Subscribe(ControllerBase controller)
        {
            if (!_controllers.Contains(controller))
                _controllers.Add(controller);
        }

        public void Unsubscribe(ControllerBase controller)
        {
            _controllers.Remove(controller);
        }
    }

    // Text typed this frame applied to a line: backspace deletes, return submits.
    public static class TextEntry
    {
        public static string Type(string text, out bool submitted)
        {
            submitted = false;
            foreach (char c in Input.inputString)
            {
                if (c == '\b')
                    text = text.Length > 0 ? text.Substring(0, text.Length - 1) : text;
                else if (c == '\n' || c == '\r')
                    submitted = true;
                else
                    text += c;
            }
            return text;
        }
    }
}
