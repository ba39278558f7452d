using System.Collections.Generic;
using UnityEngine;

namespace Sellaren.Dragon
{
	/// <summary>
	/// A plate that is complete while something of type T stands on it. Subclasses decide what
	/// counts, keep m_objects and call SetState. A one-shot plate stays complete once pressed.
	/// </summary>
	public abstract class PuzzlePressurePlate<T> : PuzzleBase where T : Component
	{
		[SerializeField] protected bool m_oneShot = false;

		protected List<T> m_objects;

		protected abstract bool VerifyTriggerObject(GameObject instanceObject, ref T instance);
		protected abstract void RegisterObject(T instance);
		protected abstract void DeregisterObject(T instance);

		private void OnTriggerEnter(Collider other)
		{
			T instance = null;
			if (VerifyTriggerObject(other.gameObject, ref instance))
			{
				RegisterObject(instance);
			}
		}

		private void OnTriggerExit(Collider other)
		{
			T instance = null;
			if (VerifyTriggerObject(other.gameObject, ref instance))
			{
				DeregisterObject(instance);
			}
		}

		/// <summary>
		/// Pressed completes the puzzle and released uncompletes it. A one-shot plate locks itself
		/// when it completes, so releasing it changes nothing.
		/// </summary>
		protected void SetState(bool pressed)
		{
			SetPuzzleState(pressed ? PuzzleState.PuzzleComplete : PuzzleState.PuzzleIncomplete);

			if (m_oneShot && PuzzleStatus == PuzzleState.PuzzleComplete)
			{
				Locked = true;
			}
		}
	}
}
