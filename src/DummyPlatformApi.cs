/*
 * Platform layer that reports Success through the stored callback once, on the first Update after
 * Init, and always answers that the platform has not paused.
 */
using UnityEngine;

namespace Sellaren {
	public class DummyPlatformApi {

		private PlatformManager.OnInitialized m_callback;
		private bool m_callbackCalled = false;

		public virtual void Init (PlatformManager.OnInitialized callback) {
			m_callback = callback;
		}

		public virtual void Update () {
			// The flag is set on the first Update even when no callback is stored, so Init must
			// come first.
			if (!m_callbackCalled) {
				m_callbackCalled = true;
				if (m_callback != null) {
					m_callback (PlatformManager.Result.Success);
				}
			}
		}

		public virtual bool PlatformHasPaused () {
			return false;
		}

		public virtual void TakeOwnershipOfPause () {
		}
	}
}
