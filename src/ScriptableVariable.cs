using System;
using UnityEngine;

namespace Sellaren
{
    /// Base class for all Variables. This allows you to create variables that can
    /// be set on the inspector. The Value is serialized. 
    ///
    /// The OnValueChanged catches every time the value has been changed, for what
    /// ever reason. 
    /// 
    /// The variable are globally accessible because they are ScriptableObjects.
    public abstract class ScriptableVariable<T> : ScriptableObject
    {
        /// <summary>
        /// Marks whether this variable is a runtime variable. The value is not read in the code
        /// shown.
        /// </summary>
        [SerializeField]
        private bool m_isRuntimeVariable = true;

        /// <summary> 
        /// Use this to listen to changes. 
        /// </summary>
        private Action<T> OnValueChanged;

        public void AddListener(Action<T> action)
        {
            OnValueChanged += action;
        }

        public void RemoveListener(Action<T> action)
        {
            OnValueChanged -= action;
        }

        /// <summary> 
        /// This is serialized. 
        /// </summary>
        [SerializeField]
        private T m_value;

        public T Value
        {
            get { return m_value; }

            // Listeners are notified on every assignment, including when the same value is
            // assigned again.
            set
            {
                m_value = value;
                if (OnValueChanged != null) OnValueChanged(value);
            }
        }
    }
}
