/*
 * Hides a cloud while a collider is inside its trigger: entering disables every child renderer and
 * the LODGroup, and exiting enables them again. Both are cached in Start.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
    public class SkyCloudFader : MonoBehaviour
    {
        Renderer[] m_renderers;
        LODGroup m_lodGroup;

        void Start()
        {
            m_renderers = GetComponentsInChildren<Renderer>();
            m_lodGroup = GetComponent<LODGroup>();
        }

        private void OnTriggerEnter(Collider other)
        {
            for (int i = 0; i < m_renderers.Length; i++)
            {
                m_renderers[i].enabled = false;
            }
            m_lodGroup.enabled = false;
        }

        private void OnTriggerExit(Collider other)
        {
            // Entries are not counted, so the first exit shows the cloud again even if another
            // collider is still inside.
            for (int i = 0; i < m_renderers.Length; i++)
            {
                m_renderers[i].enabled = true;
            }
            m_lodGroup.enabled = true;
        }
    }
}
