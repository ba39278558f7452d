/*
 * Implements the spawn lifecycle and simple dialogue and emote behaviour for a pooled AI actor.
 * The spawner calls OnBeforeSpawn, OnSpawn and OnDespawn around each use. OnBeforeSpawn may attach
 * a dialogue participant component, which OnDespawn destroys. Despawn does no cleanup itself; it
 * only raises the respawn event with this actor and its spawnable type. Emotes start through the
 * animator controller and finish in EndEmote, which hands the stored yieldable instance to the
 * stored callback.
 */
using UnityEngine;



namespace Sellaren.Dragon{
    /// <summary>
    /// Shared AI characteristics.
    /// </summary>
    public class AIStateMachineBodyActor : AIStateMachineBody, ISpawnable
    {
        #region Members
        /// <summary>
        /// The AI Type that this instance will use.
        /// </summary>
        [Header("Pool Type")]
        [SerializeField]
        private AIPool.SpawnableType m_spawnType;

        /// <summary>
        /// Looping movement sound event for the AI.
        /// </summary>
        [Header("Audio")]
        [SerializeField]
        private PostFabricEvent m_loopingMovementSound;

        /// <summary>
        /// Backing delegate for the explicit ISpawnable event below; Despawn is the only place it
        /// is raised.
        /// </summary>
        private AISpawner.OnCanRespawnHandler OnCanRespawn;

        /// <summary>
        /// Contains all information necessary for participation in dialogue.
        /// </summary>
        private DialogueParticipant m_dialogueParticipant;

        protected Region m_region;

        /// <summary>
        /// Set by TriggerEmote and consumed once by EndEmote.
        /// </summary>
        private YieldableEvent.OnEventCompletedHandler m_emoteCallback;
        private YieldableEvent m_yieldableEventInstance;

        [SerializeField]
        protected CharacterAnimatorController m_characterAnimatorController;
        #endregion

        #region Properties
        /// <summary>
        /// Returns the AI Type that this instance will use.
        /// </summary>
        public AIPool.SpawnableType GetAIType
        {
            get { return m_spawnType; }
        }
        #endregion

        /// <summary>
        /// Explicit implementation, so the event is reachable only through an ISpawnable reference.
        /// </summary>
        event AISpawner.OnCanRespawnHandler ISpawnable.OnCanRespawn
        {
            add
            {
                OnCanRespawn += value;
            }
            remove
            {
                OnCanRespawn -= value;
            }
        }

        #region Methods
        /// <summary>
        /// OnEnable
        /// </summary>
        protected override void OnEnable()
        {
            SetupAnimator();
        }
        protected override void SetupAnimator()
        {
            // Gives every state machine behaviour on the animator a back reference to this body,
            // refreshed on each enable.
            m_behaviours = m_animator.GetBehaviours<AIStateMachineBehaviour>();
            for (int i = 0; i < m_behaviours.Length; i++)
            {
                m_behaviours[i].body = this;
            }
        }
        /// <summary>
        /// Sets the AI into it's StandStill state and starts animation.
        /// </summary>
        /// <seealso cref="AIStateMachineCombat.StandStill"/>
        public override bool StartStandStill()
        {
            return true;
        }

        /// <summary>
        /// Ends AI's StandStill state and stops animation.
        /// </summary>
        public override bool EndStandStill()
        {
            return true;
        }

        /// <summary>
        /// A later EndEmote invokes the callback with the instance. Calling TriggerEmote again
        /// before that replaces both without invoking the earlier callback.
        /// </summary>
        public override void TriggerEmote(AIStateMachineBody.DialogEmotes emote,
                                          YieldableEvent.OnEventCompletedHandler callback = null,
                                          YieldableEvent instance = null)
        {  
            m_emoteCallback = callback;
            m_yieldableEventInstance = instance;
            m_characterAnimatorController.SetEmoteType( (int)emote);
            m_characterAnimatorController.SetEmote(true);
        }
        public override void EndEmote()
        {
			
			m_characterAnimatorController.SetEmote(false);

			 
			// The callback and instance are cleared after use, so one trigger fires its callback
			// at most once; repeated EndEmote calls only reset the animator flag.
			if (m_emoteCallback != null)
            {
                m_emoteCallback.Invoke(m_yieldableEventInstance);
                m_emoteCallback = null;
                m_yieldableEventInstance = null;
            }
        }
        public override bool Dialog()
        {
            Current = AIState.Dialog;
            m_characterAnimatorController.SetAIState(this.Current);
            return true;
        }

        /// <summary>
        /// Leaving dialogue always returns to Patrol, and the result is whatever Patrol reports.
        /// </summary>
        public override bool ExitDialog()
        {
            Current = AIState.Patrol;
            return Patrol();
        }

        public virtual void OnBeforeSpawn(SpawnProfileEntry profileEntry)
        {
            // A null entry, or one without dialogue registration, adds no participant.
            if(profileEntry != null && profileEntry.dialogueRegistration)
            {
                m_dialogueParticipant = this.gameObject.AddComponent<DialogueParticipant>();
                m_dialogueParticipant.ParticipantType = profileEntry.participant;
            }
        }

        public virtual void OnSpawn(SpawnProfileEntry profileEntry)
        {
            if (m_loopingMovementSound != null)
            {
                m_loopingMovementSound.PlayEvent();
            }
            FreezeCharacter(false);
        }

        public virtual void OnDespawn()
        {
            m_alive = false;
            EnemyTarget = null;
            EnemyLastAttackedIt = null;
            if (m_loopingMovementSound != null)
            {
                m_loopingMovementSound.StopEvent();
            }
            if(m_dialogueParticipant != null)
            {
                // Removes the participant added in OnBeforeSpawn, so a reused actor does not keep
                // the dialogue registration from its previous spawn.
                Destroy(m_dialogueParticipant);
            }
        }
        public override void Despawn(bool deathByCombat)
        {
            // Subscribers receive this actor and its pool type; deathByCombat is not passed on.
            if (OnCanRespawn != null)
            {
                OnCanRespawn(this, m_spawnType);
            }
        }

        public BaseObject GetBaseObject()
        {
            return this;
        }

        public virtual void Affiliate(Region region)
        {
            m_region = region;
        }
        #endregion
    }
}
