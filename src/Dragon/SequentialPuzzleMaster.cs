/*
 * Extends the all-complete master by handing out event sets in list order as sub-puzzles complete,
 * whichever sub-puzzle it is. It also remembers which sub-puzzle took which set.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Sellaren.Dragon
{
	public class SequentialPuzzleMaster : PuzzleMaster
	{
#region Vars
		[SerializeField] private List<EventSet>			m_events;
		private Stack<int>								m_openEvents;
		private Dictionary<int, int> 					m_associations;
#endregion // Vars
#region Monobehaviour
		protected override void Awake()
		{
			base.Awake();
			m_openEvents = new Stack<int>();
			m_associations = new Dictionary<int, int>();
			// Pushed in reverse so index 0 sits on top and is handed out first.
			for (int i = m_events.Count - 1; i >= 0; i--)
				m_openEvents.Push(i);
		}
#endregion // Monobehaviour
#region Methods
		protected override void OnSubPuzzleCompleted(PuzzleBase puzzle)
		{
			base.OnSubPuzzleCompleted(puzzle);
			// When more sub-puzzles complete than there are sets, the extra completions fire
			// nothing.
			if (m_openEvents.Count > 0)
			{
				int eventIndex = m_openEvents.Pop();
				int puzzleIndex = m_puzzles.IndexOf(puzzle);
				m_associations.Add(puzzleIndex, eventIndex);
				if (m_events[eventIndex] != null)
					m_events[eventIndex].Fire(EventSet.EventState.Complete);
			}
		}

		protected override void OnSubPuzzleUncompleted(PuzzleBase puzzle)
		{
			base.OnSubPuzzleUncompleted(puzzle);
			// Only a sub-puzzle that took an event set fires its undo and returns that set.
			int puzzleIndex = m_puzzles.IndexOf(puzzle);
			int eventIndex;
			if (m_associations.TryGetValue(puzzleIndex, out eventIndex))
			{
				m_associations.Remove(puzzleIndex);
				if (eventIndex >= 0) {
					// Returning the index to the stack lets the next completion reuse it.
					m_openEvents.Push(eventIndex);
				}
				if (m_events[eventIndex] != null)
					m_events[eventIndex].Fire(EventSet.EventState.Uncomplete);
			}
		}
#endregion // Methods
	}
}
