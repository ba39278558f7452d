/*
 * Plays a dialogue through the shared DialogueExecutor when triggered, but only if it is allowed:
 * a play-once dialogue must be unseen in player progress, and a progress-gated one needs a high
 * enough last completed objective. Start works out that permission, waiting for player progress to
 * load when it is needed and absent. Trigger picks a collider check from the current game state. A
 * passing trigger runs ProcessTrigger at once or, before the permission check has run, waits in a
 * coroutine until it has. ProcessTrigger mounts every configured list on the executor and executes
 * the dialogue immediately or after m_startDelayed.
 */
using UnityEngine;
using UnityEngine.Serialization;
using System.Collections;
using System.Collections.Generic;

namespace Sellaren.Dragon
{
    /// <summary>
    /// An event (Trigger) that can trigger one or more dialog's, globally, or
    /// dependent on a specific trigger (cutscene trigger, region trigger, etc).
    /// </summary>
    public class TriggerDialogueEvent : TriggerEvent
    {
        [SerializeField]
        private string m_dialogueID;

        [SerializeField]
        private DialogueExecutor.DialogueStyle m_style;

        [SerializeField]
        private List<TimedAudioTrigger> m_audioIDs = new List<TimedAudioTrigger>();

        [SerializeField]
        private List<TimedEvent.TimedTrigger> m_events = new List<TimedEvent.TimedTrigger>();

        [SerializeField]
        private MixerEventTrigger m_mixerEventTrigger;

        [SerializeField]
        private List<string> m_participants;

        [SerializeField]
        private List<TriggerEvent> m_onDialogueStartedEvents;

        [SerializeField]
        private List<TriggerEvent> m_onDialogueFinishedEvents;

        [SerializeField]
        private float m_startDelayed;

        [SerializeField]
        private bool m_canRepeatDialogue;

        [SerializeField]
        private bool m_isProgressGatedDialogue;

        [SerializeField]
        private PlayerProgress.ObjectiveCompleted m_dungeonCompleted;

        [SerializeField]
        private AISpawner[] m_spawners;

        [SerializeField]
        private List<DialogueCamera> m_cameras = new List<DialogueCamera>();

        [SerializeField]
        private TransitionToPlayerCameraEvent m_onFinishCameraTransition;

        [SerializeField]
        private DialogueTransitionParameters m_startTransitionParameters;

        [SerializeField]
        private DialogueTransitionParameters m_finishTransitionParameters;

        [SerializeField]
        private List<DialogueTransitionParameters> m_transitionParameters;

        [SerializeField]
        private bool m_autoSaveDialogue = true;

        [SerializeField]
        private bool m_shouldHideUI = true;

        /// <summary>
        /// Set once CheckIfItCanTrigger has run; until then Trigger defers to DelayedTrigger
        /// instead of processing.
        /// </summary>
        private bool m_isReady = false;
        /// <summary>
        /// Result of the last permission check; ProcessTrigger recomputes it before every play.
        /// </summary>
        private bool m_canTrigger = false;

        private delegate bool QueryStateHandler(Collider collider, GameObject sender);

        protected override void Start()
        {
            base.Start();

            // Only play-once or progress-gated dialogues read player progress; a repeatable,
            // ungated one is checked at once in the else branch without touching it.
            if (!m_canRepeatDialogue || m_isProgressGatedDialogue)
            {
                if (DragonGlobalAccessor.PlayerProgress != null)
                {
                    CheckIfItCanTrigger();
                }
                else
                {
                    // Removing before adding means the handler is never registered twice.
                    DragonGlobalAccessor.DragonGame.OnPlayerProgressLoadComplete -= DelayedStart;
                    DragonGlobalAccessor.DragonGame.OnPlayerProgressLoadComplete += DelayedStart;
                }
            }

            else { CheckIfItCanTrigger(); }
        }

        /// <summary>
        /// Runs once player progress has loaded, and unsubscribes itself first so later load
        /// notifications do not repeat the check.
        /// </summary>
        private void DelayedStart()
        {
            DragonGlobalAccessor.DragonGame.OnPlayerProgressLoadComplete -= DelayedStart;

            CheckIfItCanTrigger();
        }

