// Stand-in for Unity's engine (UnityEngine.Input, KeyCode, Touch, TouchPhase): keys and mouse fed by
// the host. Host hooks: HostKey(k) makes k down (GetKeyDown, GetKey) during the next Step and up
// (GetKeyUp) the Step after; HostMouse(pos, pressed) sets mousePosition and button 0, whose edges
// (GetMouseButtonDown/Up) show during the next Step. No touch screen: touchCount is 0.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode { Space, Escape, UpArrow, DownArrow, RightArrow, LeftArrow, KeypadPlus, KeypadMinus, L, O, R, F1, F2, F3, F4, F5, F6, F7, F8, F9 }

    public enum TouchPhase { Began, Moved, Ended, Canceled }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public TouchPhase phase;
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> _down = new HashSet<KeyCode>(), _up = new HashSet<KeyCode>();
        static bool _pressed, _wasPressed;

        static Input()
        {
            Engine.EndOfFrame += () =>
            {
                _up.Clear();
                _up.UnionWith(_down);
                _down.Clear();
                _wasPressed = _pressed;
            };
        }

        public static void HostKey(KeyCode k) => _down.Add(k);
        public static void HostMouse(Vector3 pos, bool pressed) { mousePosition = pos; _pressed = pressed; }

        public static bool GetKey(KeyCode k) => _down.Contains(k);
        public static bool GetKeyDown(KeyCode k) => _down.Contains(k);
        public static bool GetKeyUp(KeyCode k) => _up.Contains(k);

        public static Vector3 mousePosition { get; private set; }
        public static bool GetMouseButton(int button) => button == 0 && _pressed;
        public static bool GetMouseButtonDown(int button) => button == 0 && _pressed && !_wasPressed;
        public static bool GetMouseButtonUp(int button) => button == 0 && !_pressed && _wasPressed;

        public static int touchCount => 0;
        public static Touch[] touches => new Touch[0];
        public static float GetAxis(string axisName) => 0f;
    }
}
