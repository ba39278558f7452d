/*
 * Abstract base for animator state behaviours that act on a CombatHandler. The handler is handed
 * in at runtime through SetCombatHandler and is not stored in the animator asset.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
	public abstract class CombatStateBehaviour : StateMachineBehaviour
	{
		[System.NonSerialized]
		protected CombatHandler combatHandler;

		public void SetCombatHandler(CombatHandler handler)
		{
			combatHandler = handler;
		}
	}
}