        /// <summary>
        /// Check if the dialogue has already played (if this dialogue is only allowed to play once.)
        /// </summary>
        private void CheckIfItCanTrigger()
        {
            // A play-once dialogue is blocked once player progress reports its ID as seen; a
            // repeatable one is allowed here.
            if (!m_canRepeatDialogue)
            {
                bool haveSeenDialogToggle = DragonGlobalAccessor.PlayerProgress.HaveSeenDialogue(m_dialogueID);
                m_canTrigger = !haveSeenDialogToggle;
            }
            else
            {
                m_canTrigger = true;
            }

            // Objectives are compared by their enum numbers: with a required objective of 3 and a
            // last completed of 2, 2 < 3 and the dialogue stays blocked; at 3 or above it may
            // play.
            if (m_canTrigger && m_isProgressGatedDialogue)
            {
                int currentDungeon = (int)DragonGlobalAccessor.PlayerProgress.GetLastObjectiveCompleted();
                int triggerDungeon = (int)m_dungeonCompleted;

                if (currentDungeon < triggerDungeon)
                {
                    m_canTrigger = false;
                }
            }

            // Marks the instance ready whatever the outcome, which releases any DelayedTrigger
            // waiting on it.
            m_isReady = true;
        }


        public override void Trigger(Collider collider, GameObject sender)
        {
            QueryStateHandler queryHandler = null;

            // Only exploration and flight states choose a handler; every other state logs an error
            // and leaves the handler null, so nothing plays.
            switch (DragonGlobalAccessor.DragonGame.GameState)
            {
                case GameState.Intro:
                case GameState.Loading:
                case GameState.Frontend:
                case GameState.Credits:
                case GameState.None:
                default:
                    {
                        Debug.LogError("Dialogue was triggered during an invalid game state.");
                        break;
                    }

                case GameState.Exploration:
                case GameState.ExplorationDungeon:
                    {
                        queryHandler = QueryExplorationState;
                        break;
                    }

                case GameState.Flying:
                    {
                        queryHandler = QueryFlightState;
                        break;
                    }
            }

            if (queryHandler != null && queryHandler(collider, sender))
            {
                // A trigger that arrives before the permission check, such as while progress is
                // still loading, is parked in a coroutine on the global game object instead of
                // being dropped.
                if (!m_isReady)
                {
                    GlobalAccessor.Game.StartCoroutine(DelayedTrigger());
                }

                else
                {
                    ProcessTrigger();
                }
            }
        }

        public bool IsAutoSaveDialogue()
        {
            return m_autoSaveDialogue;
        }

        public string GetDialogueID()
        {
            return m_dialogueID;
        }

        /// <summary>
        /// True only when auto-save is on and the dialogue cannot repeat; passed as the third
        /// argument of Execute.
        /// </summary>
        private bool NeedsSaving()
        {
            // If we are only allowed one play through, save the game.

            return m_autoSaveDialogue && !m_canRepeatDialogue;
        }

