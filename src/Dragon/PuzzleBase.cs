/*
 * Base for puzzles that flip between incomplete and complete. Subclasses request a state through
 * SetPuzzleState, which respects the lock; CompletePuzzle or UncompletePuzzle then updates the
 * state, plays masked audio and raises both the inherited event lists and the C# events. Hits
 * arrive through the IDamageable overload taking DamageInfo, which plays interaction audio for the
 * attacking player's character type before passing to the two-argument overload. Audio IDs are
 * resolved from names in OnValidate, so they are cached before runtime playback.
 */
using UnityEngine;
using Fabric;

namespace Sellaren.Dragon
{
	using EventManager = Fabric.EventManager;
	public abstract class PuzzleBase : TimedPuzzleEventTrigger, IDamageable
	{
#region Types
		protected enum EventType
		{
			PuzzleCompleted,
			PuzzleUncompleted
		}
		protected enum AudioEventType
		{
			/// <summary>
			/// Bit flags so m_audioMask can enable any combination of the three sounds.
			/// </summary>
			PlayerInteract		= 1 << 0,
			PuzzleComplete		= 1 << 1,
			PuzzleUncomplete	= 1 << 2
		}
		public enum PuzzleState
		{
			PuzzleIncomplete,
			PuzzleComplete
		}
		public delegate void OnPuzzleCompletedHandler(PuzzleBase puzzle);
		public delegate void OnPuzzleUncompletedHandler(PuzzleBase puzzle);
		public event OnPuzzleCompletedHandler OnPuzzleCompleted;
		public event OnPuzzleUncompletedHandler OnPuzzleUncompleted;
#endregion // Types
#region Vars
		
		[SerializeField][EnumFlags] private AudioEventType	m_audioMask = AudioEventType.PlayerInteract 
																		| AudioEventType.PuzzleComplete 
																		| AudioEventType.PuzzleUncomplete;
		[SerializeField] private string						m_humanInteractAudioID;
		[SerializeField] private string						m_dragonInteractAudioID;
		[SerializeField] private string						m_puzzleCompleteAudioID;
		[SerializeField] private string						m_puzzleUncompleteAudioID;
		
		/// <summary>
		/// Hidden cached IDs that OnValidate fills from the name fields above; PlayAudio posts
		/// these, not the names.
		/// </summary>
		[SerializeField][HideInInspector] protected int		m_humanInteractAudioEventID;
		[SerializeField][HideInInspector] protected int		m_dragonInteractAudioEventID;
		[SerializeField][HideInInspector] protected int		m_puzzleCompleteAudioEventID;
		[SerializeField][HideInInspector] protected int		m_puzzleUncompleteAudioEventID;
		[SerializeField] private bool						m_consumeProjectiles = true;
		/// <summary>
		/// While true, SetPuzzleState ignores requests; ResetOnGameOver and ForcePuzzleState clear
		/// it.
		/// </summary>
		[SerializeField] protected bool						m_locked = false;

		private PuzzleState									m_puzzleState = PuzzleState.PuzzleIncomplete;
		
		public PuzzleState									PuzzleStatus {
																get { return m_puzzleState; }
															}
		public bool											Locked	{
																get { return m_locked; }
																set { m_locked = value; }
															}
#endregion // Vars
#region IInteractable
		public virtual void OnInteract(ExplorationCharacterType playerType)
		{
		}
#endregion // IInteractable
#region IDamageable
		public virtual void OnHit(Transform sender, int damage, DamageInfo damageInfo)
		{
			PlayAudio(AudioEventType.PlayerInteract, damageInfo);
			// Forwards to the two-argument overload, which does nothing here; override it to react
			// to the hit.
			OnHit(sender, damage);
		}

		public virtual void OnHit(Transform sender, int damage)
		{}

		public virtual bool CanInteract(ExplorationCharacterType playerType)
		{
			return enabled; 
		}

		public virtual bool ConsumeSender(DamageInfo damageInfo)
		{
			return m_consumeProjectiles;
		}

		public virtual bool CanRumble()
		{
			return true;
		}

		public int GetHealth()
		{
			return 0;
		}
#endregion // IDamageable
#region Methods
		protected virtual void OnValidate()
		{
			m_humanInteractAudioEventID = EventManager.GetIDFromEventName(m_humanInteractAudioID);
			m_dragonInteractAudioEventID = EventManager.GetIDFromEventName(m_dragonInteractAudioID);
			m_puzzleCompleteAudioEventID = EventManager.GetIDFromEventName(m_puzzleCompleteAudioID);
			m_puzzleUncompleteAudioEventID = EventManager.GetIDFromEventName(m_puzzleUncompleteAudioID);
		}

