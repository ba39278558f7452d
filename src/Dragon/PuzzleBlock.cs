using UnityEngine;

namespace Sellaren.Dragon
{
	/// <summary>
	/// Base of the puzzle blocks. It tracks the block's elemental state, sends elemental hits to
	/// the matching handler, tells listeners when the state changes and can put the block back
	/// where it started.
	/// </summary>
	public abstract class PuzzleBlock : PuzzleBase
	{
		public delegate void OnStateChangedHandler(PuzzleBlock block, ElementalState newState);
		public event OnStateChangedHandler OnStateChanged;

		[SerializeField] protected ElementalState m_blockState = ElementalState.Standard;

		protected Animator m_animator;

		private Vector3 m_startPosition;
		private Quaternion m_startRotation;
		private ElementalState m_startState;

		public abstract ElementalType Element { get; }

		public ElementalState State { get { return m_blockState; } }

		protected override void Awake()
		{
			base.Awake();
			m_animator = GetComponentInChildren<Animator>();
			m_startPosition = transform.position;
			m_startRotation = transform.rotation;
			m_startState = m_blockState;
		}

		/// <summary>
		/// Plays the interact sound and runs the plain hit first, then each element carried by the
		/// hit reaches its own handler.
		/// </summary>
		public override void OnHit(Transform sender, int damage, DamageInfo damageInfo)
		{
			base.OnHit(sender, damage, damageInfo);

			if (damageInfo == null || !damageInfo.HasElementalType)
			{
				return;
			}

			if ((damageInfo.elementalType & ElementalType.Ice) == ElementalType.Ice)
			{
				OnIceHit(sender, damage);
			}
			if ((damageInfo.elementalType & ElementalType.Fire) == ElementalType.Fire)
			{
				OnFireHit(sender, damage);
			}
			if ((damageInfo.elementalType & ElementalType.Electricity) == ElementalType.Electricity)
			{
				OnElectricityHit(sender, damage);
			}
		}

		protected virtual void OnIceHit(Transform sender, int damage)
		{
		}

		protected virtual void OnFireHit(Transform sender, int damage)
		{
		}

		protected virtual void OnElectricityHit(Transform sender, int damage)
		{
		}

		/// <summary>
		/// Listeners hear only real changes.
		/// </summary>
		protected void SetState(ElementalState state)
		{
			if (m_blockState != state)
			{
				m_blockState = state;
				FireDelegate(OnStateChanged, this, state);
			}
		}

		/// <summary>
		/// Puts the block back where it was placed, in the state it started in.
		/// </summary>
		public virtual void ResetBlock()
		{
			transform.position = m_startPosition;
			transform.rotation = m_startRotation;
			SetState(m_startState);
		}

		public override void ResetOnGameOver()
		{
			base.ResetOnGameOver();
			ResetBlock();
		}

		protected void ActionSoundEvent(ref PostFabricEvent soundEvent, AudioAction action)
		{
			if (soundEvent == null)
			{
				return;
			}

			switch (action)
			{
				case AudioAction.Play:
					soundEvent.PlayEvent();
					break;
				case AudioAction.Stop:
					soundEvent.StopEvent();
					break;
			}
		}
	}
}
