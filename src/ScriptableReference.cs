using System;
using UnityEngine;

namespace Sellaren
{
    /// <summary>
    /// A non-generic base, so that all references share one common type.
    /// </summary>
    public abstract class BaseScriptableReference
    {

    }

    /// This class is just a holder that allows switching between a constant and a variable
    /// without changing any code. I.e. you might start with the constant value at the start
    /// of trying out ideas and then use a variable value for example if you want to hook up
    /// a slider to the value rather than having to use script. You simply switch the UseConstant
    /// checkbox on the inspector to use the constant or variable in your scripts.
    public abstract class ScriptableReference<T, W> : BaseScriptableReference where W : ScriptableVariable<T>
    {
        [SerializeField]
        private bool UseConstant = true;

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

        [SerializeField]
        private T ConstantValue;
        [SerializeField]
        private W Variable;
        /// <summary>
        /// When UseConstant is false, Variable must be assigned, or reading or writing the value
        /// throws.
        /// </summary>
        public T Value
        {
            get { return UseConstant ? ConstantValue : Variable.Value; }
            set
            {
                if (UseConstant)
                {
                    ConstantValue = value;
                }
                else
                {
                    Variable.Value = value;
                }

                // Only this reference's own listeners fire here. Listeners on the variable fire
                // separately through its own setter.
                if (OnValueChanged != null) OnValueChanged(value);
            }
        }
    }
}
