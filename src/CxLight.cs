/*
 * Wraps a Unity Light so it can be switched on or off either at once or by a coroutine that ramps
 * its intensity, and tracks a logical on state in isOn. Awake caches the component and its
 * starting intensity, and that intensity becomes the target for every fade in. Start and OnDestroy
 * hand registration with the light manager to a subclass. Only one fade runs at a time: each
 * switch stops the coroutine held in m_fader before starting another. Each new fade starts from
 * the current intensity, so an interrupted fade carries on from where it stopped.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Sellaren {
	public abstract class CxLight : MonoBehaviour {

		public bool isOn { get; private set; }
		public float fadeTime { get; set; }

		/// <summary>
		/// Toggles only the component; isOn and the intensity are left unchanged.
		/// </summary>
		public bool lightEnabled {
			get { return m_light.enabled; }
			set { m_light.enabled = value; }
		}

		protected Light m_light;

		private float m_maxIntensity;
		private Coroutine m_fader;
		
		protected virtual void Awake () {
			m_light = GetComponent<Light> ();
			m_maxIntensity = m_light.intensity;
			isOn = m_light.enabled;
		}

		protected virtual void Start () {
			RegisterToLightManager ();
		}
	
		protected virtual void OnDestroy () {
			UnregisterFromLightManager ();
		}

		public void TurnOnWithFading () {
			// Enabling first lets the rising intensity show from the first frame of the fade.
			m_light.enabled = true;
			if (m_fader != null) {
				StopCoroutine (m_fader);
			}
			m_fader = StartCoroutine (Fade (m_light.intensity, m_maxIntensity, () => m_fader = null));
			// isOn changes as soon as the fade starts, not when it ends.
			isOn = true;
		}

		public void TurnOffWithFading () {
			if (m_fader != null) {
				StopCoroutine (m_fader);
			}
			// The light stays enabled at zero intensity once this fade finishes.
			m_fader = StartCoroutine (Fade (m_light.intensity, 0, () => {}));
			isOn = false;
		}

		public void TurnOffWithFading (float fadeTime, float intesity) {
			// The stored fadeTime also applies to every later fade on this light.
			this.fadeTime = fadeTime;
			if (m_fader != null) {
				StopCoroutine (m_fader);
			}

			m_fader = StartCoroutine (Fade (m_light.intensity, intesity, () => m_fader = null));
			if (intesity <= 0) {
				m_light.enabled = false;
				isOn = false;
			}
		}

		public void TurnOnImmediately () {
			if (m_fader != null) {
				StopCoroutine (m_fader);
				m_fader = null;
			}
			m_light.intensity = m_maxIntensity;
			m_light.enabled = true;
			isOn = true;
		}

		public void TurnOffImmediately () {
			if (m_fader != null) {
				StopCoroutine (m_fader);
				m_fader = null;
			}
			m_light.intensity = 0;
			m_light.enabled = false;
			isOn = false;
		}

		private IEnumerator Fade (float from, float to, Action onComplete = null) {
			var startTime = Time.time;
			var endTime = Time.time + fadeTime;
			var time = startTime;
			var deltaIntensity = to - from;
			while (time <= endTime) {
				// Linear ramp with one step per frame: fading from 0 to 2 with fadeTime 2, a frame
				// 0.5 s in sets intensity 0.5.
				var ratio = (time - startTime) / fadeTime;
				m_light.intensity = from + deltaIntensity * ratio;
				yield return null;
				time = Time.time;
			}
			// The last frame can land short of the end time, so the target is set exactly here.
			m_light.intensity = to;
			if (onComplete != null) {
				onComplete ();
			}
		}
		
		protected abstract void RegisterToLightManager ();
		protected abstract void UnregisterFromLightManager ();
	}
}
