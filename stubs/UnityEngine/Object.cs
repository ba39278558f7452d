// Stand-in for the Unity engine: UnityEngine.Object (names, instance ids, the null rule, Instantiate, Destroy, Find).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Object
    {
        private static int s_NextInstanceID;

        private int m_InstanceID;
        private string m_Name = string.Empty;
        internal bool m_Destroyed;

        public string name
        {
            get { return GetName(); }
            set { SetName(value); }
        }

        internal virtual string GetName()
        {
            return m_Name;
        }

        internal virtual void SetName(string value)
        {
            m_Name = value ?? string.Empty;
        }

        public int GetInstanceID()
        {
            if (m_InstanceID == 0)
                m_InstanceID = ++s_NextInstanceID;
            return m_InstanceID;
        }

        internal Object CloneShallow()
        {
            return (Object)MemberwiseClone();
        }

        internal void AssignNewInstanceID()
        {
            m_InstanceID = ++s_NextInstanceID;
        }

        public override int GetHashCode()
        {
            return GetInstanceID();
        }

        public override bool Equals(object other)
        {
            Object otherObject = other as Object;
            if (otherObject == null && other != null)
                return false;
            return CompareBaseObjects(this, otherObject);
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        private static bool IsNullOrDestroyed(Object o)
        {
            return (object)o == null || o.m_Destroyed;
        }

        private static bool CompareBaseObjects(Object lhs, Object rhs)
        {
            bool lhsNull = IsNullOrDestroyed(lhs);
            bool rhsNull = IsNullOrDestroyed(rhs);
            if (lhsNull && rhsNull)
                return true;
            if (lhsNull || rhsNull)
                return false;
            return ReferenceEquals(lhs, rhs);
        }

        public static bool operator ==(Object x, Object y)
        {
            return CompareBaseObjects(x, y);
        }

        public static bool operator !=(Object x, Object y)
        {
            return !CompareBaseObjects(x, y);
        }

        public static implicit operator bool(Object exists)
        {
            return !IsNullOrDestroyed(exists);
        }

        // ---- Destroy ----

        public static void Destroy(Object obj)
        {
            if (IsNullOrDestroyed(obj))
                return;
            EngineLoop.ScheduleDestroy(obj);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (IsNullOrDestroyed(obj))
                return;
            EngineLoop.DestroyNow(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            if ((object)go == null && target is Component)
                go = ((Component)target).gameObject;
            if (IsNullOrDestroyed(go))
                return;
            // Unity logs a warning and ignores a target that is not a root object or a component
            // on one. This stub instead climbs to the target's root and flags every object that
            // GameObject.Hierarchy yields for it.
            Transform root = go.transform.root;
            foreach (GameObject g in GameObject.Hierarchy(root.gameObject))
                g.m_DontDestroyOnLoad = true;
        }

        // ---- Find ----

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        public static Object FindObjectOfType(Type type)
        {
            foreach (Object o in EnumerateLoaded(type))
                return o;
            return null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> result = new List<T>();
            foreach (Object o in EnumerateLoaded(typeof(T)))
                result.Add((T)o);
            return result.ToArray();
        }

        private static IEnumerable<Object> EnumerateLoaded(Type type)
        {
            if (typeof(ScriptableObject).IsAssignableFrom(type) || type.IsAssignableFrom(typeof(ScriptableObject)))
            {
                foreach (ScriptableObject so in ScriptableObject.LiveInstances())
                {
                    if (type.IsInstanceOfType(so))
                        yield return so;
                }
            }
            foreach (GameObject go in GameObject.LiveGameObjects)
            {
                if (!go.activeInHierarchy)
                    continue;
                if (type.IsInstanceOfType(go))
                    yield return go;
                foreach (Component c in go.ComponentsSnapshot())
                {
                    if (!c.m_Destroyed && type.IsInstanceOfType(c))
                        yield return c;
                }
            }
        }

        // ---- Instantiate ----

        public static Object Instantiate(Object original)
        {
            return InstantiateInternal(original, null, true, false, Vector3.zero, Quaternion.identity);
        }

        public static Object Instantiate(Object original, Transform parent)
        {
            return InstantiateInternal(original, parent, false, false, Vector3.zero, Quaternion.identity);
        }

        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace)
        {
            return InstantiateInternal(original, parent, instantiateInWorldSpace, false, Vector3.zero, Quaternion.identity);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return InstantiateInternal(original, null, true, true, position, rotation);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent)
        {
            return InstantiateInternal(original, parent, true, true, position, rotation);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Instantiate((Object)original);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Instantiate((Object)original, parent);
        }

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            return (T)Instantiate((Object)original, parent, worldPositionStays);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Instantiate((Object)original, position, rotation);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return (T)Instantiate((Object)original, position, rotation, parent);
        }

        private static Object InstantiateInternal(Object original, Transform parent, bool worldSpace, bool setPose, Vector3 position, Quaternion rotation)
        {
            if (IsNullOrDestroyed(original))
                throw new ArgumentException("The Object you want to instantiate is null.");
            return EngineCloner.Clone(original, parent, worldSpace, setPose, position, rotation);
        }
    }
}
