/*
 * Gives puzzle components guarded access to an Animator on the same GameObject. OnValidate caches
 * the Animator reference in the editor. The generic SetAnimationValue and GetAnimationValue pick a
 * typed private helper for bool, int or float from the type argument, and the non-generic overload
 * fires a trigger. Each helper does nothing when the Animator is missing or its GameObject is
 * inactive in the hierarchy, and the getters then return false or zero, so callers never touch an
 * absent or inactive Animator.
 */
using System;
using UnityEngine;



namespace Sellaren.Dragon
{
    public abstract class AnimatablePuzzle : PuzzleBase
    {
        /// <summary>
        /// Serialized but hidden, so the reference found in OnValidate is saved with the scene or
        /// prefab without being shown for hand editing.
        /// </summary>
        [HideInInspector]
        [SerializeField]
        protected Animator m_animator;

        protected override void OnValidate()
        {
            base.OnValidate();
            // Searches only when no Animator is assigned. If the GameObject has none, a warning is
            // logged and the field stays null, so every setter becomes a no-op.
            if (m_animator == null)
            {
                m_animator = GetComponent<Animator>();
                if(m_animator == null)
                {
                    Debug.LogWarning("Animator on AnimatablePuzzle could not be located");
                }
            }
        }

        /// <summary>
        /// Empty hook for subclasses; nothing in this class calls it.
        /// </summary>
        protected virtual void HandleAnimationEvent(string eventID)
        {

        }

        /// <summary>
        ///Set an animation hash of expected Data type Trigger 
        /// </summary>
        /// <param name="hash"></param>
        protected void SetAnimationValue(int hash)
        {
            SetAnimationTrigger(hash);
        }

        /// <summary>
        ///Set an animation hash of expected Data type Bool, Float, or Int. 
        ///Do not use a type that isn't applicable to the hash. 
        ///Use 2 Animators if you show you need more.
        /// </summary>
        /// <param name="hash"></param>
        /// <param name="value"></param>
        protected void SetAnimationValue<T>(int hash, T value)
        {
            // Dispatch is by the runtime name of T, so only bool, int and float match. For
            // example, SetAnimationValue(hash, 2.5f) reaches SetFloat, while a double logs an
            // error and sets nothing. The (object) cast unboxes to the matching type.
            switch (typeof(T).Name)
            {
                case "Boolean": SetAnimationBool(hash, (bool)(object)value); break;
                case "Int32": SetAnimationInteger(hash, (int)(object)value); break;
                case "Single": SetAnimationFloat(hash, (float)(object)value); break;
                default: Debug.LogError("An invalid type was used to set an animation value."); break;

            }
        }

        /// <summary>
        ///Get an animation property value of Data Type Bool, Float, or Int.
        ///You can only get one hash at a time.
        /// </summary>
        /// <param name="hash"></param>
        protected T GetAnimationValue<T>(int hash)
        {
            object output = null;

            switch (typeof(T).Name)
            {
                case "Boolean": output = GetAnimationBool(hash); break;
                case "Int32": output = GetAnimationInteger(hash); break;
                case "Single": output = GetAnimationFloat(hash); break;
                // Unsupported types log an error and return default(T) without reading the
                // Animator.
                default: Debug.LogError("An invalid type was used to get an animation value."); return default(T);
            }

            // output holds a boxed bool, int or float that matches T, so this unboxing cast
            // succeeds.
            return (T)output;
        }

        private void SetAnimationTrigger(int hash)
        {
            // Every helper below uses the same guard: the call is skipped when there is no
            // Animator or its GameObject is inactive.
            if (m_animator != null && m_animator.gameObject.activeInHierarchy)
            {
                m_animator.SetTrigger(hash);
            }
        }

        private void SetAnimationBool(int hash, bool value)
        {
            if (m_animator != null && m_animator.gameObject.activeInHierarchy)
            {
                m_animator.SetBool(hash, value);
            }
        }

        private void SetAnimationFloat(int hash, float value)
        {
            if (m_animator != null && m_animator.gameObject.activeInHierarchy)
            {
                m_animator.SetFloat(hash, value);
            }
        }

        private void SetAnimationInteger(int hash, int value)
        {
            if (m_animator != null && m_animator.gameObject.activeInHierarchy)
            {
                m_animator.SetInteger(hash, value);
            }
        }

        private bool GetAnimationBool(int hash)
        {
            if (m_animator != null && m_animator.gameObject.activeInHierarchy)
            {
                return m_animator.GetBool(hash);
            }
            // This fallback, used when the guard fails, cannot be told apart from a parameter that
            // really is false; the float and int getters likewise return zero.
            return false;
        }

        private float GetAnimationFloat(int hash)
        {
            if (m_animator != null && m_animator.gameObject.activeInHierarchy)
            {
                return m_animator.GetFloat(hash);
            }
            return 0f;
        }

        private int GetAnimationInteger(int hash)
        {
            if (m_animator != null && m_animator.gameObject.activeInHierarchy)
            {
                return m_animator.GetInteger(hash);
            }
            return 0;
        }
    }
}
