using System;
using UnityEngine;
using System.Collections.Generic;

namespace Sellaren
{
	internal class DummyPresenceApi
	{
		public DummyPresenceApi(SystemLanguage[] supportedLanguages, PresenceManager.Localize localize)
		{
		}

		public void Init()
		{
		}

		public void PresenceChanged(PresenceInstance presence)
		{
		}

		public void ClearPresence(User user)
		{
		}

		public void Update()
		{
		}
	}

	[Serializable]
	public class PresenceInstance : MonoBehaviour
	{
		[SerializeField]
		public string m_IDString;

		private void Start()
		{
			// Registration happens in Start rather than Awake so GlobalAccessor.Game and its
			// presence manager already exist.
			GlobalAccessor.Game.presenceManager.AddPresence(this);
		}

		private void OnDestroy()
		{
			// During shutdown the game object may already be gone, so removal is skipped instead
			// of throwing.
			if (GlobalAccessor.Game != null)
			{
				GlobalAccessor.Game.presenceManager.RemovePresence(this);
			}
		}
	}

	/// <summary>
	/// Keeps presences as a stack: the last added entry is the one shown; removing it reveals the
	/// one below.
	/// </summary>
	public class PresenceManager : IPlatformDependent
	{
		private DummyPresenceApi m_api;

		protected SystemLanguage[] supportedLanguages = new SystemLanguage[]
		{			
			SystemLanguage.English
		};

		private List<PresenceInstance> m_presenceList = new List<PresenceInstance>();

		public delegate string Localize(string textId, SystemLanguage language);
		
		public void Init()
		{
            m_api = new DummyPresenceApi(supportedLanguages, LocalizeText);
            // Initialize the Presence Api
            m_api.Init();
		}

		public void Update()
		{
			m_api.Update();
		}

		/// <summary>
		/// Adds a presence to the presence stack, but only one instance of that presence can exists in the stack.
		/// </summary>
		public bool AddPresence(PresenceInstance presence)
		{
			if (presence == null)
			{
				return false;
			}

			// Locate any previous instances of this same presence 'texts' and remove them
			if (m_presenceList.Contains(presence))
			{
				// Re-adding an existing presence moves it to the top rather than duplicating it.
				m_presenceList.RemoveAll(item => item == presence);
			}

			// Push the new presence to the presence list
			m_presenceList.Add(presence);

			// Presences can arrive before Init creates the api; they are still stacked and
			// reported once they change again.
			if(m_api != null)
			{
				m_api.PresenceChanged(presence);
			}

			return true;
		}

		/// <summary>
		/// Removes a presence from the stack and show the previous one pushed, 
		/// </summary>
		public bool RemovePresence(PresenceInstance presence)
		{
			// Unknown or already removed presences return false and leave the stack untouched.
			if (m_presenceList.Count > 0 && m_presenceList.Contains(presence))
			{
				m_presenceList.RemoveAll(item => item == presence);

				// If there are previous presences still, show the previous one
				if (m_presenceList.Count > 0)
				{
					// Unlike AddPresence this does not null-check m_api, so removal before Init
					// throws when entries remain.
					m_api.PresenceChanged(m_presenceList[m_presenceList.Count - 1]);
				}

				return true;
			}

			return false;
		}

		public PresenceInstance GetCurrentPresence()
		{
			if (m_presenceList.Count == 0)
			{
				return null;
			}

			return m_presenceList[m_presenceList.Count - 1];
		}

		protected virtual string LocalizeText(string textId, SystemLanguage language)
		{
			// Fallback localization returns the text id itself for every language.
			return string.Copy(textId);
		}
	}
}
