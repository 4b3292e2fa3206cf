// Stand-in for Unity's UI (UnityEngine.UI.Graphic, Text, Image, Selectable, Button, Slider, UnityEngine.CanvasGroup,
// UnityEngine.Events.UnityEvent): widgets hold their state for the host's `screen`; Button.onClick and
// Slider.onValueChanged call their listeners.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T>(T arg);

    public class UnityEvent
    {
        readonly List<UnityAction> _calls = new List<UnityAction>();
        public void AddListener(UnityAction call) => _calls.Add(call);
        public void Invoke() { foreach (var c in _calls.ToArray()) c(); }
    }

    public class UnityEvent<T>
    {
        readonly List<UnityAction<T>> _calls = new List<UnityAction<T>>();
        public void AddListener(UnityAction<T> call) => _calls.Add(call);
        public void Invoke(T arg) { foreach (var c in _calls.ToArray()) c(arg); }
    }
}

namespace UnityEngine
{
    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true, blocksRaycasts = true;
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public bool preserveAspect;
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;

        // False when this or an enabled CanvasGroup above it is not interactable.
        public bool IsInteractable()
        {
            if (!interactable) return false;
            for (var t = transform; t != null; t = t.parent)
            {
                var g = t.GetComponent<CanvasGroup>();
                if (g != null && g.enabled && !g.interactable) return false;
            }
            return true;
        }
    }

    public class Button : Selectable
    {
        public UnityEvent onClick = new UnityEvent();
    }

    public class Slider : Selectable
    {
        float _value;
        public UnityEvent<float> onValueChanged = new UnityEvent<float>();

        // Setting a new value (clamped to 0..1) calls the onValueChanged listeners.
        public float value
        {
            get => _value;
            set
            {
                float v = Mathf.Clamp01(value);
                if (v == _value) return;
                _value = v;
                onValueChanged.Invoke(v);
            }
        }
    }
}
