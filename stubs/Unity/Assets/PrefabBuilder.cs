// Stand-in for the Unity engine's prefab assets: blank prefabs from script types, shaped by the plain layout file.
//
// Layout file: <Resources.Root>/layout.json, one JSON object keyed by a component type name (applied wherever that type is built)
// or by a resource/object name (applied after the type's entry to what Resources.Load or BuildBlank makes under that name).
// Every key is optional:
//   "TypeName": {
//     "components": ["Button", "CanvasGroup"],           components beside the type on the same object
//     "children":   { "Content/Title": ["TextMeshProUGUI"] },   named child objects (paths under the object) and their components
//     "inactive":   ["Content/Title", "."],               objects that start inactive ("." is the object itself)
//     "values":     { "url": "http://host/", "Title:TextMeshProUGUI.text": "Hi", "target": "@Content/Title" },
//     "prefabs":    { "itemView": "ItemView", "iconPrefab": "" },   fields that hold a detached blank prefab (of that type; "" = field type)
//     "listeners":  { "closeButton:Button.onClick": ":PanelView.Close" }   persistent listeners the inspector wires
//   }
// A member reference is [path:][Type.]member: path of an object under this one ("" or "." itself, created when missing), Type a
// component on it (added when missing; default: this type when no path is given), member a field or property. A value is JSON
// (strings, numbers, bools, objects/arrays for [Serializable] data); "@path" or "@path:Type" refers to an object/component under
// this one (an array of them fills an array/list field). A listener's value names the target component and its public method. Entries apply wherever their type is built.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;
using UnityEngine.Events;

namespace UnityEngine
{
    /// <summary>
    /// Build makes a detached GameObject, and BuildOn puts the concrete type on it, resolving an
    /// abstract type through the concrete table or else the first non-abstract subtype by name.
    /// BuildOn then fills the serialized fields with blanks and applies the layout entry of the
    /// type, then of the name when asked. The chain of components being built bounds recursion: a
    /// reference field reuses the nearest matching MonoBehaviour in it or else builds a child named
    /// after the field, and a repeat or a chain past 12 stops filling. Prefab fields share one
    /// cached blank per type, which Reset drops along with the parsed layout.
    /// </summary>
    internal static class PrefabBuilder
    {
        const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();
        static readonly Dictionary<Type, Component> prefabs = new Dictionary<Type, Component>();
        static JObject layout;

        static readonly Dictionary<string, string> concrete = new Dictionary<string, string>
        {
            ["Graphic"] = "Image", ["MaskableGraphic"] = "Image", ["Selectable"] = "Button", ["TMP_Text"] = "TextMeshProUGUI",
            ["Renderer"] = "MeshRenderer", ["Collider"] = "BoxCollider", ["Behaviour"] = "MonoBehaviour",
        };

        internal static void Reset() { prefabs.Clear(); layout = null; }

        static JObject Layout
        {
            get
            {
                if (layout != null) return layout;
                var f = Path.Combine(Resources.Root, "layout.json");
                try { layout = File.Exists(f) ? JObject.Parse(File.ReadAllText(f)) : new JObject(); }
                catch (Exception e) { Debug.LogException(e); layout = new JObject(); }
                return layout;
            }
        }

        internal static bool HasEntry(string name) => Layout[name] is JObject;

        internal static Type FindType(string name)
        {
            lock (types)
            {
                if (types.TryGetValue(name, out var t)) return t;
                foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
                {
                    Type[] ts;
                    try { ts = a.GetTypes(); } catch (ReflectionTypeLoadException e) { ts = e.Types.Where(x => x != null).ToArray(); }
                    var found = ts.FirstOrDefault(x => (x.Name == name || x.FullName == name) && typeof(Object).IsAssignableFrom(x));
                    if (found == null) continue;
                    t = found; // the project's own types win over the engine's
                    if (a != typeof(Object).Assembly) break;
                }
                return types[name] = t;
            }
        }

