// Stand-in for Unity's engine (UnityEngine.Renderer, SpriteRenderer, Sprite, Bounds, Material, Shader,
// Texture2D, Animator): no drawing; each holds the state set on it, for the host's `screen`.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Bounds
    {
        public Vector3 size;
    }

    // A blank placeholder image: its name and a size of one world unit.
    public class Sprite : Object
    {
        public Bounds bounds { get; } = new Bounds { size = new Vector3(1, 1, 0) };
    }

    public class Texture2D : Object { }

    public class Shader : Object
    {
        public static void WarmupAllShaders() { }
    }

    public class Material : Object
    {
        public Color color = Color.white;
        // Host-facing: the float and texture properties set on this material.
        public readonly Dictionary<string, object> HostProperties = new Dictionary<string, object>();

        public Material(Shader shader) { name = shader == null ? "" : shader.name; }
        public Material(Material source)
        {
            name = source.name;
            color = source.color;
            HostProperties = new Dictionary<string, object>(source.HostProperties);
        }

        public void SetFloat(string name, float value) => HostProperties[name] = value;
        public void SetTexture(string name, Texture2D value) => HostProperties[name] = value;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public string sortingLayerName = "Default";
        public int sortingOrder;
        public Material sharedMaterial;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public bool flipX, flipY;
    }

    public class Animator : Behaviour
    {
        // Host-facing: the trigger set last.
        public string HostLastTrigger;
        public void SetTrigger(string name) => HostLastTrigger = name;
    }
}
