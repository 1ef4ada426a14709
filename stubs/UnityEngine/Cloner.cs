// Stand-in for Unity's Object.Instantiate: clones hierarchies and serialized field values (engine not rebuilt; see README "Stand-ins").
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>
    /// Copies a GameObject hierarchy, a ScriptableObject or another asset with the same naming and
    /// null check as Unity's Instantiate. It rebuilds each object and component and records each
    /// original-to-copy pair in a reference-keyed map. It then copies field values through that
    /// map, so references inside the cloned hierarchy point at the copies and references outside it
    /// stay shared. Fields of engine types are copied whole, and fields of game types only when
    /// they are serialized and of a serializable type.
    /// </summary>
    internal static class Cloner
    {
        static readonly Assembly engineAssembly = typeof(Object).Assembly;

        internal static Object Instantiate(Object original, Transform parent, bool worldStays, Vector3? position, Quaternion? rotation)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is GameObject || original is Component)
            {
                var srcGo = original is GameObject g ? g : ((Component)original).gameObject;
                var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
                var clone = CloneHierarchy(srcGo, map);
                clone.name = srcGo.name + "(Clone)";
                var t = clone.transform;
                var st = srcGo.transform;
                if (st.parent != null && (parent == null || worldStays))
                {
                    t.localPosition = st.position; t.localRotation = st.rotation; t.localScale = st.lossyScale;
                }
                if (parent != null) t.SetParentRaw(parent, worldStays);
                if (position.HasValue) t.position = position.Value;
                if (rotation.HasValue) t.rotation = rotation.Value;
                foreach (var pair in map.ToArray())
                    if (pair.Key is Component c && !(c is Transform))
                    {
                        CopyFields(c, (Component)pair.Value, map);
                        if (c is Behaviour b) ((Behaviour)pair.Value).enabledSelf = b.enabledSelf;
                    }
                Engine.Refresh(clone);
                return map[original];
            }
            if (original is ScriptableObject so)
            {
                var copy = (ScriptableObject)New(so.GetType());
                CopyFields(so, copy, new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance));
                copy.name = so.name + "(Clone)";
                return copy;
            }
            var asset = original.CloneAsset();
            asset.name = original.name + "(Clone)";
            return asset;
        }

        static GameObject CloneHierarchy(GameObject src, Dictionary<Object, Object> map)
        {
            var go = src.transform is RectTransform ? new GameObject(src.name, typeof(RectTransform)) : new GameObject(src.name);
            map[src] = go;
            map[src.transform] = go.transform;
            go.tag = src.tag;
            go.layer = src.layer;
            go.SetActiveRaw(src.activeSelf);
            go.transform.CopyLocal(src.transform);
            foreach (var c in src.components)
                if (!(c is Transform) && !c.destroyed) map[c] = go.AddRaw(c.GetType());
            foreach (var child in src.transform.children)
                CloneHierarchy(child.gameObject, map).transform.SetParentRaw(go.transform, false);
            return go;
        }

        static object New(Type t)
        {
            try { return Activator.CreateInstance(t, true); }
            catch (MissingMethodException) { return RuntimeHelpers.GetUninitializedObject(t); }
        }

        // Engine types (this assembly) keep all their fields; game types their serialized fields.
        static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
        {
            for (var t = src.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(ScriptableObject) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                bool engine = t.Assembly == engineAssembly;
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly && !engine) continue;
                    if (!engine && !IsSerialized(f)) continue;
                    if (!engine && !Serializable(f.FieldType)) continue;
                    f.SetValue(dst, Copy(f.GetValue(src), map, engine));
                }
            }
        }

        internal static bool IsSerialized(FieldInfo f) =>
            !f.IsStatic && !f.IsLiteral && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), false));

        static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            // Arrays of arrays and lists of lists pass these checks when their innermost type
            // does, so they are copied, although Unity serializes neither.
            if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            if (t.Assembly == engineAssembly) return true;
            return t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t);
        }

        static object Copy(object v, Dictionary<Object, Object> map, bool engine)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var c) ? c : o;
                case string _: return v;
                case Array a:
                    var arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) arr.SetValue(Copy(a.GetValue(i), map, engine), i);
                    return arr;
                case IList l when v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    var list = (IList)Activator.CreateInstance(v.GetType());
                    foreach (var e in l) list.Add(Copy(e, map, engine));
                    return list;
            }
            var t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || typeof(Delegate).IsAssignableFrom(t)) return v;
            if (t.IsDefined(typeof(SerializableAttribute), false))
            {
                if (t.IsValueType && t.Assembly == engineAssembly) return v;
                // The copy takes the value's runtime type, so a derived object in a base-typed
                // field stays derived, where Unity without SerializeReference rebuilds it as the
                // field's declared type.
                var copy = New(t);
                CopySerializable(v, copy, map);
                return copy;
            }
            return v;
        }

        // A [Serializable] plain class or struct: its serialized fields, deep.
        static void CopySerializable(object src, object dst, Dictionary<Object, Object> map)
        {
            for (var t = src.GetType(); t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (IsSerialized(f) && Serializable(f.FieldType)) f.SetValue(dst, Copy(f.GetValue(src), map, false));
        }
    }
}
