// Stand-in for the Unity engine (UnityEngine): GameObject, the holder of components in the scene hierarchy, with activation (SetActive) driving the components' lifecycle. Draws nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal SceneManagement.SceneData scene;
        internal bool beingDestroyed;
        internal bool active = true;

        public GameObject(string name) : this(name, true)
        {
        }

        /// <summary>withTransform false makes a bare object for Instantiate, which adds the components itself.</summary>
        internal GameObject(string name, bool withTransform)
        {
            this.name = name;
            scene = EngineHost.SceneForNewObject();
            EngineHost.Register(this);
            if (withTransform)
            {
                Transform t = new Transform();
                t.gameObject = this;
                components.Add(t);
            }
        }

        public Transform transform
        {
            get { return (Transform)components[0]; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        /// <summary>
        /// Any int is kept as the layer here; Unity logs an error for a layer outside 0 to 31 and
        /// does not set it.
        /// </summary>
        public int layer { get; set; }

        public bool activeSelf
        {
            get { return active; }
        }

        public bool activeInHierarchy
        {
            get
            {
                if (!active || beingDestroyed || isDestroyed)
                    return false;
                Transform p = transform.parent;
                return p == null || p.gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (active == value || isDestroyed)
                return;
            active = value;
            RefreshActiveTree();
        }

        /// <summary>Brings the lifecycle of every component below here in line with the activation state.</summary>
        internal void RefreshActiveTree()
        {
            if (isDestroyed)
                return;
            foreach (Component c in components.ToArray())
                if (c is MonoBehaviour mb)
                    mb.UpdateActiveState();
                else if (c is Animator animator)
                    animator.RefreshActive();
            if (isDestroyed)
                return;
            foreach (Transform child in transform.children.ToArray())
                child.gameObject.RefreshActiveTree();
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        internal Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
                return ReplaceTransform(type);
            // Only the first type named in each RequireComponent is added here; Unity also adds
            // the second and third types the attribute can name.
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (req.m_Type0 != null && GetComponent(req.m_Type0) == null)
                    AddComponent(req.m_Type0);
            Component c = (Component)Activator.CreateInstance(type, true);
            Cloner.FillSerializedDefaults(c);
            AttachComponent(c);
            return c;
        }

        internal void AttachComponent(Component c)
        {
            c.gameObject = this;
            components.Add(c);
            if (c is MonoBehaviour mb)
            {
                EngineHost.Register(mb);
                mb.UpdateActiveState();
            }
        }

        /// <summary>Adding a RectTransform replaces the plain Transform, keeping its place in the hierarchy.</summary>
        private Transform ReplaceTransform(Type type)
        {
            Transform old = transform;
            if (type.IsAssignableFrom(old.GetType()))
                return old;
            Transform t = (Transform)Activator.CreateInstance(type, true);
            t.gameObject = this;
            t.TakePlaceOf(old);
            old.isDestroyed = true;
            components[0] = t;
            return t;
        }

        internal Component GetComponent(Type type)
        {
            foreach (Component c in components)
                if (!c.isDestroyed && type.IsInstanceOfType(c))
                    return c;
            return null;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
                if (!c.isDestroyed && c is T t)
                    return t;
            return default(T);
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            if (!includeInactive && !activeInHierarchy)
                return default(T);
            T found = GetComponent<T>();
            if (found != null)
                return found;
            foreach (Transform child in transform.children)
            {
                found = child.gameObject.GetComponentInChildren<T>(includeInactive);
                if (found != null)
                    return found;
            }
            return default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> list = new List<T>();
            CollectInChildren(list, includeInactive);
            return list.ToArray();
        }

        private void CollectInChildren<T>(List<T> list, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy)
                return;
            foreach (Component c in components)
                if (!c.isDestroyed && c is T t)
                    list.Add(t);
            foreach (Transform child in transform.children)
                child.gameObject.CollectInChildren(list, includeInactive);
        }

        internal T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                if (!t.gameObject.activeInHierarchy)
                    continue;
                T found = t.gameObject.GetComponent<T>();
                if (found != null)
                    return found;
            }
            return default(T);
        }

        /// <summary>Puts this object and all below it in the scene (a child joins its new parent's scene).</summary>
        internal void SetSceneOfTree(SceneManagement.SceneData value)
        {
            scene = value;
            foreach (Transform child in transform.children)
                child.gameObject.SetSceneOfTree(value);
        }

        /// <summary>This object and all below it, parents before children.</summary>
        internal void CollectTree(List<GameObject> list)
        {
            list.Add(this);
            foreach (Transform child in transform.children)
                child.gameObject.CollectTree(list);
        }
    }
}
