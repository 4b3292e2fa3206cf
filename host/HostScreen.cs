// The host's `screen` command: what a player would see, one line an item. Active objects only; what
// is fully transparent is left out. Board sprites show their tile and [material] (but the default);
// like sprites are grouped. The camera line names the image effects on.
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
        // The camera does not draw the layer the game hides objects on.
        if (!g.activeSelf || LayerMask.LayerToName(g.layer) == "Hidden") yield break;
        yield return g;
        foreach (Transform c in g.transform)
            foreach (GameObject x in Walk(c.gameObject)) yield return x;
    }

    public static string BaseName(string n) => n.EndsWith("(Clone)") ? n.Substring(0, n.Length - 7).TrimEnd() : n;

    public static void Print(TextWriter o)
    {
        o.WriteLine("scene " + Engine.CurrentScene);
        Camera cam = Camera.main;
        if (cam != null)
            o.WriteLine(string.Format(CultureInfo.InvariantCulture, "camera {0:0.##},{1:0.##} size {2:0.##}", cam.transform.position.x, cam.transform.position.y, cam.orthographicSize)
                + (On<UnityStandardAssets.ImageEffects.VignetteAndChromaticAberration>(cam) ? " vignette" : "") + (On<UnityStandardAssets.ImageEffects.BlurOptimized>(cam) ? " blur" : ""));
        var sprites = new Dictionary<string, List<string>>();
        foreach (GameObject g in Walk())
        {
            string name = g.name == "New Game Object" && g.transform.parent != null ? g.transform.parent.name + "/-" : BaseName(g.name);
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
            if (image != null && image.enabled && image.sprite != null && button == null && group * image.color.a > 0.005f
                && g.transform.parent?.GetComponent<Button>() == null)
                o.WriteLine("image " + name + " " + SpriteName(image.sprite) + Alpha(group * image.color.a));
            var ps = g.GetComponent<ParticleSystem>();
            if (ps != null && ps.isPlaying && ps.emission.enabled) o.WriteLine("particles " + name + Where(g));
            var sr = g.GetComponent<SpriteRenderer>();
            Vector3 scale = g.transform.lossyScale; // a sprite shrunk to nothing is not seen
            if (sr != null && sr.enabled && sr.sprite != null && sr.color.a > 0.005f && scale.x != 0 && scale.y != 0)
            {
                double z = Math.Round(g.transform.rotation.eulerAngles.z) % 360;
                string mat = sr.sharedMaterial?.name, key = "sprite " + BoardName(g) + " " + SpriteName(sr.sprite) + Alpha(sr.color.a) + (z == 0 ? "" : " r=" + z)
                    + "\t" + (string.IsNullOrEmpty(mat) || mat == "SpriteDefault" ? "" : " [" + mat + "]");
                if (!sprites.TryGetValue(key, out List<string> tiles)) sprites[key] = tiles = new List<string>();
                tiles.Add(Where(g));
            }
        }
        foreach (var s in sprites)
        {
            List<string> tiles = s.Value.Where(t => t != "").ToList();
            string where = tiles.Count == 0 ? "" : tiles.Count <= 6 ? string.Join("", tiles) : Bounds(tiles);
            string[] k = s.Key.Split('\t');
            o.WriteLine(k[0] + (s.Value.Count > 1 ? " x" + s.Value.Count : "") + where + k[1]);
        }
        foreach (string label in GUI.HostLabels) o.WriteLine("label \"" + label + "\"");
        foreach (string sound in DeAudioManager.HostDescribe()) o.WriteLine("sound " + sound);
    }

    /// <summary>A board item's sprite is named after its prefab: "HeroPrefab/Sprite".</summary>
    static string BoardName(GameObject g)
    {
        for (Transform t = g.transform; t.parent != null; t = t.parent)
            if (Item(t.parent) != null) return BaseName(t.name) + (t == g.transform ? "" : "/" + BaseName(g.name));
        return BaseName(g.name);
    }

    /// <summary>The tiled item of the object's controller (a GenericTiledItemController), or null.</summary>
    static TiledItem Item(Transform t)
    {
        foreach (Component c in t.GetComponents<Component>())
            if (c?.GetType().GetProperty("Item")?.GetValue(c) is TiledItem item) return item;
        return null;
    }

    /// <summary>A button's label: the first Text of its active children.</summary>
    static Text Label(Transform button)
    {
        if (button.GetComponent<Button>() == null) return null;
        foreach (Transform c in button)
            if (c.gameObject.activeSelf && c.GetComponent<Text>() is Text t) return t;
        return null;
    }

    /// <summary>The box of many tiles: " (x0,y0)..(x1,y1)".</summary>
    static string Bounds(List<string> tiles)
    {
        var p = tiles.Select(t => t.Trim(' ', '(', ')').Split(',').Select(double.Parse).ToArray()).ToList();
        return " (" + p.Min(q => q[0]) + "," + p.Min(q => q[1]) + ")..(" + p.Max(q => q[0]) + "," + p.Max(q => q[1]) + ")";
    }

    static bool On<T>(Camera cam) where T : Behaviour => cam.GetComponent<T>() is T e && e.enabled;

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
    /// coordinates, else (and in a restored layer) its position over the tile size; "" off the board.</summary>
    static string Where(GameObject g)
    {
        Transform root = g.transform;
        while (root.parent != null && root.parent.parent != null) root = root.parent;
        if (root.parent == null || root.parent.name != "GameZone" || root == g.transform) return "";
        for (Transform t = g.transform; t != null && root.name.EndsWith("Layer"); t = t.parent)
        {
            TiledItem item = Item(t);
            if (item?.Coordinates != null) return " (" + item.Coordinates.x + "," + item.Coordinates.y + ")";
        }
        Vector2 size = ScriptableObjectsManager.Settings.TileSize;
        Vector3 p = g.transform.position;
        return " (" + Math.Floor(p.x / size.x) + "," + Math.Floor(p.y / size.y) + ")";
    }
}
