// Stand-in for the Unity engine's AsyncOperation and AssetBundle, reading the plain text bundle format of the contract notes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    /// <summary>An operation that completes on the next frame (its work is done when it is made).</summary>
    public class AsyncOperation : YieldInstruction
    {
        /// <summary>
        /// Parse builds every asset of a bundle at once, turning each line into a Shader, a
        /// Material or a prefab GameObject whose renderer children follow it. It records the bundle
        /// in the open list, which refuses another open bundle of the same name. Loading an asset
        /// records it as loaded, and a shader also joins Shader.loaded, so Unload(true) destroys
        /// only what was loaded. Each async request holds its finished result and reports done on
        /// the next frame.
        /// </summary>
        Action<AsyncOperation> done;
        public bool isDone { get; private set; }
        public float progress => isDone ? 1 : 0.9f;
        public event Action<AsyncOperation> completed { add { if (isDone) value(this); else done += value; } remove => done -= value; }
        internal AsyncOperation() => HeadlessPlayer.After(0, null, Complete);
        void Complete() { isDone = true; var d = done; done = null; d?.Invoke(this); }
    }

    public class ResourceRequest : AsyncOperation { internal Object result; public Object asset => result; }

    public class AssetBundleRequest : ResourceRequest { }

    public class AssetBundleCreateRequest : AsyncOperation { internal AssetBundle bundle; public AssetBundle assetBundle => bundle; }

    /// <summary>
    /// A bundle in the plain text format: `bundle NAME`, then `shader NAME`, `material NAME SHADER`, `asset PREFAB` followed by
    /// `renderer CHILD SHADER [SHADER...]` lines (a child with a MeshRenderer whose shared materials use those shaders).
    /// </summary>
    public sealed class AssetBundle : Object
    {
        static readonly List<AssetBundle> open = new List<AssetBundle>();
        readonly List<Object> assets = new List<Object>();
        readonly HashSet<Object> loadedAssets = new HashSet<Object>();

        public static AssetBundle LoadFromFile(string path) => File.Exists(path) ? Parse(File.ReadAllText(path), path) : Fail($"Unable to open archive file: {path}");
        public static AssetBundleCreateRequest LoadFromFileAsync(string path) => new AssetBundleCreateRequest { bundle = LoadFromFile(path) };
        /// <summary>The stream holds the whole bundle: it is read from its start, wherever it was left.</summary>
        public static AssetBundle LoadFromStream(Stream stream)
        {
            if (stream.CanSeek) stream.Seek(0, SeekOrigin.Begin);
            return Parse(new StreamReader(stream).ReadToEnd(), "stream");
        }
        public static AssetBundleCreateRequest LoadFromStreamAsync(Stream stream) => new AssetBundleCreateRequest { bundle = LoadFromStream(stream) };

        static AssetBundle Fail(string message) { Debug.LogError(message); return null; }

        static AssetBundle Parse(string text, string source)
        {
            AssetBundle b = null;
            GameObject current = null;
            foreach (var raw in text.Split('\n'))
            {
                var line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                var p = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                if (b == null)
                {
                    if (p[0] != "bundle" || p.Length < 2) return Fail($"Failed to decompress data for the AssetBundle '{source}'.");
                    if (open.Any(o => o.name == p[1])) return Fail($"The AssetBundle '{source}' can't be loaded because another AssetBundle with the same files is already loaded.");
                    b = new AssetBundle { name = p[1] };
                    continue;
                }
                switch (p[0])
                {
                    case "shader": b.assets.Add(new Shader(p[1])); break;
                    case "material": b.assets.Add(new Material(new Shader(p.Length > 2 ? p[2] : "Standard")) { name = p[1] }); break;
                    case "asset":
                        current = new GameObject(p[1], true);
                        b.assets.Add(current);
                        break;
                    case "renderer" when current != null:
                        var child = new GameObject(p[1], true);
                        child.transform.SetParent(current.transform, false);
                        child.AddComponent<MeshFilter>();
                        child.AddComponent<MeshRenderer>().sharedMaterials = p.Skip(2).Select(s => new Material(new Shader(s)) { name = s }).ToArray();
                        break;
                    default: Debug.LogWarning($"AssetBundle {b.name}: unknown line '{line}'"); break;
                }
            }
            if (b == null) return Fail($"Failed to read the AssetBundle '{source}'.");
            open.Add(b);
            return b;
        }

        T Loaded<T>(T asset) where T : Object
        {
            if (asset != null && loadedAssets.Add(asset) && asset is Shader s) Shader.loaded.Add(s);
            return asset;
        }

        public bool Contains(string name) => assets.Any(a => string.Equals(a.name, name, StringComparison.OrdinalIgnoreCase));
        /// <summary>
        /// Unity returns the lowercased project paths of the assets; here it is only their
        /// lowercased names.
        /// </summary>
        public string[] GetAllAssetNames() => assets.Select(a => a.name.ToLowerInvariant()).ToArray();
        public Object LoadAsset(string name) => LoadAsset(name, typeof(Object));
        public T LoadAsset<T>(string name) where T : Object => (T)LoadAsset(name, typeof(T));
        public Object LoadAsset(string name, Type type) => Loaded(assets.FirstOrDefault(a => type.IsInstanceOfType(a) && string.Equals(a.name, name, StringComparison.OrdinalIgnoreCase)));
        public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object => new AssetBundleRequest { result = LoadAsset<T>(name) };
        public AssetBundleRequest LoadAssetAsync(string name, Type type) => new AssetBundleRequest { result = LoadAsset(name, type) };
        public Object[] LoadAllAssets() => LoadAllAssets(typeof(Object));
        public T[] LoadAllAssets<T>() where T : Object => LoadAllAssets(typeof(T)).Cast<T>().ToArray();
        public Object[] LoadAllAssets(Type type) => assets.Where(type.IsInstanceOfType).Select(Loaded).ToArray();

        /// <summary>Closes the bundle; with unloadAllLoadedObjects its loaded assets are destroyed too.</summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            open.Remove(this);
            if (unloadAllLoadedObjects)
                foreach (var a in loadedAssets) { if (a is Shader s) Shader.loaded.Remove(s); DestroyImmediate(a); }
            destroyed = true;
        }

        public static void UnloadAllAssetBundles(bool unloadAllObjects) { foreach (var b in open.ToArray()) b.Unload(unloadAllObjects); }
    }
}
