/*
 * Pressure plate held down by puzzle blocks. Blocks entering the trigger are filtered by element
 * and, optionally, counted only while in a required elemental state. The plate counts as pressed
 * whenever at least one block is counted. When a one-shot plate completes, the blocks on it are
 * locked in place.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Sellaren.Dragon
{
	public class PuzzlePressurePlateBlock : PuzzlePressurePlate<PuzzleBlock>
	{
#region Vars
		[SerializeField][EnumFlags] private ElementalType	m_unlockedBy		= ElementalType.None;
		[SerializeField] private bool						m_requiresBlockState= false;
		[SerializeField] private ElementalState				m_requiredState		= ElementalState.None;
		[SerializeField] private bool						m_resetOnDisable	= false;
#endregion // Vars
#region Monobehaviour
		protected override void Awake()
		{
			base.Awake();
			m_objects = new List<PuzzleBlock>();
			// Listens to its own completion so that OnPadPressed runs.
			OnPuzzleCompleted += new OnPuzzleCompletedHandler(OnPadPressed);
		}
		
		protected override void OnDisable()
		{
			base.OnDisable();
			m_objects.Clear();

			// Without this, the plate keeps its pressed state after its list is emptied.
			if (m_resetOnDisable)
				Evaluate();
		}
#endregion // Monobehaviour
#region PuzzlePressurePlate
		protected override bool VerifyTriggerObject(GameObject instanceObject, ref PuzzleBlock instance)
		{
			instance = instanceObject.GetComponent<PuzzleBlock>();
			// The block's element must be a subset of m_unlockedBy; for example, Fire passes a
			// Fire|Ice mask.
			return (instance != null && ValidUnlocker(instance));
		}

		protected override void RegisterObject(PuzzleBlock instance)
		{
			bool	add	= true;
			if(m_requiresBlockState)
			{
				// Stays subscribed even when the block is not yet counted, so a later change into
				// the required state adds it.
				instance.OnStateChanged += new PuzzleBlock.OnStateChangedHandler(OnBlockStateChanged);
				if (instance.State != m_requiredState)
					add = false;
			}
			if (add && !m_objects.Contains(instance))
				m_objects.Add(instance);
			Evaluate();
		}

		protected override void DeregisterObject(PuzzleBlock instance)
		{
			instance.OnStateChanged -= new PuzzleBlock.OnStateChangedHandler(OnBlockStateChanged);
			
			if (m_objects.Contains(instance))
				m_objects.Remove(instance);
			Evaluate();
		}
#endregion // PuzzlePressurePlate
#region Methods
		private void OnBlockStateChanged(PuzzleBlock block, ElementalState newState)
		{
			if(block.State == m_requiredState)
			{
				if (!m_objects.Contains(block))
					m_objects.Add(block);
			}
			else
			{
				if (m_objects.Contains(block))
					m_objects.Remove(block);
			}
			Evaluate();
		}

		private bool ValidUnlocker(PuzzleBlock block)
		{
			return ((m_unlockedBy & block.Element) == block.Element);
		}
		
		private void Evaluate()
		{
			SetState(m_objects.Count > 0);
		}

		private void OnPadPressed(PuzzleBase puzzle)
		{
			if (m_oneShot)
				for (int i = 0; i < m_objects.Count; i++)
					((MovableBlock)m_objects[i]).Locked = true;
		}
#endregion // Methods
	}
}
