// Stand-in for Unity's engine (UnityEngine.Physics, Ray, RaycastHit, Collider, BoxCollider, LayerMask):
// layers by name; a ray hits the enabled box colliders of the active objects of the scene (boxes not rotated).
using System;

namespace UnityEngine
{
    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction; }
    }

    public struct RaycastHit
    {
        public Collider collider;
        public Transform transform => collider == null ? null : collider.transform;
    }

    public class Collider : Component
    {
        public bool enabled = true;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = new Vector3(1, 1, 1);
    }

    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hit)
        {
            hit = default;
            float best = float.MaxValue;
            foreach (var root in Engine.SceneRoots)
            {
                if (!root.activeInHierarchy) continue;
                // Layers are not checked, so colliders on "Ignore Raycast" are hit too, whereas
                // Unity's default raycast skips that layer.
                foreach (var box in root.GetComponentsInChildren<BoxCollider>())
                    if (box.enabled && Hit(ray, box, out float d) && d < best)
                    {
                        best = d;
                        hit = new RaycastHit { collider = box };
                    }
            }
            return hit.collider != null;
        }

        // Slab test of the ray against the box's world bounds.
        static bool Hit(Ray ray, BoxCollider box, out float dist)
        {
            Vector3 s = box.transform.lossyScale, p = box.transform.position;
            float[] o = { ray.origin.x, ray.origin.y, ray.origin.z }, d = { ray.direction.x, ray.direction.y, ray.direction.z };
            float[] mid = { p.x + box.center.x * s.x, p.y + box.center.y * s.y, p.z + box.center.z * s.z };
            float[] half = { Math.Abs(box.size.x * s.x) / 2, Math.Abs(box.size.y * s.y) / 2, Math.Abs(box.size.z * s.z) / 2 };
            // Because near starts at 0, a ray that starts inside a box hits it at distance 0,
            // whereas Unity does not report colliders that a ray starts inside.
            float near = 0f, far = float.MaxValue;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-9f)
                {
                    if (Math.Abs(o[i] - mid[i]) > half[i]) { dist = 0; return false; }
                    continue;
                }
                float t1 = (mid[i] - half[i] - o[i]) / d[i], t2 = (mid[i] + half[i] - o[i]) / d[i];
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            dist = near;
            return near <= far;
        }
    }

    // Layers by number: Unity's built-in ones and the project's "Hidden" (8).
    public struct LayerMask
    {
        static readonly string[] _names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Hidden" };
        public static string LayerToName(int layer) => layer >= 0 && layer < _names.Length ? _names[layer] : "";
        public static int NameToLayer(string name) => string.IsNullOrEmpty(name) ? -1 : Array.IndexOf(_names, name);
    }
}
