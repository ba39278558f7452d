/*
 * Applies a list of puzzle and lock pairs, setting each puzzle's Locked flag to its own configured
 * value, so one trigger can lock some puzzles and unlock others.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Sellaren.Dragon
{
    /// <summary>
    /// Event to Set a Puzzle Lock Status.
    /// </summary>
    public class SetPuzzleLockStatusEvent : TriggerEvent
    {
        [SerializeField]
        private List<PuzzleLockConfiguration> m_puzzleTargets;

        public override void Trigger(Collider collider, GameObject sender)
        {
            for(int i = 0; i < m_puzzleTargets.Count; ++i)
            {
                // Null list entries are skipped.
                if (m_puzzleTargets[i] != null)
                {
                    m_puzzleTargets[i].puzzle.Locked = m_puzzleTargets[i].locked;
                }
            }
        }
    }

    /// <summary>
    /// One puzzle together with the lock state to give it.
    /// </summary>
    [System.Serializable]
    public class PuzzleLockConfiguration
    {
        [SerializeField]
        public PuzzleBase puzzle;
        [SerializeField]
        public bool locked;
    }
}
