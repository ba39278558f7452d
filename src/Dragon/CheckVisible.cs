/*
 * Relays Unity's visibility callbacks for this object's renderer to the OnVisible and OnInvisible
 * actions, skipping either one when no handler is assigned.
 */
using UnityEngine;
using System;

namespace Sellaren.Dragon
{
	/// <summary>
	/// Check visible.
	/// </summary>
	public class CheckVisible : MonoBehaviour
	{
		public Action OnVisible;
		public Action OnInvisible;

		void OnBecameVisible() {
			if (OnVisible != null) {
				OnVisible();
			}
		}

		void OnBecameInvisible() {
			if (OnInvisible != null) {
				OnInvisible();
			}
		}
	}
}
