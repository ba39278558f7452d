using System;

namespace Sellaren.Dragon
{
	/// <summary>
	/// Transition played around a dialogue: the transition profile's identifier, the event fired
	/// while the screen is covered, and how long the covered screen is held before it opens.
	/// </summary>
	[Serializable]
	public struct DialogueTransitionParameters
	{
		public string profile;
		public TriggerEvent events;
		public float idleDelay;
	}
}
