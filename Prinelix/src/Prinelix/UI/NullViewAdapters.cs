/*
 * Gives each view-adapter interface a do-nothing implementation, with one shared static Instance
 * per class. Settable properties keep what is written to them, so a later read returns it. Show
 * and Hide do nothing, and Visible is always false. Because each Instance is shared, a value one
 * presenter writes is seen by every other holder of that same instance.
 */
using System;
using UnityEngine;

namespace Prinelix.UI
{
    // Stand in for a missing view so presenters need no null checks: they hold values, never show
    // and never click.
    public abstract class NullViewAdapter : IViewAdapter
    {
        /// <summary>
        /// Callers that reach through this get null, not a Transform.
        /// </summary>
        public Transform transform => null;
        public bool Visible => false;
        public void Show() { }
        public void Hide() { }
    }

    public class NullLabelViewAdapter : NullViewAdapter, ILabelViewAdapter
    {
        public static NullLabelViewAdapter Instance { get; } = new NullLabelViewAdapter();
        public string Text { get; set; } = "";
    }

    public class NullLabelButtonViewAdapter : NullLabelViewAdapter, ILabelButtonViewAdapter
    {
        /// <summary>
        /// new hides the base Instance, so the button and plain-label instances are two separate
        /// objects.
        /// </summary>
        public static new NullLabelButtonViewAdapter Instance { get; } = new NullLabelButtonViewAdapter();
        /// <summary>
        /// Handlers are discarded rather than stored, so subscribing keeps no reference.
        /// </summary>
        public event Action<object> Click { add { } remove { } }
    }

    public class NullCanvasGroupViewAdapter : NullViewAdapter, ICanvasGroupViewAdapter
    {
        public static NullCanvasGroupViewAdapter Instance { get; } = new NullCanvasGroupViewAdapter();
        /// <summary>
        /// Alpha starts fully opaque; the other floats start at 0.
        /// </summary>
        public float Alpha { get; set; } = 1f;
        public bool Interactable { get; set; }
    }

    public class NullTransformViewAdapter : NullViewAdapter, ITransformViewAdapter
    {
        public static NullTransformViewAdapter Instance { get; } = new NullTransformViewAdapter();
        public Transform Transform => null;
    }

    public class NullScrollviewViewAdapter : NullViewAdapter, IScrollviewViewAdapter
    {
        public static NullScrollviewViewAdapter Instance { get; } = new NullScrollviewViewAdapter();
        /// <summary>
        /// Content is the shared null transform adapter, so a chain through it never reaches a null
        /// reference.
        /// </summary>
        public ITransformViewAdapter Content => NullTransformViewAdapter.Instance;
        public float NormalizedVerticalPosition { get; set; }
        public float NormalizedHorizontalPosition { get; set; }
    }

    public class NullGameObjectViewAdapter : NullViewAdapter, IGameObjectViewAdapter
    {
        public static NullGameObjectViewAdapter Instance { get; } = new NullGameObjectViewAdapter();
        public bool Active { get; set; }
    }
}
