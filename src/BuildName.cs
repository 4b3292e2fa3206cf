/*
 * Draws a build label every GUI pass, with the app version appended when AddVersion is set.
 */
using UnityEngine;

public class BuildName : MonoBehaviourSingleton<BuildName>
{
    public string Text = "Beta Build";
    public Color Color = Color.white;
    public bool AddVersion = true;

    private void OnGUI()
    {
        GUI.contentColor = Color;

        string text = Text;
        if (AddVersion)
        {
            text += " v" + Application.version;
        }

        // Center label
        GUIStyle style = GUI.skin.GetStyle("Label");
        // This changes the skin's shared Label style, so every later default label is centred as
        // well.
        style.alignment = TextAnchor.UpperCenter;
        GUI.Label(new Rect((Screen.width - 800) / 2, Screen.height - 24, 800, 100), text, style);
    }
}