        static Type Concrete(Type t)
        {
            if (!t.IsAbstract) return t;
            if (concrete.TryGetValue(t.Name, out var n) && FindType(n) is Type c && t.IsAssignableFrom(c)) return c;
            return AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => { try { return a.GetTypes(); } catch { return Type.EmptyTypes; } })
                .Where(x => !x.IsAbstract && !x.IsGenericTypeDefinition && t.IsAssignableFrom(x)).OrderBy(x => x.Name).FirstOrDefault();
        }

        /// <summary>A new detached object (outside the scene) named `name` carrying `type`, filled and laid out.</summary>
        internal static Component Build(Type type, string name, List<Component> chain, bool named = false)
        {
            var go = new GameObject(name, true);
            var c = BuildOn(go, type, chain ?? new List<Component>());
            if (named && c != null && name != type.Name) Apply(go, Layout[name] as JObject, c, new List<Component> { c });
            return c;
        }

        internal static GameObject BuildNamed(string name)
        {
            var go = new GameObject(name, true);
            Apply(go, Layout[name] as JObject, null, new List<Component>());
            return go;
        }

        // Puts `type` on go (RequireComponent honoured), fills its serialized fields and applies its layout entry.
        static Component BuildOn(GameObject go, Type type, List<Component> chain)
        {
            type = Concrete(type);
            if (type == null) return null;
            var c = go.GetComponent(type) ?? go.AddComponent(type);
            if (c is Renderer r && r.sharedMaterials.Length == 0) r.sharedMaterial = new Material(new Shader("Standard")) { name = go.name }; // its one material slot
            if (chain.Count > 12 || chain.Contains(c)) return c;
            chain = new List<Component>(chain) { c };
            var entry = Layout[type.Name] as JObject;
            if (type.Assembly != typeof(Object).Assembly) Fill(c, type, go, entry, chain, 0);
            Apply(go, entry, c, chain);
            return c;
        }

        static bool HoldsPrefab(FieldInfo f, JObject entry)
            => entry?["prefabs"]?[f.Name] != null || f.Name.EndsWith("Prefab", StringComparison.OrdinalIgnoreCase) || f.Name.EndsWith("Prefabs", StringComparison.OrdinalIgnoreCase) || IsInstaller(f.DeclaringType);

        static bool IsInstaller(Type t)
        {
            for (; t != null; t = t.BaseType) { var n = t.Name.Split('`')[0]; if (n == "MonoInstaller" || n == "ScriptableObjectInstaller") return true; }
            return false;
        }

        // Fills what Unity's serializer would create: strings "", events, [Serializable] data, lists/arrays, references as children.
        static void Fill(object target, Type type, GameObject host, JObject entry, List<Component> chain, int depth)
        {
            for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(object) && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
                foreach (var f in t.GetFields(All | BindingFlags.DeclaredOnly))
                {
                    if (!Copier.IsSerialized(f) || entry?["values"]?[f.Name] != null || f.GetValue(target) != null && !f.FieldType.IsValueType && !(f.GetValue(target) is IList l && l.Count == 0 && !f.FieldType.IsArray)) continue;
                    var v = Blank(f, f.FieldType, host, entry, chain, depth);
                    if (v != null) f.SetValue(target, v);
                }
        }

        static object Blank(FieldInfo f, Type ft, GameObject host, JObject entry, List<Component> chain, int depth)
        {
            if (ft == typeof(string)) return "";
            if (ft.IsValueType) return null;
            if (typeof(UnityEventBase).IsAssignableFrom(ft)) return Copier.New(ft);
            if (ft.IsArray || ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
            {
                // Unity's serializer gives an unassigned list or array no elements; here a list or
                // array of object references gets one blank element when one can be made.
                var et = ft.IsArray ? ft.GetElementType() : ft.GetGenericArguments()[0];
                var one = typeof(Object).IsAssignableFrom(et) ? Reference(f, et, host, entry, chain, depth) : null;
                var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(et));
                if (one != null) list.Add(one);
                if (!ft.IsArray) return list;
                var arr = Array.CreateInstance(et, list.Count);
                list.CopyTo(arr, 0);
                return arr;
            }
            // Unity leaves an unassigned object reference null; here the field gets a blank
            // sprite, texture, material, mesh, asset, child object or shared prefab.
            if (typeof(Object).IsAssignableFrom(ft)) return Reference(f, ft, host, entry, chain, depth);
            // Serializable data nests to a depth of 8 here, while Unity's serializer stops at a
            // depth of 10.
            if (depth < 8 && ft.IsSerializable && !ft.IsAbstract && ft.Namespace?.StartsWith("System") != true)
            {
                var o = Copier.New(ft);
                Fill(o, ft, host, entry, chain, depth + 1);
                return o;
            }
            return null;
        }

