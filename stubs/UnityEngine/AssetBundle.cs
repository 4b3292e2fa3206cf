// Stand-in for Unity's engine (UnityEngine.AssetBundle, UnityEngine.AssetBundleRequest): a bundle file
// is a text list of the asset names it holds, one a line; each asset is a blank placeholder Sprite.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        readonly HashSet<string> _names;
        readonly Dictionary<string, Sprite> _loaded = new Dictionary<string, Sprite>();

        AssetBundle(IEnumerable<string> names) { _names = new HashSet<string>(names); }

        // null when the file is missing, as Unity does.
        public static AssetBundle LoadFromFile(string path)
        {
            if (!File.Exists(path)) return null;
            return new AssetBundle(File.ReadAllLines(path).Select(l => l.Trim()).Where(l => l.Length > 0));
        }

        public T LoadAsset<T>(string name) where T : Object => LoadAsset(name, typeof(T)) as T;

        Object LoadAsset(string name, Type type)
        {
            if (name == null || !_names.Contains(name) || !type.IsAssignableFrom(typeof(Sprite))) return null;
            if (!_loaded.TryGetValue(name, out var sprite)) _loaded[name] = sprite = new Sprite { name = name };
            return sprite;
        }

        public AssetBundleRequest LoadAssetAsync(string name, Type type) => new AssetBundleRequest { asset = LoadAsset(name, type) };
    }

    public class AssetBundleRequest : CustomYieldInstruction
    {
        public Object asset;
        public override bool keepWaiting => false;
    }
}
