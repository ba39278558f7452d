using System.Collections;
using UnityEngine;

namespace Sellaren
{
	public static class Utils
	{
		/// <summary>
		/// The value a flag takes under a state change: Enable and Disable set it, Toggle flips it.
		/// </summary>
		public static bool GetNewValue(ChangeState state, bool currentValue)
		{
			switch (state)
			{
				case ChangeState.Enable:
					return true;
				case ChangeState.Disable:
					return false;
				default:
					return !currentValue;
			}
		}

		/// <summary>
		/// Waits in real time, so it runs out while the game is paused.
		/// </summary>
		public static IEnumerator WaitForRealSeconds(float seconds)
		{
			float end = Time.realtimeSinceStartup + seconds;
			while (Time.realtimeSinceStartup < end)
			{
				yield return null;
			}
		}
	}
}
