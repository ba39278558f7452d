// Stand-in for the Unity engine: UnityEngine.MonoBehaviour (reflection messages, coroutines).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public partial class MonoBehaviour : Behaviour
    {
        private static readonly Dictionary<(Type, string), MethodInfo[]> s_MessageCache = new Dictionary<(Type, string), MethodInfo[]>();

        internal bool m_Awoken;
        internal bool m_Live;
        internal bool m_Started;
        internal readonly List<Coroutine> m_Coroutines = new List<Coroutine>();

        internal override void RefreshState()
        {
            if (m_Destroyed || (object)m_GameObject == null)
                return;
            bool goActive = m_GameObject.activeInHierarchy;
            if (goActive && !m_Awoken)
            {
                m_Awoken = true;
                CallMessage("Awake", null, false);
                if (m_Destroyed || (object)m_GameObject == null)
                    return;
                goActive = m_GameObject.activeInHierarchy;
            }
            bool live = goActive && m_Enabled;
            if (live && !m_Live)
            {
                m_Live = true;
                CallMessage("OnEnable", null, false);
            }
            else if (!live && m_Live)
            {
                m_Live = false;
                CallMessage("OnDisable", null, false);
            }
            if (!goActive)
                StopAllCoroutines();
        }

        // ---- messages ----

        internal bool CallMessage(string methodName, object arg, bool passArg)
        {
            return CallMessageOn(this, methodName, arg, passArg);
        }

        // Finds methodName on target's class or its bases (any visibility) and calls it, with arg when
        // it takes one parameter. Exceptions are logged, as Unity does. A Start that returns an
        // IEnumerator runs as a coroutine.
        internal static bool CallMessageOn(Object target, string methodName, object arg, bool passArg)
        {
            MethodInfo method = FindMessage(target.GetType(), methodName, arg, passArg);
            if (method == null)
                return false;
            object[] args = method.GetParameters().Length == 1 ? new[] { arg } : null;
            try
            {
                object result = method.Invoke(target, args);
                IEnumerator routine = result as IEnumerator;
                MonoBehaviour mb = target as MonoBehaviour;
                // Any message that returns an IEnumerator starts a coroutine here; Unity does so
                // only for Start and some event messages, not for Awake or Update.
                if (routine != null && (object)mb != null)
                    mb.StartCoroutine(routine);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e, target);
            }
            return true;
        }

        private static MethodInfo FindMessage(Type type, string methodName, object arg, bool passArg)
        {
            MethodInfo[] candidates;
            if (!s_MessageCache.TryGetValue((type, methodName), out candidates))
            {
                List<MethodInfo> found = new List<MethodInfo>();
                for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(object); t = t.BaseType)
                {
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (m.Name == methodName && m.GetParameters().Length <= 1 && !m.ContainsGenericParameters)
                            found.Add(m);
                    }
                }
                candidates = found.ToArray();
                s_MessageCache[(type, methodName)] = candidates;
            }
            MethodInfo noArg = null;
            foreach (MethodInfo m in candidates)
            {
                ParameterInfo[] ps = m.GetParameters();
                if (ps.Length == 0)
                {
                    if (noArg == null)
                        noArg = m;
                }
                else if (passArg && (arg == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(arg)))
                {
                    return m;
                }
            }
            return noArg;
        }

        // ---- coroutines ----

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null)
                throw new NullReferenceException("routine is null");
            if (m_Destroyed || (object)m_GameObject == null || !m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine coroutine = new Coroutine(this, routine);
            m_Coroutines.Add(coroutine);
            EngineLoop.AddCoroutine(coroutine);
            coroutine.Step();
            return coroutine;
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine c in m_Coroutines.ToArray())
            {
                if (c.m_Routine == routine)
                    c.Stop();
            }
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null && routine.m_Owner == this)
                routine.Stop();
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in m_Coroutines.ToArray())
                c.Stop();
        }
    }
}
