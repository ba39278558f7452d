using System;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Sellaren.Dragon
{
	public class ObjectiveManager : BaseObject
	{
		[SerializeField]
		private Animator m_ObjectivesBannerAnimator;

		[SerializeField]
		private TextMeshProUGUI m_ObjectivesBannerText;

		[SerializeField]
		private GameObject m_mapHint;

		[SerializeField]
		private Image m_objectiveImageHolder;

		[SerializeField]
		private Sprite m_objectiveSprite;

		[SerializeField]
		private Sprite m_bossObjectiveSprite;

		[SerializeField]
		private Sprite m_skyhubObjectiveSprite;

		/// <summary>
		/// Holds the last completed objective for which the banner was shown, and -1 before any.
		/// </summary>
		private int m_currentObjective = -1;

		private float m_showingBannerTimer;

		/// <summary>
		/// Because this starts true, CheckObjectivesBanner does nothing until Update has timed the
		/// banner out or HideMenu has hidden it.
		/// </summary>
		private bool m_showingBanner = true;

		private Coroutine m_showingCoroutine;

		[SerializeField]
		private float m_delayedTimeAfterDialogues = 2f;

		[SerializeField]
		private float m_delayedTimeAfterDialoguesSkyhub = 2f;

		[SerializeField]
		private float TimeToDisplayObjectivesBanner = 10f;

		private int showBannerboolID = Animator.StringToHash("ShowBanner");

		private int quickHideBannerboolID = Animator.StringToHash("QuickHideBanner");

		protected override void Start()
		{
			base.Start();
			if (!DragonGlobalAccessor.DragonGameUIManager.RegisterObjectivesManager(this))
			{
				Debug.LogWarning("Multiple Objectives managers registered.");
				UnityEngine.Object.Destroy(base.gameObject);
			}
			UnityEngine.Object.DontDestroyOnLoad(base.gameObject);
		}

		private void Update()
		{
			// The display timer pauses while dialogue runs or another menu covers the HUD.
			if ((Singleton<DialogueExecutor>.HasInstance && Singleton<DialogueExecutor>.Instance.Executing) || !this.IsHUDOnTop())
			{
				return;
			}
			if (this.m_showingBanner)
			{
				this.m_showingBannerTimer += UnityEngine.Time.deltaTime;
				if (this.m_showingBannerTimer > this.TimeToDisplayObjectivesBanner)
				{
					this.ShowObjectivesBanner(false, false);
				}
			}
		}

		public void CheckObjectivesBanner()
		{
			if (!this.m_showingBanner)
			{
				if (this.m_showingCoroutine != null)
				{
					// The coroutine runs on the game object rather than on this one, so stopping
					// it must go through that same object.
					DragonGlobalAccessor.DragonGame.StopCoroutine(this.m_showingCoroutine);
				}
				this.m_showingCoroutine = DragonGlobalAccessor.DragonGame.StartCoroutine(this.DelayedCheckToFireObjectivesAfterDialogues());
			}
		}

		public void SetObjectiveType(ObjectiveType type)
		{
			switch (type)
			{
			case ObjectiveType.Exploration:
				this.m_objectiveImageHolder.sprite = this.m_objectiveSprite;
				break;
			case ObjectiveType.Boss:
				this.m_objectiveImageHolder.sprite = this.m_bossObjectiveSprite;
				break;
			case ObjectiveType.Skyhub:
				this.m_objectiveImageHolder.sprite = this.m_skyhubObjectiveSprite;
				break;
			}
		}

		/// <summary>
		/// Exploration and flight have their own delays, and any other state uses 2 seconds.
		/// </summary>
		private float GetDelayedTime()
		{
			if (DragonGlobalAccessor.DragonGame.IsInExplorationState())
			{
				return this.m_delayedTimeAfterDialogues;
			}
			if (DragonGlobalAccessor.DragonGame.IsInFlightState())
			{
				return this.m_delayedTimeAfterDialoguesSkyhub;
			}
			return 2f;
		}

		private IEnumerator DelayedCheckToFireObjectivesAfterDialogues()
		{
			// The coroutine waits one frame at a time until a dialogue executor exists.
			while (!Singleton<DialogueExecutor>.HasInstance)
			{
				yield return null;
			}
			if (!Singleton<DialogueExecutor>.Instance.Executing)
			{
				// The first delay applies only if no dialogue is running now. Otherwise the loop
				// below adds the delay once the dialogue ends.
				yield return new WaitForSecondsRealtime(this.GetDelayedTime());
			}
			// After dialogue ends and the HUD is on top, the delay runs again and the loop then
			// rechecks, so a new dialogue or menu during the delay restarts the wait. Realtime
			// waits ignore the time scale.
			while (Singleton<DialogueExecutor>.Instance.Executing || !this.IsHUDOnTop())
			{
				while (Singleton<DialogueExecutor>.Instance.Executing || !this.IsHUDOnTop())
				{
					yield return null;
				}
				yield return new WaitForSecondsRealtime(this.GetDelayedTime());
			}
			this.InternalShowObjective();
			this.m_showingCoroutine = null;
			yield break;
		}

		private void InternalShowObjective()
		{
			if (this.ShouldShowBanner())
			{
				this.m_currentObjective = (int)DragonGlobalAccessor.PlayerProgress.GetLastObjectiveCompleted();
				// For example, a last completed value of 15 gives 16, which still shows, while 16
				// gives 17, which shows nothing.
				if (this.m_currentObjective + 1 <= 16)
				{
					this.SetObjectivesBannerText(DragonGlobalAccessor.PlayerProgress.GetStringIDFromNextObjective());
					this.ShowObjectivesBanner(true, false);
				}
			}
		}

		private void ShowObjectivesBanner(bool show, bool fastHide = false)
		{
			if (this.m_ObjectivesBannerAnimator != null)
			{
				// Showing resets the quick-hide trigger, so a pending quick hide does not cut
				// short the new banner. In every case the timer restarts from zero.
				if (fastHide)
				{
					this.m_ObjectivesBannerAnimator.SetTrigger(this.quickHideBannerboolID);
				}
				if (show)
				{
					this.m_mapHint.SetActive(DragonGlobalAccessor.DragonGame.IsMapAvailable());
					this.m_ObjectivesBannerAnimator.ResetTrigger(this.quickHideBannerboolID);
				}
				this.m_ObjectivesBannerAnimator.SetBool(this.showBannerboolID, show);
				this.m_showingBanner = show;
				this.m_showingBannerTimer = 0f;
			}
		}

		private void SetObjectivesBannerText(string nextObjective)
		{
			if (this.m_ObjectivesBannerText != null)
			{
				this.m_ObjectivesBannerText.text = TextUtils.Translate(nextObjective, LocalizationType.Menu);
			}
		}

		/// <summary>
		/// Cancelling the pending coroutine stops a delayed show from bringing the banner back
		/// after this hide.
		/// </summary>
		public void HideMenu(bool fastHide = false)
		{
			if (this.m_showingCoroutine != null)
			{
				DragonGlobalAccessor.DragonGame.StopCoroutine(this.m_showingCoroutine);
				this.m_showingCoroutine = null;
			}
			this.ShowObjectivesBanner(false, fastHide);
		}

		/// <summary>
		/// In exploration the banner shows only if the last completed objective has changed since
		/// it was last shown. In flight it always shows.
		/// </summary>
		private bool ShouldShowBanner()
		{
			return DragonGlobalAccessor.PlayerProgress != null && ((DragonGlobalAccessor.DragonGame.IsInExplorationState() && this.m_currentObjective != (int)DragonGlobalAccessor.PlayerProgress.GetLastObjectiveCompleted()) || DragonGlobalAccessor.DragonGame.IsInFlightState());
		}

		private bool IsHUDOnTop()
		{
			if (DragonGlobalAccessor.DragonGame.IsInExplorationState())
			{
				return Singleton<MenuManager>.Instance.IsMenuStackTop(typeof(HUDManager));
			}
			if (DragonGlobalAccessor.DragonGame.IsInFlightState())
			{
				return Singleton<MenuManager>.Instance.IsMenuStackTop(typeof(SkyHubHUDManager));
			}
			// In any other state this returns false, which both freezes Update's timer and keeps
			// the coroutine waiting.
			return false;
		}
	}
}
