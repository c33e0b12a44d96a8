// Stand-in for UnityEngine: Instantiate's deep copy and the serializer's rules for which fields it keeps.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static readonly Assembly stubs = typeof(Object).Assembly;

        internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
        {
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (Object.IsNull(source)) throw new ArgumentException("The Object you want to instantiate is null.");
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject clone = null;
            Engine.Build(() =>
            {
                clone = CloneTree(source, null, map);
                foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map))
                    if (pair.Key is Component c && !(c is Transform)) CopyFields(c, pair.Value, c.GetType(), map);
                clone.name = source.name + "(Clone)";
                clone.transform.position = position ?? source.transform.position;
                clone.transform.rotation = rotation ?? source.transform.rotation;
                clone.transform.localScale = source.transform.localScale;
            });
            return original is Component ? (Object)map[original] : clone;
        }

        private static GameObject CloneTree(GameObject source, Transform parent, Dictionary<object, object> map)
        {
            GameObject go = new GameObject(source.name) { layer = source.layer, tag = source.tag };
            map[source] = go;
            map[source.transform] = go.transform;
            if (!source.activeSelf) go.SetActive(false);
            if (parent != null) go.transform.parent = parent;
            go.transform.localPosition = source.transform.localPosition;
            go.transform.localRotation = source.transform.localRotation;
            go.transform.localScale = source.transform.localScale;
            foreach (Component c in source.components)
            {
                if (c is Transform || c.destroyed) continue;
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                go.Attach(copy);
                if (c is Behaviour b) ((Behaviour)copy).enabled = b.enabled;
                map[c] = copy;
                Engine.ComponentAdded(copy);
            }
            foreach (Transform child in source.transform.children.ToArray()) CloneTree(child.gameObject, go.transform, map);
            return go;
        }

        private static bool IsCore(Type t)
        {
            return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(object);
        }

        /// <summary>Whether the serializer keeps this field: every field of a stand-in's own state, and the
        /// game's public or [SerializeField] fields of serializable types.</summary>
        private static bool Kept(FieldInfo f)
        {
            if (f.IsStatic || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute))) return false;
            if (typeof(Delegate).IsAssignableFrom(f.FieldType) || Foreign(f.FieldType)) return false;
            if (f.DeclaringType.Assembly == stubs) return true;
            if (f.IsDefined(typeof(CompilerGeneratedAttribute)) || f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField)))) return false;
            return Serializable(f.FieldType);
        }

        private static bool Foreign(Type t)
        {
            string asm = t.Assembly.GetName().Name;
            return asm.StartsWith("Aether") || (t.IsArray && Foreign(t.GetElementType()));
        }

        private static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            // Arrays and lists are tested only through their element type, so int[][] or
            // List<List<int>> count as kept here, while Unity's serializer drops jagged arrays and
            // nested lists.
            if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            if (t.Assembly == stubs && t.IsValueType) return true;
            return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsInterface && !t.IsAbstract && t.Assembly != typeof(object).Assembly;
        }

        private static void CopyFields(object from, object to, Type type, Dictionary<object, object> map)
        {
            for (Type t = type; t != null && !IsCore(t); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(Flags))
                    if (Kept(f)) f.SetValue(to, Copy(f.GetValue(from), map));
        }

        private static object Copy(object value, Dictionary<object, object> map)
        {
            if (value == null) return null;
            Type t = value.GetType();
            if (value is Object o) return map.TryGetValue(o, out object mapped) ? mapped : o;
            if (t.IsPrimitive || t.IsEnum || value is string || value is Type) return value;
            if (map.TryGetValue(value, out object done)) return done;
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), array.Length);
                map[value] = copy;
                for (int i = 0; i < array.Length; i++) copy.SetValue(Copy(array.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList copy = (IList)Activator.CreateInstance(t);
                map[value] = copy;
                foreach (object item in list) copy.Add(Copy(item, map));
                return copy;
            }
            if (t.IsValueType && t.Assembly != stubs && !t.IsDefined(typeof(SerializableAttribute), false)) return value;
            object clone = RuntimeHelpers.GetUninitializedObject(t);
            // The map makes a plain object that two fields share stay shared in the clone. Unity's
            // serializer writes such [Serializable] class values inline, so each field there would
            // get its own copy.
            if (!t.IsValueType) map[value] = clone;
            // Every instance field except delegates is copied, private and [NonSerialized] ones
            // too. Unity copies the fields of a nested [Serializable] class under the same public
            // or [SerializeField] rules it applies to components.
            for (Type bt = t; bt != null && bt != typeof(object) && bt != typeof(ValueType); bt = bt.BaseType)
                foreach (FieldInfo f in bt.GetFields(Flags))
                    if (!f.IsStatic && !typeof(Delegate).IsAssignableFrom(f.FieldType)) f.SetValue(clone, Copy(f.GetValue(value), map));
            return clone;
        }

        /// <summary>AddComponent leaves no serialized class, array or list field null, as Unity's serializer;
        /// the fields of a [Serializable] class it makes are filled the same way (Tags.tags is an empty
        /// list, not null), down to the serializer's depth limit.</summary>
        internal static void FillEmptySerialized(Component c)
        {
            FillEmpty(c, c.GetType(), 0);
        }

        private static void FillEmpty(object o, Type type, int depth)
        {
            for (Type t = type; t != null && !IsCore(t); t = t.BaseType)
            {
                if (t.Assembly == stubs) continue;
                foreach (FieldInfo f in t.GetFields(Flags))
                {
                    if (!Kept(f) || f.GetValue(o) != null) continue;
                    Type ft = f.FieldType;
                    if (ft.IsArray) f.SetValue(o, Array.CreateInstance(ft.GetElementType(), 0));
                    else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(o, Activator.CreateInstance(ft));
                    else if (ft.IsClass && ft != typeof(string) && !typeof(Object).IsAssignableFrom(ft) && ft.GetConstructor(Type.EmptyTypes) != null)
                    {
                        object made = Activator.CreateInstance(ft);
                        if (depth < 7) FillEmpty(made, ft, depth + 1);
                        f.SetValue(o, made);
                    }
                }
            }
        }
    }
}
