// Stand-in for the Unity engine (UnityEngine): how Object.Instantiate copies objects. A GameObject is cloned with its whole hierarchy; each component's serialized fields (public or [SerializeField], as Unity copies them; every field of the stand-in engine types except [NonSerialized] ones) are copied, and references to objects inside the original hierarchy point to their counterparts in the clone.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        private const BindingFlags InstanceFields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static Object Instantiate(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if (!original)
                throw new ArgumentException("The Object you want to instantiate is null.");
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
                map[original] = copy;
                CopyFields(original, copy, map);
                copy.name = original.name + "(Clone)";
                if (copy is ScriptableObject so)
                    so.SendCreated();
                return copy;
            }

            List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
            GameObject root = CloneTree(source, map, pairs);
            root.name = source.name + "(Clone)";
            foreach (KeyValuePair<Component, Component> pair in pairs)
                CopyFields(pair.Key, pair.Value, map);

            Transform t = root.transform, st = source.transform;
            if (parent != null)
            {
                t.m_parent = parent;
                parent.children.Add(t);
                root.SetSceneOfTree(parent.gameObject.scene);
            }
            if (position.HasValue)
            {
                t.position = position.Value;
                t.rotation = rotation.Value;
            }
            else if (parent == null || worldPositionStays)
            {
                t.position = st.position;
                t.rotation = st.rotation;
            }
            root.RefreshActiveTree();
            return map[original] as Object;
        }

        /// <summary>Makes the clone's objects and components (no lifecycle yet), recording source-to-clone pairs.</summary>
        private static GameObject CloneTree(GameObject source, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            GameObject clone = new GameObject(source.name, false);
            clone.active = source.activeSelf;
            clone.layer = source.layer;
            map[source] = clone;
            foreach (Component c in source.components)
            {
                if (c.isDestroyed)
                    continue;
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.gameObject = clone;
                clone.components.Add(copy);
                map[c] = copy;
                pairs.Add(new KeyValuePair<Component, Component>(c, copy));
                if (c is Behaviour b)
                    ((Behaviour)copy).isEnabled = b.isEnabled;
                if (c is Transform ct)
                {
                    Transform t = (Transform)copy;
                    t.localPosition = ct.localPosition;
                    t.localRotation = ct.localRotation;
                    t.localScale = ct.localScale;
                }
                if (copy is MonoBehaviour mb)
                    EngineHost.Register(mb);
            }
            foreach (Transform child in source.transform.children)
            {
                GameObject childClone = CloneTree(child.gameObject, map, pairs);
                childClone.transform.m_parent = clone.transform;
                clone.transform.children.Add(childClone.transform);
            }
            return clone;
        }

        /// <summary>Copies the fields declared below the engine's own base classes.</summary>
        private static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            for (Type t = from.GetType(); t != null && !IsEngineBase(t); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(InstanceFields))
                    if (IsCopied(f))
                        f.SetValue(to, CopyValue(f.GetValue(from), map));
        }

        /// <summary>
        /// As Unity's serializer does for a new component: a serialized field of the game's own
        /// left null gets an empty string, array or list, or a new instance of its [Serializable]
        /// class (filled the same way, to Unity's depth limit).
        /// </summary>
        internal static void FillSerializedDefaults(object obj, int depth = 0)
        {
            for (Type t = obj.GetType(); t != null && !IsEngineBase(t) && !IsEngineType(t); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(InstanceFields))
                {
                    if (!IsCopied(f) || f.GetValue(obj) != null || typeof(Object).IsAssignableFrom(f.FieldType))
                        continue;
                    Type ft = f.FieldType;
                    if (ft == typeof(string))
                        f.SetValue(obj, "");
                    else if (ft.IsArray)
                        f.SetValue(obj, Array.CreateInstance(ft.GetElementType(), 0));
                    else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
                        f.SetValue(obj, Activator.CreateInstance(ft));
                    else if (depth < 7 && !ft.IsValueType && HasParameterlessConstructor(ft))
                    {
                        object value = Activator.CreateInstance(ft, true);
                        FillSerializedDefaults(value, depth + 1);
                        f.SetValue(obj, value);
                    }
                }
            }
        }

        private static bool HasParameterlessConstructor(Type t)
        {
            return t.GetConstructor(InstanceFields, null, Type.EmptyTypes, null) != null;
        }

        private static bool IsEngineBase(Type t)
        {
            return t == typeof(object) || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour)
                || t == typeof(MonoBehaviour) || t == typeof(Transform) || t == typeof(ScriptableObject) || t == typeof(ValueType);
        }

        /// <summary>The stand-in engine types keep their state in fields of any kind; the game's types follow Unity's serialization.</summary>
        private static bool IsCopied(FieldInfo f)
        {
            if (f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(f.FieldType))
                return false;
            if (IsEngineType(f.DeclaringType))
                return true;
            return !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && IsSerializableType(f.FieldType);
        }

        private static bool IsEngineType(Type t)
        {
            string ns = t.Namespace ?? "";
            return ns == "UnityEngine" || ns.StartsWith("UnityEngine.") || ns == "TMPro";
        }

        private static bool IsSerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
                return true;
            // The check recurses, so an array or list of arrays or lists counts as serializable
            // here; Unity's serializer does not serialize such nested collections.
            if (t.IsArray)
                return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                return IsSerializableType(t.GetGenericArguments()[0]);
            if (t.IsAbstract || t.IsInterface)
                return false;
            return IsSerializableClass(t);
        }

        /// <summary>An engine value type or class, or a [Serializable] one of the game's own: copied field by field.</summary>
        private static bool IsSerializableClass(Type t)
        {
            return IsEngineType(t) || (t.IsSerializable && !(t.Namespace ?? "").StartsWith("System"));
        }

        private static object CopyValue(object value, Dictionary<object, object> map)
        {
            // A null value stays null in the clone here. For the game's own fields, Unity's
            // serializer does not keep null for strings, arrays, lists or custom serializable
            // classes, so it gives the clone an empty string, an empty collection or a new
            // instance instead.
            if (value == null)
                return null;
            Type t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || value is string || value is Delegate || value is Type)
                return value;
            if (value is Object o)
                return map.TryGetValue(o, out object mapped) ? mapped : o;
            // The map makes two fields that shared one plain serializable object share one copy in
            // the clone. Unity copies such non-Object classes by value, so each field would get
            // its own separate instance.
            if (!t.IsValueType && map.TryGetValue(value, out object done))
                return done;
            if (value is Array array)
            {
                if (array.Rank != 1)
                    return array.Clone();
                Array copy = Array.CreateInstance(t.GetElementType(), array.Length);
                map[value] = copy;
                for (int i = 0; i < array.Length; i++)
                    copy.SetValue(CopyValue(array.GetValue(i), map), i);
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList copy = (IList)Activator.CreateInstance(t);
                map[value] = copy;
                foreach (object item in (IList)value)
                    copy.Add(CopyValue(item, map));
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Dictionary<,>))
                return Activator.CreateInstance(t, value);
            if (IsSerializableClass(t))
            {
                if (t.IsValueType && t.Namespace == "UnityEngine")
                    return value;
                object copy = t.IsValueType || !HasParameterlessConstructor(t)
                    ? RuntimeHelpers.GetUninitializedObject(t)
                    : Activator.CreateInstance(t, true);
                if (!t.IsValueType)
                    map[value] = copy;
                CopyFields(value, copy, map);
                return copy;
            }
            return value;
        }
    }
}
