/*
 * Asset that maps each UIAudioEvent, by its integer value, to a Fabric event id computed in the
 * editor from a list of event names.
 */
using System.Collections.Generic;
using Fabric;
using UnityEngine;

namespace Sellaren
{
	[CreateAssetMenu(menuName = "Dragon/Audio/UI Audio Events")]
	public class UIAudioEventMapping : ScriptableObject
	{
		[SerializeField]
		private List<string> m_uiEvents = new List<string>();

		[SerializeField]
		private List<int> m_uiEventIDs = new List<int>();

		public int GetAudioID(UIAudioEvent audioEvent)
		{
            int eventIndex = (int)audioEvent;

            // An event past the end of the list gives id 0. With three names, event value 3
            // returns 0.
            if (eventIndex >= m_uiEventIDs.Count)
            {
                return 0;
            }
            else
            {
                return m_uiEventIDs[(int)audioEvent];
            }
		}

		private void OnValidate()
		{
			// The ids are rebuilt from the names on every editor change, so both lists keep the
			// same length and order.
			m_uiEventIDs = new List<int>();
			for (int i = 0; i < m_uiEvents.Count; i++)
			{
				m_uiEventIDs.Add(Fabric.EventManager.GetIDFromEventName(m_uiEvents[i]));
			}
		}
	}
}
