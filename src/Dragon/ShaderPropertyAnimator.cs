/*
 * Pushes the Animate value into a float property of the renderer's material, writing only in
 * frames after the value has changed. Start resolves the property ID and the material, and Update
 * writes while the value is dirty.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
	/// <summary>
	/// Writes Animate into a float property of the renderer's material whenever it changes.
	/// </summary>
	public class ShaderPropertyAnimator : MonoBehaviour
	{
		[SerializeField]
		private string m_propertyName = "_Animate";

		protected Material m_material;

		private int m_propertyID;
		private float m_animate;
		/// <summary>
		/// Starts dirty, so the first Update writes the initial value: 0, unless it was set
		/// earlier.
		/// </summary>
		private bool m_dirty = true;

		public float Animate
		{
			get { return m_animate; }
			set
			{
				if (value != m_animate)
				{
					m_animate = value;
					m_dirty = true;
				}
			}
		}

		protected virtual void Start()
		{
			m_propertyID = Shader.PropertyToID(m_propertyName);

			Renderer shaderRenderer = GetComponent<Renderer>();
			if (shaderRenderer != null)
			{
				m_material = shaderRenderer.material;
			}
		}

		protected virtual void Update()
		{
			if (m_dirty && m_material != null)
			{
				m_material.SetFloat(m_propertyID, m_animate);
				m_dirty = false;
			}
		}
	}
}
