// Stand-in for the Unity engine (Object.Instantiate): copies a GameObject tree and its serialized fields, remapping references into the copy.
#pragma warning disable SYSLIB0050 // NotSerialized / Serializable flags are what Unity reads
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Events;
using UnityStandIn;

namespace UnityEngine
{
    // Like Unity, copies the fields Unity serializes: public or [SerializeField], not [NonSerialized]/readonly/delegates,
    // of types Unity can serialize (primitives, strings, enums, structs, UnityEngine.Object references, arrays and Lists, [Serializable] classes, UnityEvents).
    // Other fields keep the value the copy's constructor gave them.
    internal static class Cloner
    {
        internal static T Clone<T>(T original, Transform parent, Vector3? position) where T : Object
        {
            var source = original as GameObject ?? (original as Component)?.gameObject;
            // Anything other than a GameObject or Component throws here, unlike Unity, which also
            // instantiates assets such as ScriptableObjects and materials.
            if (original == null || source == null) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject root;
            Engine.suppress++;
            try
            {
                root = CopyTree(source, map);
                root.name = source.name + "(Clone)";
                foreach (var pair in map)
                    if (pair.Key is Component c) CopyFields(c, pair.Value, map, 0);
                if (parent != null) root.transform.SetParent(parent, false);
                else root.transform.position = position ?? source.transform.position;
            }
            finally { Engine.suppress--; }
            Engine.Refresh(root);
            return (T)map[original];
        }

        static GameObject CopyTree(GameObject src, Dictionary<object, object> map)
        {
            var go = new GameObject(src.name) { tag = src.tag, activeSelf = src.activeSelf };
            map[src] = go;
            foreach (var c in src.components)
                map[c] = c is Transform ? (c is RectTransform ? go.AddComponent(typeof(RectTransform)) : go.transform) : go.AddRaw(c.GetType(), false);
            foreach (var child in src.transform.children)
            {
                var copy = CopyTree(child.gameObject, map);
                copy.transform._parent = go.transform;
                go.transform.children.Add(copy.transform);
            }
            return go;
        }

        static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth)
        {
            for (var t = src.GetType(); t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || f.IsInitOnly || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
                    if (TryCopy(f.GetValue(src), map, depth, out var value)) f.SetValue(dst, value);
                }
        }

        static bool TryCopy(object value, Dictionary<object, object> map, int depth, out object result)
        {
            result = value;
            switch (value)
            {
                case null: return true;
                case Object o: result = map.TryGetValue(o, out var m) ? m : o; return true;
                case string: case ValueType: return true;
                case UnityEventBase e: result = e.CloneWith(d => d.Target is Object o && map.TryGetValue(o, out var to) ? Delegate.CreateDelegate(d.GetType(), to, d.Method) : d); return true;
                case Array a when a.Rank == 1:
                    var array = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) array.SetValue(TryCopy(a.GetValue(i), map, depth, out var item) ? item : a.GetValue(i), i);
                    result = array;
                    return true;
                case IList list when value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    var copy = (IList)Activator.CreateInstance(value.GetType());
                    foreach (var x in list) copy.Add(TryCopy(x, map, depth, out var item) ? item : x);
                    result = copy;
                    return true;
            }
            var type = value.GetType();
            // Nested [Serializable] objects stop being copied at depth 7 here, where Unity's
            // serialization limit is 10 levels; a field past that depth keeps its constructor
            // value.
            if ((type.Attributes & TypeAttributes.Serializable) == 0 || depth >= 7 || (type.Namespace ?? "").StartsWith("System")) return false;
            result = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
                ? Activator.CreateInstance(type, true) : RuntimeHelpers.GetUninitializedObject(type);
            CopyFields(value, result, map, depth + 1);
            return true;
        }
    }
}
