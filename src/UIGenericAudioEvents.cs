/*
 * Listens to UIAudioEvents from Awake until destruction and posts the mapped Fabric event id; None
 * events and a missing mapping are ignored.
 */
using UnityEngine;


namespace Sellaren
{
	public class UIGenericAudioEvents : MonoBehaviour
	{
		[SerializeField]
		private UIAudioEventMapping m_uiAudioEvents;

		private void Awake()
		{
			UIAudioEvents.OnPlayUIAudioEvent += this.PlayAudioEvent;
		}

		private void OnDestroy()
		{
			UIAudioEvents.OnPlayUIAudioEvent -= this.PlayAudioEvent;
		}

		private void PlayAudioEvent(UIAudioEvent audioEvent)
		{
			if (m_uiAudioEvents == null || audioEvent == UIAudioEvent.None) return;

			Fabric.EventManager.Instance.PostEvent(m_uiAudioEvents.GetAudioID(audioEvent));
		}
	}
}
