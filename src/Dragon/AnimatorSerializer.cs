/*
 * Keeps an Animator's parameters and each layer's playing state intact while the component is
 * disabled and enabled again. Start creates one snapshot object per controller parameter and one
 * state record per layer. OnDisable captures values, state hashes and normalized times, and
 * OnEnable plays them back according to the behaviour flags. Both callbacks do nothing until Start
 * has run, so the first OnEnable, which Unity calls before Start, restores nothing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Sellaren.Dragon
{
    public class AnimatorSerializer : MonoBehaviour
    {
        [Flags]
        private enum AnimatorSerializerBehaviour
        {
            RestoreParameters         = 1,
            RestoreAnimationState     = 2,
            RestoreAnimationOffset    = 4,
        }


        #region Inspector Fields

        [SerializeField] Animator m_animator = null;

        /// <summary>
        /// Casting -1 sets every bit, so all three behaviours are on by default.
        /// </summary>
        [SerializeField] [EnumFlags] AnimatorSerializerBehaviour m_behaviour = (AnimatorSerializerBehaviour)(-1);

        #endregion


        #region Private Fields

        private bool m_initialized;

        private List<AnimatorSerializerStateInfo> m_layerStateInfo;

        private List<IAnimatorParameterType> m_parameters;

        private List<AnimatorControllerParameter> m_animatorParameters;

        #endregion        
        

        private void Start()
        {
            m_layerStateInfo = new List<AnimatorSerializerStateInfo>();
            m_parameters = new List<IAnimatorParameterType>();

            // The parameter set and the layer count are read once here, and the snapshot lists are
            // sized from them.
            m_animatorParameters = new List<AnimatorControllerParameter>(m_animator.parameters);

            for (int i = 0; i < m_animator.layerCount; i++)
                m_layerStateInfo.Add(new AnimatorSerializerStateInfo());

            for (int i = 0; i < m_animatorParameters.Count; i++)
            {
                IAnimatorParameterType type = null;
                switch (m_animatorParameters[i].type)
                {
                    case AnimatorControllerParameterType.Float:
                        type = new FloatParameterType();
                        break;
                    case AnimatorControllerParameterType.Int:
                        type = new IntegerParameterType();
                        break;
                    case AnimatorControllerParameterType.Bool:
                        type = new BoolParameterType();
                        break;
                    // Triggers are stored and restored as bools through GetBool and SetBool.
                    case AnimatorControllerParameterType.Trigger:
                        type = new BoolParameterType();
                        break;
                    default:
                        Debug.LogError("Unsupported animator parameter type.");
                        break;
                }

                if (type != null)
                {
                    type.Initialize(m_animator, m_animatorParameters[i]);
                    m_parameters.Add(type);
                }
            }

            // Set last, so OnEnable and OnDisable skip their work until both lists exist.
            m_initialized = true;
        }
        //---------------------------------------------
        private void OnEnable()
        {
            if (!m_initialized)
                return;

            if (QueryBehaviour(AnimatorSerializerBehaviour.RestoreParameters))
            {
                for (int i = 0; i < m_parameters.Count; i++)
                    m_parameters[i].Restore();
            }

            if (QueryBehaviour(AnimatorSerializerBehaviour.RestoreAnimationState))
            {
                // offset stays 0 when offset restoring is off, so each layer's state replays from
                // its start.
                float offset = 0f;
                for (int i = 0; i < m_animator.layerCount; i++)
                {
                    if (QueryBehaviour(AnimatorSerializerBehaviour.RestoreAnimationOffset))
                        offset = m_layerStateInfo[i].stateAnimationOffset;

                    // Play takes the layer index and a normalized time; for example, an offset of
                    // 0.5 resumes the state halfway through its clip.
                    m_animator.Play(m_layerStateInfo[i].stateNameHash, i, offset);
                }
            }
        }
        //---------------------------------------------
        private void OnDisable()
        {
            if (!m_initialized)
                return;

            for (int i = 0; i < m_parameters.Count; i++)
                m_parameters[i].Store();

            for (int i = 0; i < m_animator.layerCount; i++)
            {
                // The full path hash is saved so that Play can find the same state again on this
                // layer.
                m_layerStateInfo[i].stateNameHash = m_animator.GetCurrentAnimatorStateInfo(i).fullPathHash;
                // normalizedTime keeps loop count in its integer part, so 2.25 means two full
                // loops plus a quarter, and Play receives that value unchanged.
                m_layerStateInfo[i].stateAnimationOffset = m_animator.GetCurrentAnimatorStateInfo(i).normalizedTime;
            }
        }
        //---------------------------------------------
        private bool QueryBehaviour(AnimatorSerializerBehaviour behaviour)
        {
            // True only when every bit of the queried flag is set in m_behaviour.
            return (m_behaviour & behaviour) == behaviour;
        }
    }
}
