// Stand-in engine internals (not a Unity type): Object.Instantiate. A GameObject is copied with its children
// and components; each copied component is a new instance (constructor runs) whose serialized fields
// (public or [SerializeField], not [NonSerialized], static, readonly or const) are copied from the original.
// Object references into the copied hierarchy point at the copies; arrays, List<T> and [Serializable] classes
// are deep-copied; fields Unity would not serialize stay as the constructor left them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        private const int MaxDepth = 10;

        internal static Object Instantiate(Object original, Transform parent, Vector3? position, Quaternion? rotation)
        {
            if (!original) throw new ArgumentException("Instantiate: nothing to copy (null or destroyed).");
            GameObject go = original as GameObject;
            if (go == null && original is Component) go = ((Component)original).gameObject;
            if (go == null)
            {
                Object asset = original.CloneAsset();
                asset.name = original.name + "(Clone)";
                return asset;
            }

            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
            GameObject copy = CopyTree(go, map, pairs);
            foreach (KeyValuePair<Component, Component> p in pairs)
                CopyComponent(p.Key, p.Value, map);
            copy.name = go.name + "(Clone)";

            World.AddRoot(copy);
            Transform t = copy.transform;
            if (parent != null) t.SetParentCore(parent, false);
            if (position.HasValue)
            {
                t.position = position.Value;
                t.rotation = rotation.Value;
            }
            else if (parent == null)
            {
                t.position = go.transform.position;
                t.rotation = go.transform.rotation;
            }
            Lifecycle.ChangeActivation(copy, () => { });
            return map[original];
        }

        private static GameObject CopyTree(GameObject original, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            GameObject copy = new GameObject(original.name, original.transform.GetType(), original.activeSelf);
            copy.tag = original.tag;
            copy.layer = original.layer;
            copy.transform.CopyLocalPose(original.transform);
            map[original] = copy;
            map[original.transform] = copy.transform;
            pairs.Add(new KeyValuePair<Component, Component>(original.transform, copy.transform));
            foreach (Component c in original.m_Components)
            {
                if (c is Transform || !c.IsAlive) continue;
                Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.AttachComponent(cc);
                map[c] = cc;
                pairs.Add(new KeyValuePair<Component, Component>(c, cc));
            }
            foreach (Transform child in original.transform.Children)
            {
                GameObject childCopy = CopyTree(child.gameObject, map, pairs);
                childCopy.transform.SetParentCore(copy.transform, false);
            }
            return copy;
        }

        private static void CopyComponent(Component original, Component copy, Dictionary<Object, Object> map)
        {
            Behaviour b = original as Behaviour;
            if (b != null) ((Behaviour)copy).EnabledFlag = b.EnabledFlag;
            for (Type t = original.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                CopyFields(t, original, copy, map, 0);
        }

        private static void CopyFields(Type type, object original, object copy, Dictionary<Object, Object> map, int depth)
        {
            foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
                object value;
                if (TryCopy(f.GetValue(original), f.FieldType, map, depth, out value))
                    f.SetValue(copy, value);
            }
        }

        // The copy of one serialized value of the declared type; false when Unity would not serialize it.
        private static bool TryCopy(object value, Type type, Dictionary<Object, Object> map, int depth, out object result)
        {
            result = null;
            if (depth > MaxDepth) return false;
            if (typeof(Object).IsAssignableFrom(type))
            {
                Object mapped;
                result = value != null && map.TryGetValue((Object)value, out mapped) ? mapped : value;
                return true;
            }
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal))
            {
                result = value;
                return true;
            }
            if (type.IsArray)
            {
                // Only multidimensional arrays are refused here: an array of arrays, or a list of
                // lists, is copied through the element recursion, whereas Unity serializes no
                // nested containers and leaves such a field as the constructor set it.
                if (type.GetArrayRank() != 1) return false;
                Type element = type.GetElementType();
                // A null array stays null in the copy, as does a null List<T> below, unlike Unity,
                // where such a serialized field comes out of Instantiate as an empty one.
                if (value == null) return true;
                Array source = (Array)value;
                Array array = Array.CreateInstance(element, source.Length);
                for (int i = 0; i < source.Length; i++)
                {
                    object item;
                    if (!TryCopy(source.GetValue(i), element, map, depth + 1, out item)) return false;
                    array.SetValue(item, i);
                }
                result = array;
                return true;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type element = type.GetGenericArguments()[0];
                if (value == null) return true;
                IList list = (IList)Activator.CreateInstance(type);
                foreach (object o in (IList)value)
                {
                    object item;
                    if (!TryCopy(o, element, map, depth + 1, out item)) return false;
                    list.Add(item);
                }
                result = list;
                return true;
            }
            bool userSerializable = type.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(type)
                && (type.Namespace == null || !type.Namespace.StartsWith("System"));
            if (type.IsValueType)
            {
                if (userSerializable)
                {
                    result = RuntimeHelpers.GetObjectValue(value); // a fresh box
                    CopyFields(type, value, result, map, depth + 1);
                    return true;
                }
                result = value;
                return type.Namespace != null && type.Namespace.StartsWith("UnityEngine");
            }
            if (!userSerializable || type.IsAbstract) return false;
            // A null field of a [Serializable] class stays null, whereas Unity's Instantiate gives
            // the copy a new instance of that class with its default values.
            if (value == null) return true;
            result = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(type, true)
                : RuntimeHelpers.GetUninitializedObject(type);
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                CopyFields(t, value, result, map, depth + 1);
            return true;
        }
    }
}
