/*
 * Reports whether the app runs on a touch platform and gives a usable screen DPI. It also tells
 * whether the pointer is clear of UI, so game input may be handled; IsOnMultitouchableLayer picks
 * the touch or mouse check by platform.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public static class TouchHelper
{
    public static bool IsTouchScreen
    {
        get
        {
            return (Application.platform == RuntimePlatform.Android
                || Application.platform == RuntimePlatform.IPhonePlayer
                || Application.platform == RuntimePlatform.TizenPlayer
                || Application.platform == RuntimePlatform.WSAPlayerARM);
        }
    }

    public static float GetDPI()
    {
        float dpi = Screen.dpi;

        // making sure dpi is eitheir normal or 96
        if (dpi < 25 || dpi > 9999) dpi = 96;

        return dpi;
    }

    public static bool IsTouchOnMultitouchableLayer
    {
        get
        {
            if (Input.touchCount > 0)
            {
                // Only the first touch is checked, and with no touches the answer is false.
                var firstTouch = Input.touches[0];
                return !EventSystem.current.IsPointerOverGameObject(firstTouch.fingerId);
            }
            return false;
        }
    }

    public static bool IsMouseOverMultitouchableLayer
    {
        get
        {
            return !EventSystem.current.IsPointerOverGameObject(-1); // -1: Mouse ID
        }
    }

    public static bool IsOnMultitouchableLayer
    {
        get
        {
            return (IsTouchScreen ? IsTouchOnMultitouchableLayer : IsMouseOverMultitouchableLayer);
        }
    }
}
