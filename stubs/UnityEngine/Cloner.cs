// Stand-in for Unity's Instantiate: copies a hierarchy and its serialized fields as Unity does (headless engine, see DESIGN.md).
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
        private static readonly object Skip = new object();
        private static readonly Dictionary<Type, FieldInfo[]> s_fields = new Dictionary<Type, FieldInfo[]>();

        internal static Object Instantiate(Object original, Transform parent, bool worldPositionStays)
        {
            if (original == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            if (original is ScriptableObject)
            {
                Object so = (Object)Activator.CreateInstance(original.GetType(), true);
                CopyFields(original, so, new Dictionary<Object, Object>());
                so.name = original.name + "(Clone)";
                return so;
            }
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                // A shallow copy: reference-typed fields stay shared with the original, whereas
                // Unity makes a full copy of the asset.
                Object asset = (Object)MemberwiseCloneOf(original);
                asset.name = original.name + "(Clone)";
                return asset;
            }
            var map = new Dictionary<Object, Object>();
            GameObject root = null;
            List<GameObject> created = Engine.Stage(() =>
            {
                root = CreateTree(source, map);
                foreach (var pair in map.Where(p => p.Key is Component).ToArray())
                {
                    CopyFields(pair.Key, pair.Value, map);
                }
                root.m_name = source.m_name + "(Clone)";
                if (parent != null)
                {
                    root.transform.SetParent(parent, worldPositionStays);
                }
            });
            Engine.Activate(created);
            return original is GameObject ? root : map[original];
        }

        private static object MemberwiseCloneOf(object o)
        {
            return typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(o, null);
        }

        private static GameObject CreateTree(GameObject source, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.m_name) { tag = source.tag, layer = source.layer, m_activeSelf = source.m_activeSelf };
            map[source] = go;
            foreach (Component c in source.m_components)
            {
                map[c] = c is Transform ? go.AddComponent(c.GetType()) : AddRaw(go, c.GetType());
            }
            foreach (Transform child in source.transform.m_children)
            {
                CreateTree(child.gameObject, map).transform.SetParent(go.transform, false);
            }
            return go;
        }

        private static Component AddRaw(GameObject go, Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            go.Attach(c);
            return c;
        }

        // Unity's serialized fields: public or [SerializeField], not [NonSerialized], static, readonly or const; through base classes.
        internal static FieldInfo[] SerializedFields(Type type)
        {
            if (!s_fields.TryGetValue(type, out FieldInfo[] fields))
            {
                var list = new List<FieldInfo>();
                for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                {
                    list.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(f => (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsNotSerialized && !f.IsInitOnly
                            && !typeof(Delegate).IsAssignableFrom(f.FieldType)));
                }
                s_fields[type] = fields = list.ToArray();
            }
            return fields;
        }

        private static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth = 0)
        {
            foreach (FieldInfo f in SerializedFields(from.GetType()))
            {
                object value = Copy(f.GetValue(from), map, depth);
                if (value != Skip)
                {
                    f.SetValue(to, value);
                }
            }
        }

        // A copy of a serialized value: Objects in the copied hierarchy become their copies, containers and [Serializable] classes are copied deeply.
        private static object Copy(object value, Dictionary<Object, Object> map, int depth)
        {
            // A null field stays null in the copy; Unity's serializer turns null arrays, lists and
            // [Serializable] class fields into empty ones.
            if (value == null || value is string || value.GetType().IsValueType)
            {
                return value;
            }
            if (value is Object o)
            {
                return map.TryGetValue(o, out Object copy) ? copy : o;
            }
            if (depth > 10)
            {
                return Skip;
            }
            Type type = value.GetType();
            if (value is Delegate d)
            {
                return Delegate.Combine(d.GetInvocationList()
                    .Select(x => x.Target is Object t && map.TryGetValue(t, out Object c) ? Delegate.CreateDelegate(x.GetType(), c, x.Method) : x)
                    .ToArray());
            }
            if (value is Array array)
            {
                Array result = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    result.SetValue(Keep(array.GetValue(i), map, depth), i);
                }
                return result;
            }
            // Dictionaries are copied entry by entry here, but Unity does not serialize
            // dictionaries, so a Unity clone would not carry these entries.
            if (value is IDictionary dict)
            {
                var result = (IDictionary)Activator.CreateInstance(type);
                foreach (DictionaryEntry e in dict)
                {
                    result[Keep(e.Key, map, depth)] = Keep(e.Value, map, depth);
                }
                return result;
            }
            if (value is IList list && type.IsGenericType)
            {
                var result = (IList)Activator.CreateInstance(type);
                foreach (object item in list)
                {
                    result.Add(Keep(item, map, depth));
                }
                return result;
            }
            if ((type.Attributes & TypeAttributes.Serializable) != 0)
            {
                object result = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
                    ? Activator.CreateInstance(type, true)
                    : RuntimeHelpers.GetUninitializedObject(type);
                CopyFields(value, result, map, depth + 1);
                return result;
            }
            return Skip;
        }

        // Inside a container a value that can't be copied stays the same object.
        private static object Keep(object value, Dictionary<Object, Object> map, int depth)
        {
            object copy = Copy(value, map, depth + 1);
            return copy == Skip ? value : copy;
        }
    }
}
