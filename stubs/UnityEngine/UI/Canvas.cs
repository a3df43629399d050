// Engine stand-in (UnityEngine): Canvas, CanvasGroup and RectTransform's own members (anchors, pivot, size;
// the Transform part is core's). The rect is computed plainly from the parent's rect and the anchors; a
// root screen-space canvas is the size of the screen.
namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }

    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode;
        public bool isRootCanvas => transform.parent == null || transform.parent.GetComponentInParent<Canvas>() == null;
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true;
        public bool ignoreParentGroups;
    }

    public sealed partial class RectTransform
    {
        [SerializeField] private Vector2 _anchorMin = new Vector2(0.5f, 0.5f);
        [SerializeField] private Vector2 _anchorMax = new Vector2(0.5f, 0.5f);
        [SerializeField] private Vector2 _pivot = new Vector2(0.5f, 0.5f);
        [SerializeField] private Vector2 _sizeDelta = new Vector2(100f, 100f);

        // Anchors and pivot change where the rect sits; the anchored position is kept, as in the engine.
        private void Keep(ref Vector2 field, Vector2 value)
        {
            var pos = anchoredPosition;
            field = value;
            anchoredPosition = pos;
        }

        public Vector2 anchorMin { get => _anchorMin; set => Keep(ref _anchorMin, value); }
        public Vector2 anchorMax { set => Keep(ref _anchorMax, value); }
        public Vector2 pivot { set => Keep(ref _pivot, value); }
        public Vector2 sizeDelta { get => _sizeDelta; set => _sizeDelta = value; }

        // The pivot's position relative to the anchor reference point (the anchors blended by the pivot).
        public Vector2 anchoredPosition
        {
            get { var r = AnchorPoint(); var p = localPosition; return new Vector2(p.x - r.x, p.y - r.y); }
            set { var r = AnchorPoint(); localPosition = new Vector3(r.x + value.x, r.y + value.y, localPosition.z); }
        }

        // The lower-left corner relative to the lower-left anchor; setting it keeps the upper-right corner.
        public Vector2 offsetMin
        {
            get { var p = anchoredPosition; return new Vector2(p.x - _sizeDelta.x * _pivot.x, p.y - _sizeDelta.y * _pivot.y); }
            set
            {
                var o = offsetMin;
                float dx = value.x - o.x, dy = value.y - o.y;
                var p = anchoredPosition;
                _sizeDelta = new Vector2(_sizeDelta.x - dx, _sizeDelta.y - dy);
                anchoredPosition = new Vector2(p.x + dx * (1f - _pivot.x), p.y + dy * (1f - _pivot.y));
            }
        }

        public Rect rect
        {
            get
            {
                Vector2 size;
                var canvas = GetComponent<Canvas>();
                if (canvas != null && canvas.renderMode != RenderMode.WorldSpace && canvas.isRootCanvas)
                    size = new Vector2(Screen.width, Screen.height);
                else
                {
                    var p = ParentRect();
                    size = new Vector2((_anchorMax.x - _anchorMin.x) * p.width + _sizeDelta.x, (_anchorMax.y - _anchorMin.y) * p.height + _sizeDelta.y);
                }
                return new Rect(-_pivot.x * size.x, -_pivot.y * size.y, size.x, size.y);
            }
        }

        private Rect ParentRect() => parent is RectTransform p ? p.rect : default;

        private Vector2 AnchorPoint()
        {
            var p = ParentRect();
            return new Vector2(p.x + p.width * Mathf.Lerp(_anchorMin.x, _anchorMax.x, _pivot.x),
                p.y + p.height * Mathf.Lerp(_anchorMin.y, _anchorMax.y, _pivot.y));
        }
    }
}
