/*
 * Drives a gong animation from two watched sub-puzzles: Start subscribes to their completed and
 * uncompleted events, and OnDestroy removes the same handlers. A completion starts a delay timer,
 * and after it the matching side flag is set and the gong direction parameter points to that side,
 * -1 for left and 1 for right, if that puzzle is still complete. An uncompletion clears its flag
 * at once and points the gong at whichever side remains, Left first, or 0 when none remains. Both
 * paths share one bit-flag field holding the sides.
 */
using System;
using UnityEngine;

namespace Sellaren.Dragon
{
	public class GongMan : AnimatablePuzzle
	{
		public enum PuzzleElement
		{
			/// <summary>
			/// The values are separate bits, so both sides can be held at once and 0 means no side.
			/// </summary>
			Left = 1,
			Right = 2
		}

		[SerializeField]
		private PuzzleBase m_leftPuzzle;

		[SerializeField]
		private PuzzleBase m_rightPuzzle;

		[SerializeField]
		private float m_delay;

		[EnumFlags]
		private PuzzleElement m_puzzleElements;

		private GenericTimer m_delayTimer;

		private int m_animGongDirectionID = Animator.StringToHash("GongDirection");

		public void SetElement(PuzzleElement element, bool additive)
		{
			// GetElement returns 0 for a puzzle that is neither watched side, so such a call
			// changes nothing.
			if (element != 0)
			{
				if (additive)
				{
					m_puzzleElements |= element;
					// When adding, the direction follows the side just added even if the other
					// side is already set.
					SetAnimationValue(m_animGongDirectionID, (element == PuzzleElement.Left) ? (-1) : 1);
				}
				else
				{
					// Clears the flag; an uncomplete for a side never added leaves it unset.
					m_puzzleElements &= ~element;
					if (ContainsElement(PuzzleElement.Left))
					{
						SetAnimationValue(m_animGongDirectionID, -1);
						return;
					}
					if (ContainsElement(PuzzleElement.Right))
					{
						SetAnimationValue(m_animGongDirectionID, 1);
						return;
					}
					SetAnimationValue(m_animGongDirectionID, 0);
				}
			}
		}

		protected override void Start()
		{
			base.Start();
			m_delayTimer = new GenericTimer();
			if (m_leftPuzzle != null)
			{
				m_leftPuzzle.OnPuzzleCompleted += OnPuzzleElementCompleted;
				m_leftPuzzle.OnPuzzleUncompleted += OnPuzzleElementUncompleted;
			}
			if (m_rightPuzzle != null)
			{
				m_rightPuzzle.OnPuzzleCompleted += OnPuzzleElementCompleted;
				m_rightPuzzle.OnPuzzleUncompleted += OnPuzzleElementUncompleted;
			}
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			if (m_leftPuzzle != null)
			{
				m_leftPuzzle.OnPuzzleCompleted -= OnPuzzleElementCompleted;
				m_leftPuzzle.OnPuzzleUncompleted -= OnPuzzleElementUncompleted;
			}
			if (m_rightPuzzle != null)
			{
				m_rightPuzzle.OnPuzzleCompleted -= OnPuzzleElementCompleted;
				m_rightPuzzle.OnPuzzleUncompleted -= OnPuzzleElementUncompleted;
			}
		}

		private void OnPuzzleElementCompleted(PuzzleBase puzzle)
		{
			PuzzleElement element = GetElement(ref puzzle);
			if (element != 0)
			{
				// The closure captures this puzzle and its side, so the check runs against that
				// puzzle's status when the delay ends.
				m_delayTimer.Start(m_delay, new Action(delegate
				{
					// A puzzle uncompleted during the delay gets no swing.
					if (puzzle.PuzzleStatus == PuzzleState.PuzzleComplete)
					{
						SetElement(element, true);
					}
				}), new object[0]);
			}
		}

		private void OnPuzzleElementUncompleted(PuzzleBase puzzle)
		{
			PuzzleElement element = GetElement(ref puzzle);
			SetElement(element, false);
		}

		private bool ContainsElement(PuzzleElement element)
		{
			// True only when every bit of the given value is set; with Left and Right both set,
			// ContainsElement(Left) is true.
			return (m_puzzleElements & element) == element;
		}

		private PuzzleElement GetElement(ref PuzzleBase puzzle)
		{
			PuzzleElement result = 0;
			// Left is checked first, so a puzzle assigned to both fields resolves to Left.
			if (puzzle == m_leftPuzzle)
			{
				result = PuzzleElement.Left;
			}
			else if (puzzle == m_rightPuzzle)
			{
				result = PuzzleElement.Right;
			}
			return result;
		}
	}
}
