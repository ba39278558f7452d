using System.Collections.Generic;
using UnityEngine;

namespace Sellaren
{
    /// <summary>
    /// Wraps the Animator on this object. Listeners registered for a parameter are told when its
    /// value changes, whether through this wrapper or by the animation itself (checked each frame).
    /// </summary>
    [RequireComponent(typeof(Animator))]
    public class AnimatorWrapper : MonoBehaviour
    {
        public delegate void ParameterChangedHandler(int paramNameHash);

        private class ParameterListeners
        {
            public AnimatorControllerParameterType type;
            public float lastValue;
            public List<ParameterChangedHandler> handlers = new List<ParameterChangedHandler>();
        }

        private Animator m_animator;
        private readonly Dictionary<int, ParameterListeners> m_listeners = new Dictionary<int, ParameterListeners>();

        private Animator Animator
        {
            get
            {
                if (m_animator == null)
                {
                    m_animator = GetComponent<Animator>();
                }
                return m_animator;
            }
        }

        public void SetBool(int paramNameHash, bool value)
        {
            Animator.SetBool(paramNameHash, value);
            CheckParameter(paramNameHash);
        }

        public bool GetBool(int paramNameHash)
        {
            return Animator.GetBool(paramNameHash);
        }

        public void SetTrigger(int paramNameHash)
        {
            Animator.SetTrigger(paramNameHash);
            CheckParameter(paramNameHash);
        }

        public void ResetTrigger(int paramNameHash)
        {
            Animator.ResetTrigger(paramNameHash);
            CheckParameter(paramNameHash);
        }

        public void AddParameterListener(int paramNameHash, ParameterChangedHandler handler)
        {
            ParameterListeners listeners;
            if (!m_listeners.TryGetValue(paramNameHash, out listeners))
            {
                listeners = new ParameterListeners();
                listeners.type = GetParameterType(paramNameHash);
                listeners.lastValue = ReadValue(paramNameHash, listeners.type);
                m_listeners.Add(paramNameHash, listeners);
            }
            if (!listeners.handlers.Contains(handler))
            {
                listeners.handlers.Add(handler);
            }
        }

        public void RemoveParameterListener(int paramNameHash, ParameterChangedHandler handler)
        {
            ParameterListeners listeners;
            if (m_listeners.TryGetValue(paramNameHash, out listeners))
            {
                listeners.handlers.Remove(handler);
                if (listeners.handlers.Count == 0)
                {
                    m_listeners.Remove(paramNameHash);
                }
            }
        }

        private void Update()
        {
            if (m_listeners.Count == 0)
            {
                return;
            }
            // Copied, since a listener may remove itself while it is told.
            List<int> hashes = new List<int>(m_listeners.Keys);
            for (int i = 0; i < hashes.Count; i++)
            {
                CheckParameter(hashes[i]);
            }
        }

        private void CheckParameter(int paramNameHash)
        {
            ParameterListeners listeners;
            if (!m_listeners.TryGetValue(paramNameHash, out listeners))
            {
                return;
            }
            float value = ReadValue(paramNameHash, listeners.type);
            if (value == listeners.lastValue)
            {
                return;
            }
            listeners.lastValue = value;
            ParameterChangedHandler[] handlers = listeners.handlers.ToArray();
            for (int i = 0; i < handlers.Length; i++)
            {
                handlers[i](paramNameHash);
            }
        }

        private AnimatorControllerParameterType GetParameterType(int paramNameHash)
        {
            AnimatorControllerParameter[] parameters = Animator.parameters;
            if (parameters != null)
            {
                for (int i = 0; i < parameters.Length; i++)
                {
                    if (parameters[i].nameHash == paramNameHash)
                    {
                        return parameters[i].type;
                    }
                }
            }
            return AnimatorControllerParameterType.Bool;
        }

        private float ReadValue(int paramNameHash, AnimatorControllerParameterType type)
        {
            switch (type)
            {
                case AnimatorControllerParameterType.Float:
                    return Animator.GetFloat(paramNameHash);
                case AnimatorControllerParameterType.Int:
                    return Animator.GetInteger(paramNameHash);
                default:
                    return Animator.GetBool(paramNameHash) ? 1f : 0f;
            }
        }
    }
}
