/*
 * Drives blend shape weights on a skinned mesh from float parameters of an animator, one mapping
 * per pair. Awake turns each mapping's names into a blend shape index and a parameter hash once.
 * LateUpdate then copies every mapped parameter, multiplied by a shared scale, into the renderer
 * each frame.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Sellaren.Dragon
{
    /// <summary>
    /// An updater for shape blending based on an animator.
    /// Used for syncing brow and eyelid motion. 
    /// </summary>
    public class BlendShapeUpdater : MonoBehaviour
    {
        [System.Serializable]
        private class BlendShapeMapping
        {
            public string m_parameterName = string.Empty;
            public string m_blendShapeName = string.Empty;
            
            /// <summary>
            /// These are filled in Awake from the names and kept out of serialization, so they are
            /// worked out again on every load.
            /// </summary>
            [System.NonSerialized]
            public int m_parameterID;

            [System.NonSerialized]
            public int m_blendShapeIndex;
        }

        [SerializeField]
        private SkinnedMeshRenderer m_renderer;

        [SerializeField]
        private Animator m_animator;

        [SerializeField]
        private List<BlendShapeMapping> m_mappings = new List<BlendShapeMapping>();

        [SerializeField]
        private float m_scaleValue = 1.0f;

        private void Awake()
        {
            if (m_renderer != null && m_animator != null)
            {
                for (int index = 0; index < m_mappings.Count; ++index)
                {
                    BlendShapeMapping mapping = m_mappings[index];
                    mapping.m_blendShapeIndex = m_renderer.sharedMesh.GetBlendShapeIndex(mapping.m_blendShapeName);
                    mapping.m_parameterID = Animator.StringToHash(mapping.m_parameterName);
                }
            }
        }

        private void LateUpdate()
        {
            if (m_renderer == null || m_animator == null)
            {
                return;
            }

            for (int i = 0; i < m_mappings.Count; ++i)
            {
                BlendShapeMapping mapping = m_mappings[i];
                // The weight is the parameter times the scale: a parameter of 0.6 with
                // m_scaleValue set to 100 gives a weight of 60.
                m_renderer.SetBlendShapeWeight(mapping.m_blendShapeIndex, m_animator.GetFloat(mapping.m_parameterID) * m_scaleValue);
            }
        }
    }
}
