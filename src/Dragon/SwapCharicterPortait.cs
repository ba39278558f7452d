/*
 * Switches the character portrait animator between dragon and human and sets which patch HUD
 * pieces are shown. Start shows or hides the patch health, swap prompt and hearts once progress is
 * loaded, or on the load-complete event. OnEnable acts only in exploration state: it takes the
 * current character, fires the matching trigger and subscribes to player switches, and each real
 * switch retriggers the animator and plays the swap sound. OnDestroy removes both subscriptions.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
	public class SwapCharicterPortait : BaseObject
	{
		[SerializeField] private Animator m_animator = null;
		[SerializeField] private PostFabricEvent m_chrSwapSnd = null;
		[SerializeField] private GameObject m_patchHealthObject = null;
		[SerializeField] private GameObject m_patchHeartsObject = null;
		[SerializeField] private GameObject m_swapCharicterButtonPrompt = null;

		private ExplorationCharacterType m_currentPlayer;

		private int m_animationSwapToDragonID;
		private int m_animationSwapToHumanID;

		protected override void Awake()
		{
			base.Awake();

			// Hashing the trigger names once lets later calls set triggers by integer id.
			m_animationSwapToDragonID = Animator.StringToHash("swapToDragon");
			m_animationSwapToHumanID = Animator.StringToHash("swapToHuman");
		}

		protected override void Start()
		{
			base.Start();

			if (DragonGlobalAccessor.PlayerProgressManager.IsLoadedAndReady())
			{
				CheckPatchIsActive();
			}
			else
			{
				// Removing before adding avoids a duplicate handler.
				DragonGlobalAccessor.DragonGame.OnPlayerProgressLoadComplete -= CheckPatchIsActive;
				DragonGlobalAccessor.DragonGame.OnPlayerProgressLoadComplete += CheckPatchIsActive;
			}
		}

		public void CheckPatchIsActive()
		{
			m_patchHealthObject.SetActive(DragonGlobalAccessor.DragonGame.IsPatchActive);
			m_swapCharicterButtonPrompt.SetActive(DragonGlobalAccessor.DragonGame.IsPatchActive);
			// The hearts are hidden only at the Baby stage.
			m_patchHeartsObject.SetActive(!(DragonGlobalAccessor.PlayerProgress.GetCurrentDragonStage() == DragonStage.Baby));
		}

		private void OnPlayerSwitch(ExplorationCharacterType newPlayer)
		{
			// A repeated notification for the same character plays no animation or sound.
			if (m_currentPlayer != newPlayer)
			{
				m_currentPlayer = newPlayer;
				SwapCharactersAnimator();
				m_chrSwapSnd.PlayEvent();
			}
		}

		private void SwapCharactersAnimator()
		{
			// Resetting both triggers clears any pending one, so only the latest direction fires.
			m_animator.ResetTrigger(m_animationSwapToDragonID);
			m_animator.ResetTrigger(m_animationSwapToHumanID);
			m_animator.SetTrigger(m_currentPlayer == ExplorationCharacterType.Human ? m_animationSwapToHumanID : m_animationSwapToDragonID);
		}

		protected override void OnEnable()
		{
			base.OnEnable();

			DragonGame game = DragonGlobalAccessor.DragonGame;
			if (game.IsInExplorationState())
			{
				m_currentPlayer = game.CurrentExplorationCharacterType;
				SwapCharactersAnimator();

				// Remove-then-add keeps one handler across repeated enables.
				game.OnSwitchPlayer -= OnPlayerSwitch;
				game.OnSwitchPlayer += OnPlayerSwitch;
			}
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();

			DragonGame game = DragonGlobalAccessor.DragonGame;
			// Unity's bool conversion is false when the game object is null or destroyed.
			if (game)
			{
				game.OnSwitchPlayer -= OnPlayerSwitch;
				game.OnPlayerProgressLoadComplete -= CheckPatchIsActive;
			}
		}
	}
}
