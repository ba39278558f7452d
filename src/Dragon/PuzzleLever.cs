/*
 * Models a two-position lever whose Right position marks the puzzle complete and whose Left
 * position marks it incomplete. A hit from the current exploration player shifts it when CanShift
 * allows; the shift flips the state and sets the animator's Shifted parameter, and the puzzle
 * state changes only when the animation sends its "Shifted" event. Auto levers, and AutoReturn
 * levers once complete, start the shift timer again after each shift, and Auto levers also start
 * it on enable. An Ice hit that cannot shift pauses that timer and starts a freeze timer whose end
 * resumes it.
 */
using System;
using UnityEngine;

namespace Sellaren.Dragon
{
	public class PuzzleLever : AnimatablePuzzle
	{
		private enum LeverState
		{
			Left,
			Right
		}

		private enum LeverType
		{
			Standard,
			OneShot,
			/// <summary>
			/// AutoReturn shifts back by itself after the return time once complete; Auto keeps
			/// shifting every return time.
			/// </summary>
			AutoReturn,
			Auto
		}

		[SerializeField]
		private LeverType m_leverType;

		[SerializeField]
		[Range(1f, 60f)]
		private float m_returnTime;

		[SerializeField]
		[Range(1f, 60f)]
		private float m_freezeTime;

		private LeverState m_leverState;

		private bool m_shifting;

		private GenericTimer m_shiftTimer;

		private GenericTimer m_freezeTimer;

		private int m_animShiftedID = Animator.StringToHash("Shifted");

		private bool CanShift
		{
			get
			{
				bool flag = true;
				switch (m_leverType)
				{
				case LeverType.Standard:
					flag = true;
					break;
				case LeverType.OneShot:
					// OneShot may shift only while incomplete, so once it reaches Right it stays
					// there.
					flag = (PuzzleStatus == PuzzleState.PuzzleIncomplete);
					break;
				case LeverType.AutoReturn:
					flag = (PuzzleStatus == PuzzleState.PuzzleIncomplete);
					break;
				}
				// Auto has no case and keeps true, so it can also be shifted by hand; every type
				// still needs no shift in progress, no running freeze, no paused shift timer and
				// no lock.
				return flag && !m_shifting && !m_freezeTimer.IsRunning && !m_shiftTimer.Paused && !base.Locked;
			}
		}

		public override void OnHit(Transform sender, int damage, DamageInfo damageInfo)
		{
			if (damageInfo != null && DragonGlobalAccessor.DragonGame.IsCurrentExplorationPlayer(damageInfo.ownerOfAttack.gameObject))
			{
				base.OnHit(sender, damage, damageInfo);
				if (CanShift)
				{
					ShiftLever();
				}
				else if (damageInfo.elementalType == ElementalType.Ice && !m_shifting)
				{
					// Pausing holds back a pending automatic shift while frozen; OnLeverUnfrozen
					// resumes it when the freeze time ends.
					if (m_shiftTimer.IsRunning)
					{
						m_shiftTimer.Pause();
					}
					m_freezeTimer.Start(m_freezeTime, new Action(OnLeverUnfrozen), null);
				}
			}
		}

		protected override void Awake()
		{
			base.Awake();
			m_shiftTimer = new GenericTimer();
			m_freezeTimer = new GenericTimer();
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			// Applies the stored state again so the animator matches it after the lever is
			// enabled.
			SetAnimationValue(m_animShiftedID, m_leverState == LeverState.Right);
			if (m_leverType == LeverType.Auto)
			{
				m_shiftTimer.Start(m_returnTime, new Action(ShiftLever), new object[0]);
			}
		}

		protected override void OnDisable()
		{
			base.OnDisable();
			if (Singleton<TimerExecutor>.HasInstance)
			{
				m_shiftTimer.Stop();
				m_freezeTimer.Stop();
			}
		}

		protected override void HandleAnimationEvent(string eventID)
		{
			switch (eventID)
			{
			case "Shifted":
				// Clearing the flag here means CanShift allows the next shift only after the
				// animation has finished.
				m_shifting = false;
				switch (m_leverState)
				{
				case LeverState.Left:
					SetPuzzleState(PuzzleState.PuzzleIncomplete);
					break;
				case LeverState.Right:
					SetPuzzleState(PuzzleState.PuzzleComplete);
					break;
				}
				if ((m_leverType == LeverType.AutoReturn && PuzzleStatus == PuzzleState.PuzzleComplete) || m_leverType == LeverType.Auto)
				{
					m_shiftTimer.Start(m_returnTime, new Action(ShiftLever), new object[0]);
				}
				break;
			}
		}

		private void ShiftLever()
		{
			m_shifting = true;
			// Toggles between the two values: Left (0) gives 1, Right, and Right (1) gives 2 % 2 =
			// 0, Left.
			m_leverState = (LeverState)(((int)m_leverState + 1) % 2);
			SetAnimationValue(m_animShiftedID, m_leverState == LeverState.Right);
		}

		private void OnLeverUnfrozen()
		{
			if (m_shiftTimer.Paused)
			{
				m_shiftTimer.Unpause();
			}
		}
	}
}
