// Engine stand-in (UnityEngine): KeyCode (the engine's numbering), Input (reads the state the host sets
// through StandIn.InputState) and Event (the GUI event of the frame, keyboard presses only).
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Exclaim = 33, DoubleQuote = 34, Hash = 35, Dollar = 36, Ampersand = 38, Quote = 39, LeftParen = 40,
        RightParen = 41, Asterisk = 42, Plus = 43, Comma = 44, Minus = 45, Period = 46, Slash = 47,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        Colon = 58, Semicolon = 59, Less = 60, Equals = 61, Greater = 62, Question = 63, At = 64,
        LeftBracket = 91, Backslash = 92, RightBracket = 93, Caret = 94, Underscore = 95, BackQuote = 96,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        KeypadPeriod = 266, KeypadDivide, KeypadMultiply, KeypadMinus, KeypadPlus, KeypadEnter, KeypadEquals,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12, F13, F14, F15,
        Numlock = 300, CapsLock, ScrollLock, RightShift, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6,
    }

    public static class Input
    {
        public static bool GetKey(KeyCode key) => InputState.s_held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => InputState.s_down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => InputState.s_up.Contains(key);
        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);
        public static bool anyKeyDown => InputState.s_down.Count > 0;
        public static Vector3 mousePosition => InputState.MousePosition;

        // Characters of the keys that went down this frame.
        public static string inputString
        {
            get
            {
                var sb = new System.Text.StringBuilder();
                // Letters come out lowercase and no Shift mapping is applied here, so Shift+A
                // gives "a" and Shift+1 gives "1"; Unity's inputString holds the characters as
                // typed, with case and shifted symbols.
                foreach (var k in InputState.s_down)
                    if (k >= KeyCode.A && k <= KeyCode.Z || k >= KeyCode.Space && k <= KeyCode.At || k >= KeyCode.LeftBracket && k <= KeyCode.BackQuote) sb.Append((char)k);
                    else if (k == KeyCode.Return || k == KeyCode.Backspace) sb.Append(k == KeyCode.Return ? '\n' : '\b');
                return sb.ToString();
            }
        }
    }

    public enum EventType { MouseDown = 0, MouseUp = 1, KeyDown = 4, KeyUp = 5, Repaint = 7, Layout = 8 }

    // The GUI event seen by OnGUI: one shared object that the loop updates every frame.
    public sealed class Event
    {
        internal static readonly Event s_current = new Event();
        internal static bool s_inGUI;

        public static Event current => s_inGUI ? s_current : null;
        public EventType type { get; set; } = EventType.Repaint;
        public bool isKey => type == EventType.KeyDown || type == EventType.KeyUp;

        /// <summary>
        /// OnGUI sees one event per frame here, and a key press outranks mouse presses; Unity calls
        /// OnGUI several times per frame, once for each layout, repaint and input event.
        /// </summary>
        internal static void FromInput(ICollection<KeyCode> down)
        {
            s_current.type = EventType.Repaint;
            foreach (var k in down)
            {
                bool mouse = k >= KeyCode.Mouse0;
                if (!mouse) { s_current.type = EventType.KeyDown; return; }
                s_current.type = EventType.MouseDown;
            }
        }
    }
}
