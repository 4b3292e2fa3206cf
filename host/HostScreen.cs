// The host's `screen` command: what a player would see, one line an item. Active objects only; what
// is fully transparent is left out. Board sprites show their tile; like sprites are grouped.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using DG.DeAudio;
using UnityEngine;
using UnityEngine.UI;

public static class HostScreen
{
    /// <summary>Active objects of the scene, in hierarchy order.</summary>
    public static IEnumerable<GameObject> Walk() => Engine.SceneRoots.SelectMany(Walk);

    static IEnumerable<GameObject> Walk(GameObject g)
    {
        if (!g.activeSelf) yield break;
        yield return g;
        foreach (Transform c in g.transform)
            foreach (GameObject x in Walk(c.gameObject)) yield return x;
    }

    public static string BaseName(string n) => n.EndsWith("(Clone)") ? n.Substring(0, n.Length - 7).TrimEnd() : n;

    public static void Print(TextWriter o)
    {
        o.WriteLine("scene " + Engine.CurrentScene);
        var sprites = new Dictionary<string, List<string>>();
        foreach (GameObject g in Walk())
        {
            string name = BaseName(g.name);
            float group = GroupAlpha(g.transform);
            var button = g.GetComponent<Button>();
            if (button != null && button.enabled)
            {
                string trigger = g.GetComponent<Animator>()?.HostLastTrigger;
                Text label = Label(g.transform);
                o.WriteLine("button " + name + (label != null ? " \"" + label.text + "\"" : "") + (button.IsInteractable() ? "" : " off") + Alpha(group * Graphic(g))
                    + (trigger == null || trigger == "Normal" ? "" : " [" + trigger + "]"));
            }
            var slider = g.GetComponent<Slider>();
            if (slider != null && slider.enabled && group > 0)
                o.WriteLine("slider " + name + " " + slider.value.ToString("0.00", CultureInfo.InvariantCulture));
            var text = g.GetComponent<Text>();
            if (text != null && text.enabled && !string.IsNullOrEmpty(text.text) && group * text.color.a > 0.005f
                && (g.transform.parent == null || Label(g.transform.parent) != text))
                o.WriteLine("text " + name + " \"" + text.text.Replace("\n", "\\n") + "\"" + Alpha(group * text.color.a));
            var image = g.GetComponent<Image>();
            if (image != null && image.enabled && button == null && group * image.color.a > 0.005f)
                o.WriteLine("image " + name + " " + SpriteName(image.sprite) + Alpha(group * image.color.a));
            var ps = g.GetComponent<ParticleSystem>();
            if (ps != null && ps.isPlaying && ps.emission.enabled) o.WriteLine("particles " + name + Where(g));
            var sr = g.GetComponent<SpriteRenderer>();
            if (sr != null && sr.enabled && sr.sprite != null && sr.color.a > 0.005f)
            {
                string key = "sprite " + name + " " + SpriteName(sr.sprite) + Alpha(sr.color.a);
                if (!sprites.TryGetValue(key, out List<string> tiles)) sprites[key] = tiles = new List<string>();
                tiles.Add(Where(g));
            }
        }
        foreach (var s in sprites)
        {
            List<string> tiles = s.Value.Where(t => t != "").ToList();
            string where = tiles.Count == 0 ? "" : tiles.Count <= 6 ? string.Join("", tiles) : tiles.First() + " .." + tiles.Last();
            o.WriteLine(s.Key + (s.Value.Count > 1 ? " x" + s.Value.Count : "") + where);
        }
        foreach (string label in GUI.HostLabels) o.WriteLine("label \"" + label + "\"");
        foreach (string sound in DeAudioManager.HostDescribe()) o.WriteLine("sound " + sound);
    }

    /// <summary>A button's label: the Text of its child named "Text".</summary>
    static Text Label(Transform button)
    {
        if (button.GetComponent<Button>() == null) return null;
        foreach (Transform c in button)
            if (c.name == "Text" && c.gameObject.activeSelf) return c.GetComponent<Text>();
        return null;
    }

    static string SpriteName(Sprite s) => s == null ? "-" : s.name;

    static string Alpha(float a) => a >= 0.995f ? "" : " a=" + a.ToString("0.00", CultureInfo.InvariantCulture);

    static float Graphic(GameObject g)
    {
        var image = g.GetComponent<Image>();
        return image != null && image.enabled ? image.color.a : 1f;
    }

    /// <summary>The product of the CanvasGroup alphas from the object up.</summary>
    static float GroupAlpha(Transform t)
    {
        float a = 1f;
        for (; t != null; t = t.parent)
        {
            var cg = t.GetComponent<CanvasGroup>();
            if (cg != null) a *= cg.alpha;
        }
        return a;
    }

    /// <summary>" (x,y)": the board tile of an object in a layer of the GameZone, its tiled item's
    /// coordinates, else its position over the tile size; "" off the board.</summary>
    static string Where(GameObject g)
    {
        Transform root = g.transform;
        while (root.parent != null && root.parent.parent != null) root = root.parent;
        if (root.parent == null || root.parent.name != "GameZone" || !root.name.EndsWith("Layer")) return "";
        for (Transform t = g.transform; t != null; t = t.parent)
            foreach (Component c in t.GetComponents<Component>())
            {
                var item = c?.GetType().GetProperty("Item")?.GetValue(c) as TiledItem;
                if (item?.Coordinates != null) return " (" + item.Coordinates.x + "," + item.Coordinates.y + ")";
            }
        Vector2 size = ScriptableObjectsManager.Settings.TileSize;
        Vector3 p = g.transform.position;
        return " (" + Math.Floor(p.x / size.x) + "," + Math.Floor(p.y / size.y) + ")";
    }
}
