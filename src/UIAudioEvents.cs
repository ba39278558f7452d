/*
 * Static hub that lets any code raise a UI audio event; PlayUIAudioEvent does nothing when no
 * listener is subscribed.
 */
using System;

namespace Sellaren
{
	public static class UIAudioEvents 
	{
        private static Action<UIAudioEvent> onPlayUIAudioEvent;
        public static event Action<UIAudioEvent> OnPlayUIAudioEvent 
		{
			add { onPlayUIAudioEvent += value; }
			remove { onPlayUIAudioEvent -= value; }
		}

		public static void PlayUIAudioEvent(UIAudioEvent audioEvent)
		{
			if (onPlayUIAudioEvent != null)
			{
				onPlayUIAudioEvent.Invoke(audioEvent);
			}
		}
    }
}
