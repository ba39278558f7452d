/*
 * Keeps the list of registered directional lights and applies group operations to them: enabling
 * their components, fading them toward an intensity, or restoring full intensity at once. Init
 * must run before any registration, since it creates the list.
 */
using System.Collections.Generic;

using UnityEngine;

namespace Sellaren {

	public class DirectionalLightsSwitcher {

		private List<DirectionalLight> m_lights;
		private bool m_lightsEnabled = true;

		public void Init () {
			m_lights = new List<DirectionalLight>();
		}
		
		public void RegisterDirectionalLight (DirectionalLight directionalLight) {
			m_lights.Add (directionalLight);
		}

		public void UnregisterPointLight (DirectionalLight directionalLight) {
			m_lights.Remove (directionalLight);
		}

		public bool directionalLightsEnabled {
			get { return m_lightsEnabled; }
			// Only each Light component is flipped; the lights' isOn states stay as they were.
			set {
				m_lightsEnabled = value;
				var numLights = m_lights.Count;
				for (int i = 0; i < numLights; i++) {
					m_lights[i].lightEnabled = value;
				}
			}
		}

		public void FadeOut (float time, float intensity) {
			for (int i = 0; i < m_lights.Count; i++) {
				m_lights[i].TurnOffWithFading (time, intensity);
			}
		}

		public void Reset () {
			for (int i = 0; i < m_lights.Count; i++) {
				m_lights[i].TurnOnImmediately ();
			}
		}
	}
}
