/*
 * Serializable, inspector-set settings for one screen transition, exposed read-only. TransitionHUD
 * reads the shader, loading-UI flag, white-or-black tint flag and texture-init flag when a
 * transition starts. TransitionLibrary looks profiles up by identifier.
 */
using System;
using UnityEngine;

namespace Sellaren.Dragon
{
    [Serializable]
    public class TransitionProfile
    {
        [SerializeField]
        private string m_identifier = null;

        [SerializeField]
        private Shader m_shader = null;

        [SerializeField]
        private bool m_hasLoadingUI = false;

        [SerializeField]
        private bool m_isColored = false;

        [SerializeField]
        private bool m_needsTextureInit = false;

        public string Identifier
        {
            get { return m_identifier; }
        }

        public Shader Shader
        {
            get { return m_shader; }
        }

        public bool IsLoadingUI
        {
            get { return m_hasLoadingUI; }
        }

        public bool IsColored
        {
            get { return m_isColored; }
        }

        public bool NeedsTextureInit
        {
            get { return m_needsTextureInit; }
        }
    }
}
