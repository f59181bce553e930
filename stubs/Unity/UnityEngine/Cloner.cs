// Stand-in for Unity's Instantiate: a new object tree with the same components, their serialized
// values copied and references inside the copied tree pointed at the copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine
{
    static class Cloner
    {
        internal static Transform TransformOf(Object o)
        {
            var go = o as GameObject;
            if (go != null) return go.transform;
            var c = o as Component;
            return c != null ? c.transform : null;
        }

        internal static Object Clone(Object original, Transform parent)
        {
            var source = original as GameObject ?? (original is Component ? ((Component)original).gameObject : null);
            if (source == null)
            {
                var copy = (Object)Activator.CreateInstance(original.GetType(), true);
                CopyFields(original, copy, new Dictionary<Object, Object>());
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            var root = CopyTree(source, map);
            root.name = source.name + "(Clone)";
            foreach (var pair in map.ToList())
                if (pair.Key is Component) CopyFields(pair.Key, pair.Value, map);
            root.isPrefab = true;
            if (parent != null) root.transform.SetParent(parent, false);
            root.isPrefab = false;
            if (root.activeInHierarchy) Engine.Activate(root);
            return original is GameObject ? root : map[original];
        }

        static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name, source.transform is RectTransform);
            go.isPrefab = true;
            go.tag = source.tag;
            go.layer = source.layer;
            if (!source.activeSelf) go.SetActive(false);
            map[source] = go;
            map[source.transform] = go.transform;
            foreach (var c in source.components)
                if (!(c is Transform)) map[c] = Builder.AddUnwoken(go, c.GetType());
            foreach (Transform child in source.transform.children.ToList())
            {
                var copy = CopyTree(child.gameObject, map);
                copy.transform.SetParent(go.transform, false);
                copy.isPrefab = false;
            }
            return go;
        }

        static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            foreach (var f in Builder.SerializedFields(from.GetType()))
            {
                object value;
                if (Copy(f.GetValue(from), f.FieldType, map, out value)) f.SetValue(to, value);
            }
        }

        /// <summary>A serialized value's copy; false for what Unity does not serialize.</summary>
        static bool Copy(object value, Type type, Dictionary<Object, Object> map, out object copy)
        {
            copy = value;
            if (value == null) return !typeof(Delegate).IsAssignableFrom(type) && !type.IsInterface;
            var t = value.GetType();
            var obj = value as Object;
            if (obj != null) { Object mapped; if (map.TryGetValue(obj, out mapped)) copy = mapped; return true; }
            // A struct is kept as it is, so Object references inside it still point into the
            // original tree; Unity remaps those in serialized structs too.
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType) return true;
            var e = value as UnityEventBase;
            if (e != null)
            {
                var ne = (UnityEventBase)Activator.CreateInstance(t, true);
                ne.CopyPersistentFrom(e, o => { Object m; return o != null && map.TryGetValue(o, out m) ? m : o; });
                copy = ne;
                return true;
            }
            var list = value as IList;
            if (list != null && (t.IsArray || t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)))
            {
                var element = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                var items = new List<object>();
                foreach (var item in list) { object c; Copy(item, element, map, out c); items.Add(c); }
                copy = Builder.MakeList(t, items);
                return true;
            }
            if (t.IsDefined(typeof(SerializableAttribute), false) && t.GetConstructor(Type.EmptyTypes) != null && !(value is IEnumerable))
            {
                var n = Activator.CreateInstance(t);
                CopyFields(value, n, map);
                copy = n;
                return true;
            }
            return false;
        }
    }
}
