// Stand-in for the Unity engine's Instantiate: deep copy of a hierarchy and its serialized fields, inner references remapped.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Events;

namespace UnityEngine
{
    internal static class Copier
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Assembly engine = typeof(Object).Assembly;

        internal static Object Instantiate(Object original, Transform parent, bool worldStays, Vector3? pos, Quaternion? rot)
        {
            if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            if (!(original is GameObject) && !(original is Component))
            {
                var asset = (Object)New(original.GetType());
                map[original] = asset;
                CopyFields(original, asset, map, original.GetType(), 0);
                asset.name = original.name + "(Clone)";
                return asset;
            }
            var src = original as GameObject ?? ((Component)original).gameObject;
            var copy = CloneTree(src, map);
            foreach (var pair in new List<KeyValuePair<Object, Object>>(map))
                if (pair.Key is Component c && !(c is Transform)) CopyFields(c, pair.Value, map, c.GetType(), 0);
            copy.name = src.name + "(Clone)";
            var t = copy.transform;
            if (parent)
            {
                t.parentT = parent;
                parent.children.Add(t);
                if (worldStays) { t.position = src.transform.position; t.rotation = src.transform.rotation; }
            }
            else HeadlessPlayer.roots.Add(copy);
            copy.asset = false;
            if (pos.HasValue) { t.position = pos.Value; t.rotation = rot.Value; }
            copy.RefreshHierarchy();
            return map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            var dst = new GameObject(src.name, true) { active = src.active, layer = src.layer, tag = src.tag };
            map[src] = dst;
            foreach (var c in src.components)
            {
                if (c is Transform st)
                {
                    var dt = (RectTransform)dst.transform;
                    dt.localPos = st.localPos; dt.localRot = st.localRot; dt.localScl = st.localScl;
                    if (st is RectTransform sr) { dt.aMin = sr.aMin; dt.aMax = sr.aMax; dt.size = sr.size; dt.piv = sr.piv; }
                    map[st] = dt;
                    continue;
                }
                var n = (Component)New(c.GetType());
                n.go = dst;
                if (c is Behaviour b) ((Behaviour)n)._enabled = b._enabled;
                dst.components.Add(n);
                map[c] = n;
            }
            foreach (var child in src.transform.children)
            {
                var cc = CloneTree(child.gameObject, map);
                cc.transform.parentT = dst.transform;
                dst.transform.children.Add(cc.transform);
            }
            return dst;
        }

        internal static object New(Type t)
        {
            if (t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                return Activator.CreateInstance(t, true);
            return RuntimeHelpers.GetUninitializedObject(t);
        }

        /// <summary>Whether Unity's serializer would keep this field (public or [SerializeField], not static/readonly/[NonSerialized]).</summary>
        internal static bool IsSerialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsNotSerialized || f.IsLiteral) return false;
            if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) return false;
            return IsSerializableType(f.FieldType);
        }

        internal static bool IsSerializableType(Type t)
        {
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType());
            // Nested collections such as List<List<int>> or int[][] count as serialized here,
            // unlike Unity, which skips fields of nested arrays and lists.
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableType(t.GetGenericArguments()[0]);
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || typeof(UnityEventBase).IsAssignableFrom(t)) return true;
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract || t.IsGenericTypeDefinition) return false;
            // Engine classes other than Object and UnityEventBase subclasses count as not
            // serialized here, unlike Unity, which also keeps fields of engine classes such as
            // AnimationCurve and Gradient.
            if (t.Assembly == engine) return t.IsValueType;
            return t.IsSerializable && !(t.IsGenericType && t.Namespace?.StartsWith("System") == true);
        }

        // Copies the fields of every class from t up to (not including) the engine's base classes.
        static void CopyFields(object src, object dst, Dictionary<Object, Object> map, Type t, int depth)
        {
            for (; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(ScriptableObject) && t != typeof(object); t = t.BaseType)
            {
                var all = t.Assembly == engine;
                foreach (var f in t.GetFields(Fields))
                {
                    if (f.IsStatic || f.IsLiteral || (all ? typeof(Delegate).IsAssignableFrom(f.FieldType) : !IsSerialized(f))) continue;
                    f.SetValue(dst, Clone(f.GetValue(src), map, depth));
                }
            }
        }

        static object Clone(object v, Dictionary<Object, Object> map, int depth)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var m) ? m : o;
                case string _: return v;
                case UnityEventBase e:
                    var ne = (UnityEventBase)New(e.GetType());
                    ne.CopyPersistentFrom(e, o => o != null && map.TryGetValue(o, out var r) ? r : o);
                    return ne;
                case Delegate _: return null;
            }
            var t = v.GetType();
            // Past ten levels of nesting the original value is shared with the copy, whereas
            // Unity's serializer stops at its depth limit of ten and carries no deeper data over.
            if (t.IsPrimitive || t.IsEnum || depth > 10) return v;
            if (v is Array a)
            {
                var na = Array.CreateInstance(t.GetElementType(), a.Length);
                for (var i = 0; i < a.Length; i++) na.SetValue(Clone(a.GetValue(i), map, depth + 1), i);
                return na;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(t);
                foreach (var item in (IList)v) nl.Add(Clone(item, map, depth + 1));
                return nl;
            }
            if (t.IsValueType ? t.Assembly != engine : (t.IsSerializable || t.Assembly == engine) && t.Namespace?.StartsWith("System") != true)
            {
                var n = t.IsValueType ? RuntimeHelpers.GetUninitializedObject(t) : New(t);
                CopyFields(v, n, map, t, depth + 1);
                return n;
            }
            return v;
        }
    }
}