        static Object Reference(FieldInfo f, Type ft, GameObject host, JObject entry, List<Component> chain, int depth)
        {
            if (ft == typeof(Sprite)) return Sprite.Create(new Texture2D(4, 4) { name = f.Name }, new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
            if (ft == typeof(Texture) || ft == typeof(Texture2D)) return new Texture2D(4, 4) { name = f.Name };
            if (ft == typeof(Material)) return new Material(new Shader("Standard")) { name = f.Name };
            if (ft == typeof(Mesh)) return new Mesh { name = f.Name };
            if (typeof(ScriptableObject).IsAssignableFrom(ft) && !ft.IsAbstract)
            {
                if (File.Exists(Path.Combine(Resources.Root, ft.Name + ".json"))) return Resources.Load(ft.Name, ft); // the asset named like its type
                var so = ScriptableObject.CreateInstance(ft);
                so.name = f.Name;
                if (depth < 8) Fill(so, ft, host, Layout[ft.Name] as JObject, chain, depth + 1);
                return so;
            }
            if (ft != typeof(GameObject) && !typeof(Component).IsAssignableFrom(ft)) return null;
            if (HoldsPrefab(f, entry))
            {
                var named = (string)entry?["prefabs"]?[f.Name];
                var pt = !string.IsNullOrEmpty(named) ? FindType(named) : ft;
                if (pt == null || pt == typeof(GameObject) || pt == typeof(Transform) || pt == typeof(RectTransform))
                {
                    var plain = new GameObject(f.Name, true);
                    return ft == typeof(GameObject) ? plain : (Object)plain.transform;
                }
                pt = Concrete(pt);
                if (pt == null) return null;
                if (!prefabs.TryGetValue(pt, out var p) || !p)
                {
                    p = (Component)Copier.New(pt); // placeholder against cycles, replaced below
                    prefabs[pt] = null;
                    p = prefabs[pt] = Build(pt, pt.Name, null);
                }
                return ft == typeof(GameObject) ? p.gameObject : typeof(Transform).IsAssignableFrom(ft) ? p.transform : ft.IsInstanceOfType(p) ? p : p.GetComponent(ft);
            }
            var up = chain.LastOrDefault(c => ft.IsInstanceOfType(c) && c is MonoBehaviour);
            if (up != null) return up;
            var child = Child(host, f.Name);
            if (ft == typeof(GameObject)) return child;
            if (ft == typeof(Transform) || ft == typeof(RectTransform)) return child.transform;
            return BuildOn(child, ft, chain);
        }

        static GameObject Child(GameObject host, string path)
        {
            var t = host.transform;
            if (string.IsNullOrEmpty(path) || path == ".") return host;
            foreach (var part in path.Split('/'))
            {
                var next = t.Find(part);
                if (next == null) { var go = new GameObject(part, true); go.transform.SetParent(t, false); next = go.transform; }
                t = next;
            }
            return t.gameObject;
        }

        static void Apply(GameObject go, JObject entry, Component self, List<Component> chain)
        {
            if (entry == null) return;
            if (entry["components"] is JArray comps)
                foreach (var n in comps) { var t = FindType((string)n); if (t != null) BuildOn(go, t, chain); else Debug.LogWarning($"layout: no type {n}"); }
            if (entry["children"] is JObject children)
                foreach (var p in children.Properties())
                {
                    var child = Child(go, p.Name);
                    foreach (var n in p.Value.Values<string>()) { var t = FindType(n); if (t != null) BuildOn(child, t, chain); else Debug.LogWarning($"layout: no type {n}"); }
                }
            if (entry["values"] is JObject values)
                foreach (var p in values.Properties())
                    try { Set(go, self, p.Name, p.Value, chain); }
                    catch (Exception e) { Debug.LogWarning($"layout: {p.Name}: {e.Message}"); }
            if (entry["listeners"] is JObject listeners)
                foreach (var p in listeners.Properties())
                    try
                    {
                        var (evHost, evMember) = Member(go, self, p.Name, chain);
                        var ev = (UnityEventBase)Get(evHost, evMember);
                        var (target, method) = Member(go, self, (string)p.Value, chain);
                        ev.AddPersistentListener(target, method);
                    }
                    catch (Exception e) { Debug.LogWarning($"layout: listener {p.Name}: {e.Message}"); }
            if (entry["inactive"] is JArray inactive)
                foreach (var n in inactive) Child(go, (string)n).active = false;
        }

        // Resolves [path:][Type.]member to the component (or object) holding it and the member's name.
        static (Object host, string member) Member(GameObject go, Component self, string spec, List<Component> chain)
        {
            var colon = spec.IndexOf(':');
            var path = colon >= 0 ? spec.Substring(0, colon) : null;
            var rest = colon >= 0 ? spec.Substring(colon + 1) : spec;
            var dot = rest.LastIndexOf('.');
            var typeName = dot >= 0 ? rest.Substring(0, dot) : null;
            var member = dot >= 0 ? rest.Substring(dot + 1) : rest;
            var obj = Child(go, path);
            if (typeName == null) return (path == null ? self ?? (Object)obj : obj, member);
            if (typeName == "GameObject") return (obj, member);
            var t = FindType(typeName) ?? throw new ArgumentException($"no type {typeName}");
            return (obj.GetComponent(t) ?? BuildOn(obj, t, chain), member);
        }

        static object Get(Object host, string member)
        {
            var t = host.GetType();
            var f = Field(t, member);
            if (f != null) return f.GetValue(host);
            return t.GetProperty(member, All)?.GetValue(host) ?? throw new MissingMemberException(t.Name, member);
        }

        static FieldInfo Field(Type t, string n) { for (; t != null; t = t.BaseType) { var f = t.GetField(n, All | BindingFlags.DeclaredOnly); if (f != null) return f; } return null; }

        static void Set(GameObject go, Component self, string spec, JToken value, List<Component> chain)
        {
            var (host, member) = Member(go, self, spec, chain);
            var t = host.GetType();
            var f = Field(t, member);
            var p = f == null ? t.GetProperty(member, All) : null;
            var mt = f?.FieldType ?? p?.PropertyType ?? throw new MissingMemberException(t.Name, member);
            object v;
            var refs = value is JArray ja && ja.All(x => x.Type == JTokenType.String && ((string)x).StartsWith("@")) ? ja.Values<string>().ToArray()
                : value.Type == JTokenType.String && ((string)value).StartsWith("@") ? new[] { (string)value } : null;
            if (refs != null && (typeof(Object).IsAssignableFrom(mt) || mt.IsArray || mt.IsGenericType))
            {
                var et = mt.IsArray ? mt.GetElementType() : mt.IsGenericType ? mt.GetGenericArguments()[0] : mt;
                var targets = refs.Select(r =>
                {
                    var refSpec = r.Substring(1);
                    var colon = refSpec.IndexOf(':');
                    var obj = Child(go, colon >= 0 ? refSpec.Substring(0, colon) : refSpec);
                    return colon >= 0 ? Member(go, self, refSpec + ".x", chain).host : et == typeof(GameObject) ? obj : obj.GetComponent(et) ?? (et.IsAbstract ? null : BuildOn(obj, et, chain));
                }).ToArray();
                if (mt.IsArray) { var a = Array.CreateInstance(et, targets.Length); Array.Copy(targets, a, targets.Length); v = a; }
                else if (mt.IsGenericType) { var l = (IList)Activator.CreateInstance(mt); foreach (var t1 in targets) l.Add(t1); v = l; }
                else v = targets[0];
            }
            else v = value.ToObject(mt, Newtonsoft.Json.JsonSerializer.Create(new Newtonsoft.Json.JsonSerializerSettings { ContractResolver = Resources.UnityFields.Instance }));
            if (f != null) f.SetValue(host, v); else p.SetValue(host, v);
        }
    }
}