        /// <summary>
        /// Checks if the trigger can be played and moves on to the next step of checks and play mode.
        /// </summary>
        private void ProcessTrigger()
        {
            // Rechecking here catches changes since Start, such as the dialogue having been seen
            // or an objective completed in the meantime.
            CheckIfItCanTrigger();

            if (!m_canTrigger)
            {
                return;
            }

            // A running dialogue rejects Execute; mounting first would overwrite its data.
            if (m_startDelayed <= 0 && Singleton<DialogueExecutor>.Instance.Executing)
            {
                Debug.LogWarning("A dialogue was triggered whilst another was already executing.");
                return;
            }

            // All configured data is mounted on the shared executor only after the busy check
            // above.
            Singleton<DialogueExecutor>.Instance.MountObjects(m_audioIDs, DialogueExecutor.MountType.Audio);
            Singleton<DialogueExecutor>.Instance.MountObjects(m_events, DialogueExecutor.MountType.Events);
            Singleton<DialogueExecutor>.Instance.MountObjects(m_cameras, DialogueExecutor.MountType.Cameras);
            Singleton<DialogueExecutor>.Instance.MountObjects(m_onDialogueStartedEvents, DialogueExecutor.MountType.StartedEvents);
            Singleton<DialogueExecutor>.Instance.MountObjects(m_onDialogueFinishedEvents, DialogueExecutor.MountType.FinishedEvents);
            Singleton<DialogueExecutor>.Instance.MountObjects(m_participants, DialogueExecutor.MountType.Participants);
            Singleton<DialogueExecutor>.Instance.MountObjects(m_mixerEventTrigger, DialogueExecutor.MountType.MixerSnapshot);
            Singleton<DialogueExecutor>.Instance.MountObjects(m_spawners, DialogueExecutor.MountType.Spawners);
            Singleton<DialogueExecutor>.Instance.MountObjects(m_onFinishCameraTransition, DialogueExecutor.MountType.OnFinishCameraOverride);
            // The start and finish transition parameters are mounted together as a two-item list,
            // start first.
            Singleton<DialogueExecutor>.Instance.MountObjects(new List<DialogueTransitionParameters>()
            {
                m_startTransitionParameters,
                m_finishTransitionParameters
            }, DialogueExecutor.MountType.TransitionParameters);
            Singleton<DialogueExecutor>.Instance.MountObjects(m_transitionParameters, DialogueExecutor.MountType.TransitionParameterEvents);

            // With a positive delay the busy check above is skipped; the dialogue's AI is
            // initialised now and Execute runs after the delay, with its last argument true
            // instead of false.
            if (m_startDelayed > 0)
            {
                Singleton<DialogueExecutor>.Instance.InitializeDialogAI(m_dialogueID);
                GlobalAccessor.Game.StartCoroutine(DelayedStartDialog());
            }
            else
            {
                Singleton<DialogueExecutor>.Instance.Execute(m_dialogueID, m_style, NeedsSaving(), m_shouldHideUI, false);
            }
        }

        /// <summary>
        /// Wait until this event is ready before triggering, if there was an attempt to
        /// trigger it while it was not yet ready to do so (this can be the case on game loading.)
        /// </summary>
        private IEnumerator DelayedTrigger()
        {
            // Polls once per frame until the permission check has run, then processes the trigger
            // normally.
            while(!m_isReady)
            {
                yield return null;
            }

            ProcessTrigger();
        }

        private IEnumerator DelayedStartDialog()
        {
            yield return new WaitForSeconds(m_startDelayed);
            // WaitForSeconds follows Time.timeScale, so the delay stretches or pauses with game
            // time.
            Singleton<DialogueExecutor>.Instance.Execute(m_dialogueID, m_style, NeedsSaving(), m_shouldHideUI, true);
        }

        /// <summary>
        /// Checks if the trigger is the exploration player of the current exploration character type.
        /// </summary>
        private bool QueryExplorationState(Collider collider, GameObject sender)
        {
            // A null collider, as passed by EventSet.Fire, skips the player check and counts as a
            // match.
            if (collider == null)
            {
                return true;
            }

            Player player = collider.GetComponent<Player>();
            // Otherwise the collider must carry a Player whose character type equals the game's
            // current exploration character type.
            return player != null && player.CharacterType ==
                DragonGlobalAccessor.DragonGame.CurrentExplorationCharacterType;
        }

        /// <summary>
        /// Checks if the trigger is a sky player.
        /// </summary>
        private bool QueryFlightState(Collider collider, GameObject sender)
        {
            if (collider == null)
            {
                return true;
            }

            // In flight any collider with a SkyPlayer component passes.
            SkyPlayer player = collider.GetComponent<SkyPlayer>();
            return player != null;
        }

        /// <summary>
        /// Drops the progress-load subscription so a destroyed instance is not called back.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();

            if (DragonGlobalAccessor.DragonGame != null)
            {
                DragonGlobalAccessor.DragonGame.OnPlayerProgressLoadComplete -= DelayedStart;
            }
        }
    }

    /// <summary>
    /// One audio cue for a dialogue: an audio ID and a delay, with a free-text description.
    /// </summary>
    [System.Serializable]
    public class TimedAudioTrigger
    {
        [SerializeField]
        public string description;
        [SerializeField]
        public string audioID;
        [SerializeField]
        public float delay;
    }

    /// <summary>
    /// Pairs a Cinemachine virtual camera with a description for mounting on the dialogue executor.
    /// </summary>
    [System.Serializable]
    public class DialogueCamera
    {
        [SerializeField]
        public string description;
        [SerializeField]
        public Cinemachine.CinemachineVirtualCamera camera;
    }
}
