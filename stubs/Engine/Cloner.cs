// Stand-in for the engine: Instantiate. A GameObject hierarchy is cloned with its components'
// serialized field values; references inside the hierarchy point at the clones.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        public static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is ScriptableObject so)
            {
                var copy = (ScriptableObject)Activator.CreateInstance(so.GetType(), true);
                CopyFields(so, copy, new Dictionary<Object, Object>());
                copy.name = so.name + "(Clone)";
                return copy;
            }
            var sourceGo = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            var clone = CreateObjects(sourceGo, map);
            foreach (var pair in map.ToList())
            {
                if (pair.Key is Component c && !(c is Transform)) CopyFields(c, (Component)pair.Value, map);
                if (pair.Key is RectTransform rt) ((RectTransform)pair.Value).sizeDelta = rt.sizeDelta;
            }
            clone.name = sourceGo.name + "(Clone)";
            clone.transform._localPosition = position ?? sourceGo.transform.position;
            clone.transform._localRotation = rotation ?? sourceGo.transform.rotation;
            clone.transform._localScale = sourceGo.transform._localScale;
            if (clone.IsLive && clone.activeInHierarchy) EngineLoop.Activate(clone);
            return original is GameObject ? clone : map[original];
        }

        static GameObject CreateObjects(GameObject source, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name) { tag = source.tag, layer = source.layer };
            go.SetActiveQuiet(source.activeSelf);
            map[source] = go;
            if (source.transform is RectTransform) go.transform.BecomeRect();
            var t = go.transform;
            t._localPosition = source.transform._localPosition;
            t._localRotation = source.transform._localRotation;
            t._localScale = source.transform._localScale;
            map[source.transform] = t;
            foreach (var c in source._components)
            {
                if (c is Transform) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                go.Attach(copy);
                map[c] = copy;
            }
            foreach (Transform child in source.transform)
            {
                var childGo = CreateObjects(child.gameObject, map);
                childGo.transform._parent = t;
                t._children.Add(childGo.transform);
            }
            return go;
        }

        static bool IsEngineType(Type t) => t.Assembly == typeof(Object).Assembly;

        static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || f.IsInitOnly && !IsEngineType(t)) continue;
                    if (IsEngineType(t) || f.IsPublic || f.IsDefined(typeof(SerializeField), false)) yield return f;
                }
        }

        static void CopyFields(object source, object target, Dictionary<Object, Object> map)
        {
            if (source is ISerializationCallbackReceiver before) before.OnBeforeSerialize();
            foreach (var f in SerializedFields(source.GetType()))
            {
                if (!Copyable(f.FieldType)) continue;
                f.SetValue(target, CopyValue(f.GetValue(source), map));
            }
            if (target is ISerializationCallbackReceiver after) after.OnAfterDeserialize();
        }

        /// <summary>
        /// Any type marked serializable passes, Dictionary included, although Unity's serializer
        /// does not copy dictionaries.
        /// </summary>
        static bool Copyable(Type t) =>
            t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || t.IsArray ||
            t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) || t.IsSerializable || IsEngineType(t);

        static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                // A null stays null, also for arrays, lists and serializable classes; Unity's
                // serializer gives the clone an empty array or list, or a new instance, for those.
                case null: return null;
                case Object o: return map.TryGetValue(o, out var clone) ? clone : o;
                case string _: return value;
                case Array a:
                    var array = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) array.SetValue(CopyValue(a.GetValue(i), map), i);
                    return array;
                case IList list when value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    var copy = (IList)Activator.CreateInstance(value.GetType());
                    foreach (var item in list) copy.Add(CopyValue(item, map));
                    return copy;
            }
            var type = value.GetType();
            if (type.IsPrimitive || type.IsEnum || IsEngineType(type)) return value;
            var target = type.IsValueType ? RuntimeHelpers.GetUninitializedObject(type) : Activator.CreateInstance(type, true);
            CopyFields(value, target, map);
            return target;
        }
    }
}
