// Stand-in for Unity's GameObject: a named node with a Transform and components, activation with
// OnEnable/OnDisable through the hierarchy, component lookups (interfaces too) and GameObject.Find.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        private Transform m_Transform;
        private bool m_ActiveSelf = true;
        internal bool m_DontDestroyOnLoad;
        internal bool m_IsAssetRoot;

        /// <summary>
        /// Unity names a GameObject built this way "New Game Object", but this stub names it
        /// "GameObject".
        /// </summary>
        public GameObject() : this("GameObject")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            tag = "Untagged";
            Init(typeof(Transform));
            World.AddRoot(this);
        }

        // Clone constructor: no scene registration, the Cloner places it.
        internal GameObject(string name, Type transformType, bool activeSelf)
        {
            this.name = name;
            tag = "Untagged";
            m_ActiveSelf = activeSelf;
            Init(transformType);
        }

        private void Init(Type transformType)
        {
            m_Transform = (Transform)Activator.CreateInstance(transformType, true);
            m_Transform.m_GameObject = this;
            m_Components.Add(m_Transform);
        }

        public Transform transform { get { return m_Transform; } }
        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// This stub accepts any string as a tag, unlike Unity, which throws when the tag is not
        /// defined in the project.
        /// </summary>
        public string tag { get; set; }
        public int layer { get; set; }
        public bool activeSelf { get { return m_ActiveSelf; } }
        public bool activeInHierarchy { get { return ActiveInTree && !IsAsset; } }

        // activeSelf of this object and all its parents (true for an active prefab too).
        internal bool ActiveInTree
        {
            get
            {
                for (Transform t = m_Transform; t != null; t = t.parent)
                    if (!t.gameObject.m_ActiveSelf) return false;
                return true;
            }
        }

        internal bool IsAsset { get { return m_Transform.root.gameObject.m_IsAssetRoot; } }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            Lifecycle.ChangeActivation(this, () => m_ActiveSelf = value);
        }

        // ---- components ----

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(req.Required) == null) AddComponent(req.Required);
            Component c = (Component)Activator.CreateInstance(componentType, true);
            AttachComponent(c);
            Lifecycle.ComponentAdded(c);
            return c;
        }

        internal void AttachComponent(Component c)
        {
            c.m_GameObject = this;
            m_Components.Add(c);
            World.ComponentCreated(c);
        }

        /// <summary>
        /// If T is neither a Component type nor an interface, this stub returns default, unlike
        /// Unity, which throws an ArgumentException.
        /// </summary>
        public T GetComponent<T>()
        {
            foreach (Component c in m_Components)
                if (c is T && c.IsAlive) return (T)(object)c;
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components)
                if (type.IsInstanceOfType(c) && c.IsAlive) return c;
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> found = new List<T>();
            Collect(found);
            return found.ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            List<T> found = new List<T>();
            CollectInChildren(found, includeInactive, true);
            return found.Count > 0 ? found[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> found = new List<T>();
            CollectInChildren(found, includeInactive, false);
            return found.ToArray();
        }

        private void Collect<T>(List<T> found)
        {
            foreach (Component c in m_Components)
                if (c is T && c.IsAlive) found.Add((T)(object)c);
        }

        // Depth first, this object first; inactive objects only when asked.
        private void CollectInChildren<T>(List<T> found, bool includeInactive, bool firstOnly)
        {
            if (!includeInactive && !ActiveInTree) return;
            Collect(found);
            if (firstOnly && found.Count > 0) return;
            foreach (Transform child in m_Transform.Children)
            {
                child.gameObject.CollectInChildren(found, includeInactive, firstOnly);
                if (firstOnly && found.Count > 0) return;
            }
        }

        // ---- find ----

        // Active objects only; "a/b" matches b under a, a leading '/' means a is a root.
        public static GameObject Find(string name)
        {
            bool rooted = name.StartsWith("/");
            string[] parts = name.Trim('/').Split('/');
            foreach (GameObject go in World.AllSceneObjects())
            {
                if (!go.activeInHierarchy || go.name != parts[parts.Length - 1]) continue;
                Transform t = go.transform;
                bool match = true;
                for (int i = parts.Length - 2; i >= 0 && match; i--)
                {
                    t = t.parent;
                    match = t != null && t.name == parts[i];
                }
                if (match && rooted && t.parent != null) match = false;
                if (match) return go;
            }
            return null;
        }
    }
}
