/*
 * Platform layer used by PlatformManager: Init stores the initialization callback, and the first
 * Update afterwards reports Success through it once. The pause queries always answer that the
 * platform has not paused, and TakeOwnershipOfPause does nothing.
 */
using UnityEngine;

namespace Sellaren
{
	public class SteamPlatformApi
	{
		//---------------------------------------------------------------------
		//-- Data members
		//---------------------------------------------------------------------
		private PlatformManager.OnInitialized m_callback;
		private bool m_callbackCalled = false;


		//---------------------------------------------------------------------
		//-- Methods
		//---------------------------------------------------------------------
		public virtual void Init(PlatformManager.OnInitialized callback)
		{
			m_callback = callback;
		}

		public virtual void Update()
		{
			// The flag is set even when no callback is stored, so Init must come before the first
			// Update.
			if (!m_callbackCalled)
			{
				m_callbackCalled = true;
				if (m_callback != null)
				{
					m_callback(PlatformManager.Result.Success);
				}
			}
		}

		public virtual bool PlatformHasPaused()
		{
			return false;
		}

		public virtual void TakeOwnershipOfPause()
		{
		}
	}
}
