// Stand-in only, not a Unity API: Instantiate's deep copy. Serialized fields are copied, references inside the copy point at the copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    public static partial class Engine
    {
        private const BindingFlags InstanceFields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static Object CloneAsset(Object original)
        {
            Object copy = original.ShallowCopy();
            copy.destroyed = false;
            copy.destroyPending = false;
            return copy;
        }

        internal static GameObject CloneHierarchy(GameObject source, Dictionary<Object, Object> map)
        {
            var pairs = new List<(Component from, Component to)>();
            GameObject copy = CloneNode(source, map, pairs);
            foreach (var (from, to) in pairs)
            {
                CopyFields(from, to, map);
            }
            return copy;
        }

        private static GameObject CloneNode(GameObject source, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            var copy = new GameObject(source.name, false)
            {
                layer = source.layer,
                tag = source.tag,
                activeSelfValue = source.activeSelfValue
            };
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.transform.CopyFrom(source.transform);
            var rect = (RectTransform)copy.transform;
            var sourceRect = (RectTransform)source.transform;
            rect.anchorMin = sourceRect.anchorMin;
            rect.anchorMax = sourceRect.anchorMax;
            rect.pivot = sourceRect.pivot;
            rect.sizeDelta = sourceRect.sizeDelta;
            foreach (Component component in source.components)
            {
                if (component is Transform || component.destroyed)
                {
                    continue;
                }
                var clone = (Component)Activator.CreateInstance(component.GetType(), true);
                copy.AddComponentRaw(clone);
                map[component] = clone;
                pairs.Add((component, clone));
            }
            foreach (Transform child in source.transform.childList)
            {
                GameObject childCopy = CloneNode(child.gameObject, map, pairs);
                UnregisterRoot(childCopy);
                childCopy.transform.parentValue = copy.transform;
                copy.transform.childList.Add(childCopy.transform);
            }
            return copy;
        }

        private static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            if (from is Behaviour fromBehaviour)
            {
                ((Behaviour)to).enabledValue = fromBehaviour.enabledValue;
            }
            for (Type t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                bool standIn = t.Assembly == typeof(Engine).Assembly;
                foreach (FieldInfo field in t.GetFields(InstanceFields))
                {
                    if (IsSerialized(field, standIn))
                    {
                        field.SetValue(to, CloneValue(field.GetValue(from), map));
                    }
                }
            }
        }

        /// <summary>What Unity's serializer keeps: public or [SerializeField] fields of serializable types; all state of the stand-in's own components.</summary>
        private static bool IsSerialized(FieldInfo field, bool standIn)
        {
            if (field.IsDefined(typeof(NonSerializedAttribute)))
            {
                return false;
            }
            if (standIn)
            {
                return true;
            }
            if (!field.IsPublic && !field.IsDefined(typeof(SerializeField)))
            {
                return false;
            }
            Type type = field.FieldType;
            if (typeof(Delegate).IsAssignableFrom(type) || type.IsPointer)
            {
                return false;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() != typeof(List<>))
            {
                return false;
            }
            return !type.IsInterface;
        }

        private static object CloneValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                // A null field stays null in the copy. Unity's serializer keeps no nulls for
                // arrays, Lists or serializable classes, so in Unity the clone gets an empty or
                // newly made one there.
                case null:
                    return null;
                case Object unityObject:
                    return map.TryGetValue(unityObject, out Object mapped) ? mapped : unityObject;
                case UnityEventBase unityEvent:
                    var freshEvent = (UnityEventBase)Activator.CreateInstance(unityEvent.GetType());
                    foreach (var (target, method, argument) in unityEvent.persistentCalls)
                    {
                        freshEvent.persistentCalls.Add(((Object)CloneValue(target, map), method, argument));
                    }
                    return freshEvent;
                case string _:
                    return value;
            }
            Type type = value.GetType();
            if (type.IsValueType)
            {
                // A struct is copied whole, so any List, array or class inside it stays shared
                // with the original. Any Object reference inside it keeps pointing at the original
                // hierarchy, while Unity copies and remaps those inside serialized structs as
                // well.
                return value;
            }
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    copy.SetValue(CloneValue(array.GetValue(i), map), i);
                }
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var copy = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value)
                {
                    copy.Add(CloneValue(item, map));
                }
                return copy;
            }
            if (type.IsDefined(typeof(SerializableAttribute)) && type.Namespace?.StartsWith("System") != true && type.GetConstructor(System.Type.EmptyTypes) != null)
            {
                object copy = Activator.CreateInstance(type);
                for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                {
                    foreach (FieldInfo field in t.GetFields(InstanceFields))
                    {
                        if (IsSerialized(field, false))
                        {
                            field.SetValue(copy, CloneValue(field.GetValue(value), map));
                        }
                    }
                }
                return copy;
            }
            // Any other value, such as a serializable class with no public parameterless
            // constructor, is shared by reference between the original and the copy. Unity
            // serializes such classes by value, so each clone gets its own instance.
            return value;
        }
    }
}
