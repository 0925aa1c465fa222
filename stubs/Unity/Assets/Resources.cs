// Stand-in for the Unity engine's Resources: blank prefabs built from script types plus the layout file, JSON ScriptableObject assets.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

        /// <summary>The Resources folder (layout.json and the ScriptableObject assets); default &lt;app folder&gt;/Resources.</summary>
        public static string Root { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        /// <summary>
        /// A ScriptableObject type (or a file &lt;Root&gt;/&lt;path&gt;.json) gives the JSON asset; otherwise a blank prefab carrying the
        /// component named like the path's last segment (or the requested type), shaped by layout.json (the type's entry, then the resource name's). Null when nothing names it.
        /// </summary>
        public static Object Load(string path, Type type)
        {
            var key = path + "|" + type.FullName;
            if (cache.TryGetValue(key, out var hit) && hit) return hit;
            var last = path.Split('/').Last();
            var named = PrefabBuilder.FindType(last);
            Object result = null;
            var json = Path.Combine(Root, path + ".json");
            if (typeof(ScriptableObject).IsAssignableFrom(type) || File.Exists(json))
            {
                var soType = typeof(ScriptableObject).IsAssignableFrom(type) && type.IsAssignableFrom(named ?? typeof(void)) ? named : type;
                if (File.Exists(json) && soType != null && !soType.IsAbstract && typeof(ScriptableObject).IsAssignableFrom(soType)) result = ReadAsset(soType, File.ReadAllText(json), last);
            }
            else if (type == typeof(Texture2D) || type == typeof(Texture)) result = new Texture2D(4, 4) { name = last };
            else if (type == typeof(Sprite)) result = Sprite.Create(new Texture2D(4, 4) { name = last }, new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
            else
            {
                var compType = named != null && typeof(Component).IsAssignableFrom(named) && (type == typeof(Object) || type == typeof(GameObject) || type.IsAssignableFrom(named)) ? named
                    : typeof(Component).IsAssignableFrom(type) && !type.IsAbstract ? type : null;
                GameObject go = null;
                if (compType != null) go = PrefabBuilder.Build(compType, last, null, true).gameObject;
                else if (PrefabBuilder.HasEntry(last)) go = PrefabBuilder.BuildNamed(last);
                result = go == null ? null : typeof(Component).IsAssignableFrom(type) ? go.GetComponent(type) : go;
            }
            if (result) cache[key] = result;
            return result;
        }

        public static ResourceRequest LoadAsync(string path) => LoadAsync(path, typeof(Object));
        public static ResourceRequest LoadAsync<T>(string path) where T : Object => LoadAsync(path, typeof(T));
        public static ResourceRequest LoadAsync(string path, Type type) => new ResourceRequest { result = Load(path, type) };
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation();

        /// <summary>
        /// Builds an object carrying `type` (a Component) with its serialized fields filled blank and its layout applied, named
        /// `name` (default the type's name; the layout entries of the type, then of the name, apply). With a parent it becomes that parent's child (keep the parent inactive to delay
        /// Awake); without, it is a detached prefab outside the scene (Instantiate it, or SetParent it to place it).
        /// </summary>
        public static Component BuildBlank(Type type, Transform parent = null, string name = null)
        {
            var c = PrefabBuilder.Build(type, name ?? type.Name, null, true);
            if (parent) c.transform.SetParent(parent, false);
            return c;
        }

        public static T BuildBlank<T>(Transform parent = null, string name = null) where T : Component => (T)BuildBlank(typeof(T), parent, name);

        /// <summary>Reads a ScriptableObject of `type` from the JSON of its serialized fields.</summary>
        public static ScriptableObject ReadAsset(Type type, string json, string name = null)
        {
            var so = ScriptableObject.CreateInstance(type);
            JsonConvert.PopulateObject(json, so, new JsonSerializerSettings { ContractResolver = UnityFields.Instance, ObjectCreationHandling = ObjectCreationHandling.Replace });
            so.name = name ?? type.Name;
            return so;
        }

        internal static void ResetCache() { cache.Clear(); PrefabBuilder.Reset(); }

        /// <summary>JSON members as Unity's serializer sees them: public and [SerializeField] fields, no properties.</summary>
        internal sealed class UnityFields : DefaultContractResolver
        {
            internal static readonly UnityFields Instance = new UnityFields();
            static bool Own(Type t) => t.Assembly != typeof(Object).Assembly && !t.IsPrimitive && t.Namespace?.StartsWith("System") != true && !t.IsEnum;

            protected override List<MemberInfo> GetSerializableMembers(Type t)
            {
                if (!Own(t)) return base.GetSerializableMembers(t);
                var list = new List<MemberInfo>();
                for (var c = t; c != null && c != typeof(object) && c != typeof(ScriptableObject) && c != typeof(Object); c = c.BaseType)
                    list.AddRange(c.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Where(Copier.IsSerialized));
                return list;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization ms)
            {
                var p = base.CreateProperty(member, ms);
                if (member is FieldInfo && Own(member.DeclaringType)) { p.Readable = p.Writable = true; p.PropertyName = member.Name; }
                return p;
            }

            protected override JsonObjectContract CreateObjectContract(Type t)
            {
                var c = base.CreateObjectContract(t);
                if (Own(t) && !typeof(Object).IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) == null) c.DefaultCreator = () => Copier.New(t);
                return c;
            }
        }
    }
}
