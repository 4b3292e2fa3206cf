/*
 * Console gestures: none, or a downward swipe; None is the default.
 */
using UnityEngine;

namespace LunarConsolePlugin
{
    public enum Gesture
    {
        None,
        SwipeDown
    }
}
