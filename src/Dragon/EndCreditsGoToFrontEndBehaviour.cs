/*
 * On entering the state, sends the game back to the frontend if it is in its credits state.
 * Otherwise it closes the open CreditsMenu, if the menu manager returns one. Nothing happens when
 * no game object is registered.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
	public class EndCreditsGoToFrontEndBehaviour : StateMachineBehaviour
	{
		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			if (DragonGlobalAccessor.DragonGame != null) {
				if (DragonGlobalAccessor.DragonGame.IsInCreditsState()) {
					// The coroutine is run by the game object, not by this behaviour, because a
					// StateMachineBehaviour cannot start coroutines itself.
					DragonGlobalAccessor.DragonGame.StartCoroutine(DragonGlobalAccessor.DragonGame.GoToFrontend(false));
				} else {
					FrontendMenu menu = Singleton<MenuManager>.Instance.GetMenu (typeof(CreditsMenu));
					if (menu != null) {
						menu.CloseMenu ();
					}
				}
			}
		}
	}
}
