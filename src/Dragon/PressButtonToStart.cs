/*
 * Runs the title screen, which waits for a button press before loading progress and configuration.
 * Each time the menu opens, input is ignored until the platform manager reports it is initialized
 * and a further 1.5 real-time seconds pass. The first press after that plays a sound and calls
 * LoadProgress. LoadProgress disables input, fires the button animation, starts a fade with a
 * loading spinner and asks the game to load. Once loading calls back and the fade has gone idle,
 * AllReady finishes the fade and closes the menu, and input is enabled again when the fade
 * finishes.
 */
using Rewired;
using System;
using System.Collections;
using TMPro;
using UnityEngine;

namespace Sellaren.Dragon
{
	[RequireComponent(typeof(Animator))]
	public class PressButtonToStart : FrontendMenuOptionsList, IMenuActionDefiner
	{
		#region Options

		public enum PressButtonToStartAction
		{
			StartGame = 0,

			ChangeUser = 1,
		}
		#endregion

		#region Inspector Fields

		[SerializeField] TextMeshProUGUI m_pressAnyButtonTxt = null;
		[SerializeField] GameObject m_changeUserButtonObj = null;
		[SerializeField] TextMeshProUGUI m_changeUserButtonTxt = null;

		#endregion

		#region Private Fields

		/// <summary>
		/// Text id that is translated, with sprite tags, each time the menu opens.
		/// </summary>
		string m_pressAnyButtonToStart = "TID_UI_PRESSANYBUTTONTOCONTINUE";

		bool m_pressedButton = false;

		Animator m_animatorButton = null;
		int m_animTriggerOnButtonPressed = Animator.StringToHash("OnButtonPressed");

		[SerializeField] PostFabricEvent m_sndPressToStart;

		#endregion

		bool m_isChangingUser = false;

		bool m_transitionIdleFinished = false;

		bool m_isReadyForInput = false;

		Type IMenuActionDefiner.GetActionIndexType()
		{
			return typeof(PressButtonToStartAction);
		}

		protected override void Awake()
		{
			base.Awake();

			m_animatorButton = GetComponent<Animator>();

			// With the runprofiler option set, loading starts at once in Awake without waiting for
			// a press.
			if (Options.runprofiler)
			{
				LoadProgress();
			}
		}

		protected override void OnMenuOpen(bool justOpened)
		{
			base.OnMenuOpen(justOpened);

			m_isReadyForInput = false;

			Debug.Log("OnMenuOpen " + justOpened);
			// m_pressedButton is cleared on open unless a user change is in progress.
			if (!m_isChangingUser)
			{
				m_pressedButton = false;
				m_isChangingUser = false;
			}

			m_pressAnyButtonTxt.text = TextUtils.TranslateWithSprites(m_pressAnyButtonToStart, LocalizationType.Menu);


			m_changeUserButtonObj.SetActive(false);
			m_changeUserButtonTxt.text = string.Empty;

			StartCoroutine(DelayedReadyForInput());
		}

		private IEnumerator DelayedReadyForInput()
		{
			while (!DragonGlobalAccessor.DragonGame.platformManager.initialized)
			{
				yield return null;
			}

			// WaitForSecondsRealtime ignores Time.timeScale, so this delay still runs while the
			// game is paused.
			yield return new WaitForSecondsRealtime(1.5f);

			m_isReadyForInput = true;
		}

		public override void DoUpdate()
		{
			base.DoUpdate ();

			if (!m_isReadyForInput) return;

			// m_pressedButton blocks a second load until AllReady clears it.
			if(!m_pressedButton && DragonGlobalAccessor.DragonInputManager.IsReady && DragonGlobalAccessor.DragonInputManager.anyButtonPressed)
			{
				if(m_sndPressToStart != null)
				{
					m_sndPressToStart.PlayEvent();
				}

				LoadProgress();
			}
		}

		void LoadProgress()
		{
			DragonGlobalAccessor.DragonGame.UnpauseNoMenu();

			m_isReadyForInput = false;
			// enviar la señal de animacion.
			m_pressedButton = true;

			m_animatorButton.SetTrigger(m_animTriggerOnButtonPressed);

			GlobalAccessor.InputManager.DisableInput();
			// Removing the handler before adding it keeps at most one subscription of it, even if
			// LoadProgress runs again.
			TransitionLibrary.OnTransitionIdle -= OnTransitionIdle;
			TransitionLibrary.OnTransitionIdle += OnTransitionIdle;
			// Reset before the transition starts, so a stale idle signal cannot end the wait
			// early.
			m_transitionIdleFinished = false;

			TransitionLibrary.StartTransition(TransitionLibrary.GetProfileFromIdentifier("Fade"), LoadingScreenType.FRONTEND);
			Singleton<TransitionHUD>.Instance.ActivateLoadingSpinnerUI(true);

			Debug.Log("PressButtonToStart: Loading Data from Storage with user: " +
					  DragonGlobalAccessor.DragonGame.userManager.currentUser);
            DragonGlobalAccessor.DragonGame.InitAndLoadProgressAndConfig(delegate() 
            {
				// The wait runs on the game's coroutine host rather than on this menu, so it
				// continues even if this component is deactivated.
				DragonGlobalAccessor.DragonGame.StartCoroutine(WaitUntilTransitionIsIdleToFinish());
			});
		}

		IEnumerator WaitUntilTransitionIsIdleToFinish()
        {
			while(m_transitionIdleFinished == false)
            {
				yield return null;
            }
			AllReady();
        }

		void AllReady()
		{
			m_isChangingUser = false;
			m_pressedButton = false;
			// When the menu is already inactive, only the flags are reset, and the fade is not
			// finished from here.
			if (!IsActive) return;
			Debug.Log("PressButtonToStart: User and Storage Initialized, hide this screen");

			m_transitionIdleFinished = false;

			TransitionLibrary.OnTransitionFinished -= OnTransitionFinished;
			TransitionLibrary.OnTransitionFinished += OnTransitionFinished;
			Singleton<TransitionHUD>.Instance.ActivateLoadingSpinnerUI(false);
			TransitionLibrary.FinishTransition(TransitionLibrary.GetProfileFromIdentifier("Fade"));


			CloseMenu();
		}

		protected override void OnClosingMenu()
		{
			base.OnClosingMenu();
		}

		void OnTransitionIdle(TransitionProfile profile)
		{
			// Each handler unsubscribes itself, so it runs once for each subscription made in
			// LoadProgress or AllReady.
			TransitionLibrary.OnTransitionIdle -= OnTransitionIdle;

			m_transitionIdleFinished = true;
		}

		void OnTransitionFinished(TransitionProfile profile)
		{
			TransitionLibrary.OnTransitionFinished -= OnTransitionFinished;
			GlobalAccessor.InputManager.EnableInput();

			
		}

		void CheckUser()
		{
		}
	}
}
