// Stand-in for the Unity engine: UnityEngine.GameObject (components, active state, tag, layer, Find, SendMessage) and UnityEngine.SendMessageOptions.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum SendMessageOptions
    {
        RequireReceiver = 0,
        DontRequireReceiver = 1
    }

    public sealed partial class GameObject : Object
    {
        private static readonly List<GameObject> s_All = new List<GameObject>();

        internal readonly List<Component> m_Components = new List<Component>();
        private Transform m_Transform;
        internal bool m_ActiveSelf = true;
        private string m_Tag = "Untagged";
        private int m_Layer;
        internal int m_SceneHandle;
        internal bool m_DontDestroyOnLoad;

        public GameObject(string name) : this(name, typeof(Transform))
        {
        }

        internal GameObject(string name, Type transformType)
        {
            Init(name, transformType);
        }

        private void Init(string name, Type transformType)
        {
            this.name = name;
            m_SceneHandle = EngineLoop.CurrentSceneHandle;
            m_Transform = (Transform)EngineLoop.CreateComponentInstance(transformType);
            m_Transform.m_GameObject = this;
            m_Components.Add(m_Transform);
            s_All.Add(this);
        }

        internal static IEnumerable<GameObject> LiveGameObjects
        {
            get
            {
                foreach (GameObject go in s_All.ToArray())
                {
                    if (!go.m_Destroyed)
                        yield return go;
                }
            }
        }

        internal static void ForgetAll()
        {
            s_All.Clear();
        }

        internal static void Forget(GameObject go)
        {
            s_All.Remove(go);
        }

        // Pre-order walk of a hierarchy, the object itself first.
        internal static List<GameObject> Hierarchy(GameObject root)
        {
            List<GameObject> result = new List<GameObject>();
            CollectHierarchy(root.transform, result);
            return result;
        }

        private static void CollectHierarchy(Transform t, List<GameObject> result)
        {
            result.Add(t.gameObject);
            foreach (Transform child in t.m_Children.ToArray())
                CollectHierarchy(child, result);
        }

        internal Component[] ComponentsSnapshot()
        {
            return m_Components.ToArray();
        }

        public Transform transform
        {
            get { return m_Transform; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public int layer
        {
            get { return m_Layer; }
            // Any int is stored here, while Unity accepts only layers 0 to 31 and refuses other
            // values with an error.
            set { m_Layer = value; }
        }

        public string tag
        {
            get { return m_Tag; }
            // Any string is kept here, and null or empty becomes "Untagged"; Unity throws instead
            // for a tag that is not defined in the project's tag list.
            set { m_Tag = string.IsNullOrEmpty(value) ? "Untagged" : value; }
        }

        public bool CompareTag(string tag)
        {
            return m_Tag == tag;
        }

        public bool activeSelf
        {
            get { return m_ActiveSelf; }
        }

        public bool activeInHierarchy
        {
            get
            {
                if (m_Destroyed || !m_ActiveSelf)
                    return false;
                Transform parent = m_Transform.m_Parent;
                return (object)parent == null || parent.gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (m_Destroyed || m_ActiveSelf == value)
                return;
            bool wasActive = activeInHierarchy;
            m_ActiveSelf = value;
            if (wasActive != activeInHierarchy)
                RefreshHierarchyState(this);
        }

        // Sends Awake/OnEnable/OnDisable to every component below root whose state changed.
        internal static void RefreshHierarchyState(GameObject root)
        {
            foreach (GameObject go in Hierarchy(root))
            {
                if (go.m_Destroyed)
                    continue;
                foreach (Component c in go.ComponentsSnapshot())
                {
                    if (!c.m_Destroyed)
                        c.RefreshState();
                }
            }
        }

        // ---- components ----

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            // A destroyed object throws InvalidOperationException in this stub, where Unity throws
            // a MissingReferenceException.
            if (m_Destroyed)
                throw new InvalidOperationException("Cannot add a component to a destroyed GameObject.");
            if (componentType.IsAbstract || !typeof(Component).IsAssignableFrom(componentType))
            {
                Debug.LogError("Cannot add component of type " + componentType.Name + " to " + name);
                return null;
            }
            if (typeof(Transform).IsAssignableFrom(componentType))
                return ReplaceTransform(componentType);

            foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (!req.m_Type0.IsAbstract && GetComponent(req.m_Type0) == null)
                    AddComponent(req.m_Type0);
            }

            Component component = EngineLoop.CreateComponentInstance(componentType);
            AttachComponent(component);
            if (activeInHierarchy)
                component.RefreshState();
            return component;
        }

        internal void AttachComponent(Component component)
        {
            component.m_GameObject = this;
            m_Components.Add(component);
            MonoBehaviour mb = component as MonoBehaviour;
            if ((object)mb != null)
                EngineLoop.RegisterBehaviour(mb);
        }

        private Component ReplaceTransform(Type transformType)
        {
            Transform old = m_Transform;
            if (old.GetType() == transformType)
                return old;
            Transform replacement = (Transform)EngineLoop.CreateComponentInstance(transformType);
            replacement.m_GameObject = this;
            replacement.TakeOver(old);
            m_Components[m_Components.IndexOf(old)] = replacement;
            m_Transform = replacement;
            old.m_Destroyed = true;
            return replacement;
        }

        internal void RemoveComponent(Component component)
        {
            m_Components.Remove(component);
        }

        public T GetComponent<T>()
        {
            foreach (Component c in m_Components)
            {
                if (!c.m_Destroyed && c is T)
                    return (T)(object)c;
            }
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components)
            {
                if (!c.m_Destroyed && type.IsInstanceOfType(c))
                    return c;
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> result = new List<T>();
            foreach (Component c in m_Components)
            {
                if (!c.m_Destroyed && c is T)
                    result.Add((T)(object)c);
            }
            return result.ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            Component c = GetComponentInChildren(typeof(T), includeInactive);
            return (object)c == null ? default(T) : (T)(object)c;
        }

        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            foreach (GameObject go in Hierarchy(this))
            {
                if (!includeInactive && !go.activeInHierarchy)
                    continue;
                Component c = go.GetComponent(type);
                if ((object)c != null)
                    return c;
            }
            return null;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> result = new List<T>();
            foreach (GameObject go in Hierarchy(this))
            {
                if (!includeInactive && !go.activeInHierarchy)
                    continue;
                result.AddRange(go.GetComponents<T>());
            }
            return result.ToArray();
        }

        public T GetComponentInParent<T>()
        {
            Component c = GetComponentInParent(typeof(T));
            return (object)c == null ? default(T) : (T)(object)c;
        }

        public Component GetComponentInParent(Type type)
        {
            for (Transform t = m_Transform; (object)t != null; t = t.m_Parent)
            {
                if (!t.gameObject.activeInHierarchy)
                    continue;
                Component c = t.gameObject.GetComponent(type);
                if ((object)c != null)
                    return c;
            }
            return null;
        }

        // ---- find ----

        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name))
                return null;
            bool rootOnly = name.StartsWith("/");
            string path = rootOnly ? name.Substring(1) : name;
            int slash = path.IndexOf('/');
            string first = slash < 0 ? path : path.Substring(0, slash);
            string rest = slash < 0 ? null : path.Substring(slash + 1);
            foreach (GameObject go in LiveGameObjects)
            {
                if (!go.activeInHierarchy || go.name != first)
                    continue;
                if (rootOnly && (object)go.transform.m_Parent != null)
                    continue;
                if (rest == null)
                    return go;
                Transform found = go.transform.Find(rest);
                if ((object)found != null && found.gameObject.activeInHierarchy)
                    return found.gameObject;
            }
            return null;
        }

        // ---- messages ----

        public void SendMessage(string methodName)
        {
            SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            int receivers = activeInHierarchy ? InvokeMessage(methodName, value) : 0;
            if (receivers == 0 && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        // Calls the named method (no argument, or one that takes arg) on the MonoBehaviours of this object.
        // Returns how many received it.
        internal int InvokeMessage(string methodName, object arg)
        {
            int receivers = 0;
            foreach (Component c in ComponentsSnapshot())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if ((object)mb == null || mb.m_Destroyed)
                    continue;
                if (mb.CallMessage(methodName, arg, true))
                    receivers++;
            }
            return receivers;
        }
    }
}
