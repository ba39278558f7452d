/*
 * Overrides scene fog while enabled. OnEnable saves the current density and color and turns fog on
 * with this component's values, and OnDisable puts the saved density and color back.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
	public class FogModifier : MonoBehaviour
	{
		[Header("Fog Values on Enable")]
		[SerializeField]
		private float m_fogDensity = 0.065f;

		[SerializeField]
		private Color m_fogColor = new Color(0.7921569f, 0.5882353f, 0.43137255f, 1f);

		private float m_oldFogDensity;

		private Color m_oldFogColor;

		private bool m_needToRestore;

		private void OnEnable()
		{
			m_oldFogDensity = RenderSettings.fogDensity;
			m_oldFogColor = RenderSettings.fogColor;
			RenderSettings.fog = true;
			RenderSettings.fogDensity = m_fogDensity;
			RenderSettings.fogColor = m_fogColor;
			// Marks a pending restore so OnDisable restores only once per enable.
			m_needToRestore = true;
		}

		private void OnDisable()
		{
			if (m_needToRestore)
			{
				RenderSettings.fogDensity = m_oldFogDensity;
				RenderSettings.fogColor = m_oldFogColor;
				m_needToRestore = false;
			}
		}
	}
}