		protected void SetPuzzleState(PuzzleState state)
		{
			// Requests for the current state, or made while locked, are dropped.
			if (m_puzzleState != state && !m_locked)
			{
				switch (state)
				{
					case PuzzleState.PuzzleIncomplete:
						UncompletePuzzle();
						break;
					case PuzzleState.PuzzleComplete:
						CompletePuzzle();
						break;
				}
			}
		}

		protected void PlayAudio(AudioEventType eventType, DamageInfo damageInfo = null)
		{
			if (ShouldPlayAudio(eventType)) {
				// PlayerInteract without DamageInfo, or from an attacker that is not a valid
				// exploration player, plays nothing. A Human attacker gets the human sound, and
				// any other character type gets the dragon sound.
				if (eventType == AudioEventType.PlayerInteract && damageInfo != null) {
					Player player = null;
					DragonGlobalAccessor.DragonGame.IsValidExplorationPlayer(damageInfo.ownerOfAttack.gameObject, ref player);
					if (player != null){
						if(player.CharacterType == ExplorationCharacterType.Human)
							PlayAudio(m_humanInteractAudioEventID);
						else
							PlayAudio(m_dragonInteractAudioEventID);
					}
				} else if (eventType == AudioEventType.PuzzleComplete)
					PlayAudio(m_puzzleCompleteAudioEventID);
				else if (eventType == AudioEventType.PuzzleUncomplete)
					PlayAudio(m_puzzleUncompleteAudioEventID);
			}
		}

		protected void PlayAudio(int eventID)
		{
			EventManager.Instance.PostEvent(eventID, EventAction.PlaySound, gameObject);
		}

		protected void FireDelegate(System.Delegate callback, params object[] args)
		{
			if (callback != null)
				callback.DynamicInvoke(args);
		}

		private void FireEvents(EventType eventType)
		{
			switch(eventType)
			{
				case EventType.PuzzleCompleted:
					// The inherited event list runs first, then the C# event.
					StartEvents(puzzleCompletedEvents, null);
					FireDelegate(OnPuzzleCompleted, this);
					break;
				case EventType.PuzzleUncompleted:
					StartEvents(puzzleUncompletedEvents, null);
					FireDelegate(OnPuzzleUncompleted, this);
					break;
			}
		}

		private void CompletePuzzle(bool playAudio = true)
		{
			// The guard makes a repeated completion a no-op, so events fire once per actual
			// transition.
			if (m_puzzleState == PuzzleState.PuzzleIncomplete)
			{
				m_puzzleState = PuzzleState.PuzzleComplete;
				if(playAudio)
					PlayAudio(AudioEventType.PuzzleComplete);
				FireEvents(EventType.PuzzleCompleted);
			}
		}

		private void UncompletePuzzle(bool playAudio = true)
		{
			if (m_puzzleState == PuzzleState.PuzzleComplete)
			{
				m_puzzleState = PuzzleState.PuzzleIncomplete;
				if(playAudio)
					PlayAudio(AudioEventType.PuzzleUncomplete);
				FireEvents(EventType.PuzzleUncompleted);
			}
		}

		private bool ShouldPlayAudio(AudioEventType eventType)
		{
			// Every bit of eventType must be set. With mask PlayerInteract|PuzzleComplete (1|2 =
			// 3), PuzzleUncomplete (4) gives 3 & 4 = 0, so it stays silent.
			return (m_audioMask & eventType) == eventType;
		}

		public virtual void ResetOnGameOver()
		{
			m_locked = false;
			// Unlocks first so the reset to incomplete cannot be blocked.
			SetPuzzleState(PuzzleState.PuzzleIncomplete);
		}

		public void ForcePuzzleState(PuzzleState state)
		{
			m_locked = false;
			// Pre-sets the opposite state so the guard in CompletePuzzle or UncompletePuzzle
			// passes. The transition then runs silently but still fires events, even if the puzzle
			// was already in the requested state.
			m_puzzleState = (state == PuzzleState.PuzzleComplete) ? PuzzleState.PuzzleIncomplete : PuzzleState.PuzzleComplete;
			if (state == PuzzleState.PuzzleComplete)
				CompletePuzzle(false);
			else
				UncompletePuzzle(false);
		}
#endregion // Methods
	}
}
