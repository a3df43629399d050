// Engine stand-in (host API, UnityEngine.StandIn): the pointer events the engine's input module would
// send, for the host and tests: hover, press, release and click on an object, as a left mouse button.
using UnityEngine.EventSystems;

namespace UnityEngine.StandIn
{
    public static class UIInput
    {
        private static GameObject _hovered;
        private static PointerEventData _press;

        // Moves the pointer onto go (null: off every object): exit to the old object and its parents, enter
        // to the new one and its parents, short of the parent they share.
        public static void MoveTo(GameObject go)
        {
            if (go == _hovered) return;
            var data = new PointerEventData(EventSystem.current) { pointerEnter = go };
            Transform common = null;
            for (var a = _hovered != null ? _hovered.transform : null; a != null && common == null; a = a.parent)
                for (var b = go != null ? go.transform : null; b != null; b = b.parent)
                    if (a == b) { common = a; break; }
            for (var t = _hovered != null ? _hovered.transform : null; t != null && t != common; t = t.parent)
                ExecuteEvents.Execute(t.gameObject, data, ExecuteEvents.pointerExitHandler);
            _hovered = go;
            for (var t = go != null ? go.transform : null; t != null && t != common; t = t.parent)
                ExecuteEvents.Execute(t.gameObject, data, ExecuteEvents.pointerEnterHandler);
        }

        // Pointer down on go: a press elsewhere than the selection's handler clears the selection first.
        public static void Press(GameObject go)
        {
            MoveTo(go);
            var es = EventSystem.current;
            _press = new PointerEventData(es) { pointerEnter = go, clickCount = 1, button = PointerEventData.InputButton.Left };
            if (ExecuteEvents.GetEventHandler<ISelectHandler>(go) != es.currentSelectedGameObject) es.SetSelectedGameObject(null);
            var pressed = ExecuteEvents.ExecuteHierarchy(go, _press, ExecuteEvents.pointerDownHandler);
            _press.pointerPress = pressed != null ? pressed : ExecuteEvents.GetEventHandler<IPointerClickHandler>(go);
        }

        // Pointer up; a click goes to the pressed object if the pointer is still over its click handler.
        public static bool Release()
        {
            var data = _press;
            _press = null;
            if (data == null || data.pointerPress == null) return false;
            ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerUpHandler);
            return data.pointerPress == ExecuteEvents.GetEventHandler<IPointerClickHandler>(_hovered)
                && ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerClickHandler);
        }

        public static bool Click(GameObject go)
        {
            if (go == null || !go.activeInHierarchy) return false;
            Press(go);
            return Release();
        }

        // Clicks the first active object of that name that handles clicks (a button, toggle, ...).
        public static bool Click(string name)
        {
            foreach (var c in Object.FindObjectsOfType<MonoBehaviour>())
                if (c is IPointerClickHandler && c.isActiveAndEnabled && c.gameObject.name == name) return Click(c.gameObject);
            return false;
        }

        internal static void Reset()
        {
            _hovered = null;
            _press = null;
            EventSystem.s_current = null;
        }
    }
}

namespace UnityEngine
{
    internal static partial class EngineHooks
    {
        static partial void UIReset() => StandIn.UIInput.Reset();
    }
}
