/*
 * Completes when every sub-puzzle in m_puzzles is complete, and uncompletes as soon as one
 * reverts. Sub-puzzle events update a status table and a pending state, and Update applies that
 * pending state through SetPuzzleState.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Sellaren.Dragon
{
	public class PuzzleMaster : PuzzleBase
	{
#region Vars
		[SerializeField] protected List<PuzzleBase>				m_puzzles;
		protected Dictionary<PuzzleBase, bool>					m_puzzleStatus;
		private PuzzleState										m_nextState = PuzzleState.PuzzleIncomplete;
#endregion // Vars
#region Monobehaviour
		protected override void Awake()
		{
			base.Awake();
			// Each non-null sub-puzzle starts marked incomplete; with none listed, the master
			// never completes.
			m_puzzleStatus = new Dictionary<PuzzleBase, bool>();

			if (m_puzzles != null)
			{
				for (int i = 0; i < m_puzzles.Count; i++)
				{
					if(m_puzzles[i] != null)
						m_puzzleStatus.Add(m_puzzles[i], false);
				}
			}
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			foreach (KeyValuePair<PuzzleBase, bool> puzzle in m_puzzleStatus)
			{
				puzzle.Key.OnPuzzleCompleted += OnSubPuzzleCompleted;
				puzzle.Key.OnPuzzleUncompleted += OnSubPuzzleUncompleted;
			}
		}

		protected override void OnDisable()
		{
			base.OnDisable();
			foreach (KeyValuePair<PuzzleBase, bool> puzzle in m_puzzleStatus)
			{
				puzzle.Key.OnPuzzleCompleted -= OnSubPuzzleCompleted;
				puzzle.Key.OnPuzzleUncompleted -= OnSubPuzzleUncompleted;
			}
		}

		protected override void OnValidate()
		{
			base.OnValidate();
		}
#endregion // Monobehaviour
#region Methods
		protected virtual void OnSubPuzzleCompleted(PuzzleBase puzzle)
		{
			m_puzzleStatus[puzzle] = true;
			foreach (KeyValuePair<PuzzleBase, bool> p in m_puzzleStatus)
			{
				if (!p.Value)
					return;
			}
			// Reached only when no entry is false, for example when the third of three sub-puzzles
			// completes.
			m_nextState = PuzzleState.PuzzleComplete;
		}

		protected virtual void OnSubPuzzleUncompleted(PuzzleBase puzzle)
		{
			m_puzzleStatus[puzzle] = false;
			m_nextState = PuzzleState.PuzzleIncomplete;
		}
#endregion // Methods
#region MonobehaviourHat
		protected override void Update()
		{
			base.Update();
			// Because the change is applied here rather than in the handlers, it lands on the next
			// frame. A locked master keeps retrying each frame until it is unlocked.
			if (PuzzleStatus != m_nextState)
				SetPuzzleState(m_nextState);
		}
#endregion // MonobehaviourHat
	}
}
