/*
 * Base asset for status effects. SetupEffect attaches the human or dragon VFX and starts the
 * effect timer, and ResetEffect restarts that timer. Subclasses override EndEffect and
 * ExecuteSpecial for their own behaviour. An optional shader property name is hashed once in
 * OnEnable and written to renderer materials by SetShaderProperties.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Sellaren.Dragon
{
	public abstract class StatusEffectData : ScriptableObject
	{
		[SerializeField]
		protected VFXObject m_humanVfxPrefabToApply = null;

		[SerializeField]
		protected VFXObject m_dragonVfxPrefabToApply = null;

		[SerializeField]
		private bool m_vfxJointIsHead = false;

		[SerializeField]
		private float m_effectTime = 5f;

		[SerializeField]
		private string m_shaderProperty = string.Empty;
		/// <summary>
		/// Stays 0 when no property name is set; SetShaderProperties returns early in that case, so
		/// the unhashed value is never used.
		/// </summary>
		private int m_shaderPropertyID = 0;

		private void OnEnable()
		{
			if (!string.IsNullOrEmpty(m_shaderProperty))
			{
				m_shaderPropertyID = Shader.PropertyToID(m_shaderProperty);
			}
		}

		public virtual void SetupEffect(CharacterStatus character, bool isHuman)
		{
			VFXObject vfx = isHuman ? m_humanVfxPrefabToApply : m_dragonVfxPrefabToApply;
			if (vfx != null)
			{
				character.ApplyEffectVFX(vfx, m_vfxJointIsHead);
			}
			character.SetEffectTimer(m_effectTime);
		}

		public void SetShaderProperties(List<Renderer> renderers, float value)
		{
			if (string.IsNullOrEmpty(m_shaderProperty))
			{
				return;
			}

			for (int i = 0, count = renderers.Count; i < count; i++)
			{
				for (int j = 0, max = renderers[i].materials.Length; j < max; j++)
				{
					renderers[i].materials[j].SetFloat(m_shaderPropertyID, value);
				}
			}
		}

		public virtual void ResetEffect(CharacterStatus character)
		{
			character.SetEffectTimer(m_effectTime);
		}
		public virtual void EndEffect(CharacterStatus character) { }
		public virtual void ExecuteSpecial(CharacterStatus character) { }
	}
}
