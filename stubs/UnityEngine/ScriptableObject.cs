// Stand-in for the Unity engine: UnityEngine.ScriptableObject.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class ScriptableObject : Object
    {
        private static readonly List<ScriptableObject> s_Live = new List<ScriptableObject>();

        public ScriptableObject()
        {
            s_Live.Add(this);
        }

        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }

        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
            if (type.Assembly != typeof(Object).Assembly)
                EngineCloner.FillSerializedDefaults(so, 0);
            so.SendCreated();
            return so;
        }

        internal void SendCreated()
        {
            MonoBehaviour.CallMessageOn(this, "Awake", null, false);
            MonoBehaviour.CallMessageOn(this, "OnEnable", null, false);
        }

        internal void SendDestroyed()
        {
            MonoBehaviour.CallMessageOn(this, "OnDisable", null, false);
            MonoBehaviour.CallMessageOn(this, "OnDestroy", null, false);
        }

        internal void Register()
        {
            s_Live.Add(this);
        }

        internal static IEnumerable<ScriptableObject> LiveInstances()
        {
            foreach (ScriptableObject so in s_Live.ToArray())
            {
                if (!so.m_Destroyed)
                    yield return so;
            }
        }

        internal static void Forget(ScriptableObject so)
        {
            s_Live.Remove(so);
        }

        internal static void ForgetAll()
        {
            s_Live.Clear();
        }
    }
}
