// Stand-in for Unity's immediate-mode GUI (UnityEngine.GUI, GUISkin, GUIStyle, TextAnchor): no drawing.
// Host hook: GUI.HostLabels, the texts of the labels drawn in the last frame's OnGUI pass.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TextAnchor { UpperCenter }

    public class GUIStyle
    {
        public TextAnchor alignment;
    }

    public class GUISkin
    {
        readonly Dictionary<string, GUIStyle> _styles = new Dictionary<string, GUIStyle>();
        public GUIStyle GetStyle(string name) => _styles.TryGetValue(name, out var s) ? s : _styles[name] = new GUIStyle();
    }

    public static class GUI
    {
        static readonly List<string> _labels = new List<string>();
        static int _frame = -1;

        public static Color contentColor = Color.white;
        public static GUISkin skin { get; } = new GUISkin();

        public static IReadOnlyList<string> HostLabels => _frame == Time.frameCount ? _labels : new string[0];

        public static void Label(Rect position, string text) => Label(position, text, skin.GetStyle("Label"));
        public static void Label(Rect position, string text, GUIStyle style)
        {
            if (_frame != Time.frameCount) { _labels.Clear(); _frame = Time.frameCount; }
            _labels.Add(text);
        }
    }
}
