/*
 * Drives the platform layer. Init creates the SteamPlatformApi and stores a callback, and each
 * Update ticks the api, which reports back through OnApiInitialized. That handler marks the
 * manager initialized whatever the result, calls Init on every registered dependent, raises
 * OnInitializedEvent and then runs the stored callback. From then on, Update also ticks each
 * dependent.
 */
namespace Sellaren {

	public class PlatformManager {

		public delegate void OnInitialized (Result result);
		public delegate void SystemPause (bool paused);

		public enum Result {
			Success,
			Fail,
		}

		public SteamPlatformApi api { get { return m_api; } }

		public event OnInitialized OnInitializedEvent;
		public event SystemPause OnSystemPause;

		public bool initialized { get { return m_apiInitialized; } }

		private SteamPlatformApi m_api;
		private bool m_apiInitialized;
		private OnInitialized m_callback;

		private System.Collections.Generic.List<IPlatformDependent> m_platformDependents = new System.Collections.Generic.List<IPlatformDependent> ();

		/// <summary>
		/// Dependents added after initialization are updated but never get Init from here.
		/// </summary>
		public void RegisterPlatformDependent (IPlatformDependent platformDependent) {
			m_platformDependents.Add (platformDependent);
		}

		public void Init (OnInitialized callback) {
			m_api = new SteamPlatformApi ();
			m_callback = callback;
			m_api.Init (OnApiInitialized);
		}

		public void Update () {
			// Update does nothing before Init.
			if (m_api == null) {
				return;
			}

			m_api.Update ();

			if (!m_apiInitialized) {
				return;
			}

			var dependentCount = m_platformDependents.Count;
			for (int i = 0; i < dependentCount; i++) {
				m_platformDependents [i].Update ();
			}
		}

		private void OnApiInitialized (Result result) {
			m_apiInitialized = true;

			var dependentCount = m_platformDependents.Count;
			for (int i = 0; i < dependentCount; i++) {
				m_platformDependents [i].Init ();
			}

			if (OnInitializedEvent != null) {
				OnInitializedEvent.Invoke (result);
			}

			if (m_callback != null) {
				var temp = m_callback;
				// Cleared before the call so the callback runs at most once.
				m_callback = null;
				temp.Invoke (result);
			}
		}

		public void DoSystemPause (bool paused) {
			if (OnSystemPause != null) {
				OnSystemPause.Invoke (paused);
			}
		}

		/// <summary>
		/// Needs Init first, since m_api is null until then.
		/// </summary>
		public bool PlatformHasPaused () {
			return m_api.PlatformHasPaused ();
		}

		public void TakeOwnershipOfPause () {
			m_api.TakeOwnershipOfPause ();
		}
	}
}
