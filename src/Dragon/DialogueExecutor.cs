/*
 * Runs one scripted dialogue at a time as a scene-wide singleton, driving its lines, cameras,
 * participants and events. Execute looks the dialogue up and may play a start transition;
 * InitializeDialogue then binds participants, switches them into dialogue mode, fires start events
 * and pushes a mixer snapshot, and BeginDialogueSequence shows the first node. Lines advance in a
 * loop: ExecuteDialogueNode raises OnShouldShowDialogue, Proceed or SelectOption raise
 * OnShouldHideDialogue, and the DialogueUI's OnDialogueHidden callback schedules the next node on
 * m_timer, sometimes through a per-line transition. Objects that nodes refer to by index must be
 * mounted through MountObjects before Execute, and several mounts are cleared when the dialogue
 * ends. Ending runs CleanExecutor and then FinalizeDialogue, either back to back or split across
 * the idle and finished phases of a finish transition.
 */
using Cinemachine;
using Fabric;
using Rewired;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Timeline;

namespace Sellaren.Dragon
{
    public class DialogueExecutor : Singleton<DialogueExecutor>
    {
        public delegate void OnDialogueEventHandler(string dialogueID);

        public delegate void OnDialogueNodeEventHandler(DialogueNode node);

        public delegate void OnDialoguePausedEventHandler();

        /// <summary>
        /// Idle until BeginDialogueSequence sets Executing; Pause and Unpause move between
        /// Executing and Suspended, and Stop or the end of a dialogue returns to Idle. The
        /// Executing property reads m_currentDialogue rather than this state, so the two can
        /// differ: while a start transition runs, InitializeDialogue has already bound the dialogue
        /// ID but the state is still Idle.
        /// </summary>
        public enum DialogueExecutorState
        {
            Idle,
            Executing,
            Suspended
        }

        /// <summary>
        /// Chooses both the UI (the dialogue box for the Dialogue styles, the tutorial board for
        /// the Tutorial styles, via CurrentDialogueUI) and the static locator that UI tracks in
        /// AssignTrackTarget; both Tutorial styles share m_staticTutorialLocator.
        /// </summary>
        public enum DialogueStyle
        {
            Dialogue,
            Dialogue_AirHub,
            Tutorial,
            Tutorial_AirHub
        }

        /// <summary>
        /// Selects the field MountObjects writes to. Each value expects one concrete runtime type,
        /// and the 'as' cast stores null when the argument is of another type.
        /// </summary>
        public enum MountType
        {
            Audio,
            Events,
            Cameras,
            StartedEvents,
            FinishedEvents,
            Participants,
            MixerSnapshot,
            Spawners,
            OnFinishCameraOverride,
            TransitionParameters,
            TransitionParameterEvents
        }

        /// <summary>
        /// Carries Execute's arguments from ExecuteDialogue to InitializeDialogue and
        /// PrepareDialogue, which may run later from the start transition's callbacks.
        /// </summary>
        private struct DialogueExecutionPackage
        {
            public Dialogue dialogue;
            public string dialogueID;
            public bool skipInitializationAI;
            public bool shouldHideUI;
        }

        [SerializeField]
        private float m_skipDelay = 1.0f;

        [SerializeField]
        private GameObject m_emoteControllerPrefab = null;

        [SerializeField]
        private bool m_allowSkip = false;

        [SerializeField]
        private Transform m_dialogueLocator = null;

        [SerializeField]
        private GameObject m_dialoguePrefab = null;

        [SerializeField]
        private GameObject m_tutorialBoardPrefab = null;

        [SerializeField]
        private List<Dialogue> m_dialogues;

        [SerializeField]
        private string m_audioDialogueCompleteSfx;

        [SerializeField]
        private Transform m_staticAirDialogueLocator = null;

        [SerializeField]
        private Transform m_staticExplorationDialogueLocator = null;

        [SerializeField]
        private Transform m_staticTutorialLocator = null;

        [SerializeField]
        private bool m_allowAcceleration;

        [SerializeField]
        private int m_acceleration;

        /// <summary>
        /// When set, Awake instantiates the emote prefab, and ExecuteDialogueNode then triggers an
        /// emote on every node through m_emoteController, so the prefab needs an EmoteController
        /// component.
        /// </summary>
        [SerializeField]
        private bool m_useEmote2D = false;

        /// <summary>
        /// Non-empty while a dialogue is bound; Execute's rejection check and the Executing
        /// property read it. Set in InitializeDialogue and emptied in CleanExecutor.
        /// </summary>
        private string m_currentDialogue = string.Empty;
        private Dialogue m_dialogue = null;

        /// <summary>
        /// Participants named by the dialogue itself; they enter dialogue mode on start and
        /// CleanExecutor returns them to normal before nulling the list.
        /// </summary>
        private List<DialogueParticipant> m_participants = null;
        /// <summary>
        /// Participants resolved from the Participants mount, handled alongside m_participants.
        /// </summary>
        private List<DialogueParticipant> m_additionalParticipants = null;
        private List<DialogueUI> m_dialogueUIs = null;
        private DialogueNode m_currentNode = null;

        /// <summary>
        /// The one timer that schedules the next node and the yield polls, so Pause and Unpause
        /// freeze the node sequence. FireAudioEvent uses its own timers, which this does not pause.
        /// </summary>
        private GenericTimer m_timer = null;

        private DialogueUI m_dialogueUI = null;
        private DialogueUI m_tutorialBoardUI = null;

        /// <summary>
        /// Mounted lists are indexed by IDs stored on the nodes (audio ID, event ID, CameraID,
        /// TransitionID). Audio, event and camera IDs are compared with Count before use, and an
        /// out-of-range one is ignored or logged.
        /// </summary>
        private List<TimedAudioTrigger> m_mountedAudio = null;

        private List<TimedEvent.TimedTrigger> m_mountedEvents = null;

        private List<DialogueCamera> m_mountedCameras = null;

        private List<TriggerEvent> m_mountedStartEvents = null;

        private List<TriggerEvent> m_mountedFinishedEvents = null;

        private MixerEventTrigger m_mountedMixerEventTrigger = null;

        private AISpawner[] m_mountedSpawners = null;

        private TransitionToPlayerCameraEvent m_mountedOnFinishCameraEvent = null;

        private List<DialogueTransitionParameters> m_mountedTransitionParameters = null;
        /// <summary>
        /// Taken from entries 0 and 1 of the TransitionParameters mount. When no transition profile
        /// is found for their identifier, the dialogue starts or ends without a transition.
        /// </summary>
        private DialogueTransitionParameters m_startTransitionParameters = default(DialogueTransitionParameters);
        private DialogueTransitionParameters m_finishTransitionParameters = default(DialogueTransitionParameters);
        private List<string> m_additionalParticipantIDs = null;

        private DialogueExecutorState m_dialogueExecutorState = DialogueExecutorState.Idle;
        private List<GenericTimer> m_stagedEventTimers;

        /// <summary>
        /// Resolved once in Awake from m_audioDialogueCompleteSfx; CleanExecutor posts it after a
        /// dialogue that showed at least one visual line.
        /// </summary>
        private int m_audioDialogueCompleteSfxID = 0;
        private DialogueStyle m_style;
        private EmoteController m_emoteController = null;
        /// <summary>
        /// When set by Execute, CleanExecutor records the dialogue's ID as seen in player progress.
        /// </summary>
        private bool m_needSaving = false;

        /// <summary>
        /// Blend time in seconds used by CameraReset when returning to the player camera.
        /// </summary>
        private const float CAMERA_RETURN_TIME = 3.0f;
        /// <summary>
        /// The virtual camera CameraTransition last enabled; it is disabled when another one takes
        /// over.
        /// </summary>
        private CinemachineVirtualCamera m_currentCamera;
        /// <summary>
        /// A single blend definition reused and overwritten by each CameraTransition and
        /// CameraReset.
        /// </summary>
        private CinemachineBlendDefinition m_definition;

        private DialogueFaceController m_faceController = null;

        /// <summary>
        /// Yieldable events fired by the current line that have not completed. While any remain,
        /// Yielding is true and ExecuteDialogueNode holds back the next node.
        /// </summary>
        private List<YieldableEvent> m_yieldableEvents = null;
        /// <summary>
        /// Reset at the start of each dialogue and ORed with every shown node's Visual flag, so one
        /// visual line is enough to play the completion sound.
        /// </summary>
        private bool m_shouldPlayDialogueFinishedAudio = false;

        /// <summary>
        /// Parameters of the transition now running; its idle callbacks read the events and
        /// idleDelay from here.
        /// </summary>
        private DialogueTransitionParameters m_currentTransitionParameters = default(DialogueTransitionParameters);
        private DialogueExecutionPackage m_executionPackage = default(DialogueExecutionPackage);

        /// <summary>
        /// Seconds a node waits for pending yields when it has no fallback of its own.
        /// </summary>
        [SerializeField]
        private int m_defaultYieldFallback = 3;
        /// <summary>
        /// Time.fixedTime when FlushYields last ran, i.e. when the current node began; the yield
        /// timeout counts from here.
        /// </summary>
        private float m_nodeStartTime = 0;

        public event OnDialogueEventHandler OnDialogueStarted;
        public event OnDialogueEventHandler OnDialogueFinished;
        public event OnDialogueNodeEventHandler OnShouldShowDialogue;
        public event OnDialogueNodeEventHandler OnShouldHideDialogue;
        public event OnDialoguePausedEventHandler OnDialoguePaused;
        public event OnDialoguePausedEventHandler OnDialogueUnpaused;
        public event OnDialoguePausedEventHandler OnDialogueStopped;

        public bool VisualDialogue { get { return m_dialogue != null && m_dialogue.Visual; } }
        public bool AllowSkip { get { return m_allowSkip; } }
        public bool Executing { get { return !string.IsNullOrEmpty(m_currentDialogue); } }

        public float SkipDelay { get { return m_skipDelay; } }
        public DialogueExecutorState ExecutorState { get { return m_dialogueExecutorState; } private set { m_dialogueExecutorState = value; } }
        public Transform StaticDialogueLocator { get { return m_staticAirDialogueLocator; } }
        /// <summary>
        /// Both Dialogue styles map to the dialogue box and both Tutorial styles to the tutorial
        /// board; any other value gives null.
        /// </summary>
        private DialogueUI CurrentDialogueUI
        {
            get
            {
                DialogueUI dialogueUI = null;

                switch(m_style)
                {
                    case DialogueStyle.Dialogue:
                    case DialogueStyle.Dialogue_AirHub:
                        dialogueUI = m_dialogueUI;
                        break;
                    case DialogueStyle.Tutorial:
                    case DialogueStyle.Tutorial_AirHub:
                        dialogueUI = m_tutorialBoardUI;
                        break;
                }

                return dialogueUI;
            }
        }
        /// <summary>
        /// With acceleration allowed and m_acceleration 3 this reports 3.0; with it disallowed it
        /// reports 1.0 whatever m_acceleration holds.
        /// </summary>
        public float Acceleration { get { return m_allowAcceleration ? m_acceleration : 1.0f; } }

        public DialogueFaceController Controller { get { return m_faceController; } }
        private bool Yielding { get { return m_yieldableEvents.Count > 0; } }

        /// <summary>
        /// The last registered controller replaces any earlier one. With none registered, portraits
        /// are skipped in ExecuteDialogueNode and OnDialogueHidden resets nothing.
        /// </summary>
        public void RegisterFaceController(DialogueFaceController controller)
        {
            m_faceController = controller;
        }

        /// <summary>
        /// Entry point for starting a dialogue. Records the style and saving flag, resets the
        /// staged timer list and hands off to ExecuteDialogue; an ID the library does not know
        /// leaves the executor idle.
        /// </summary>
        public void Execute(string dialogueID, DialogueStyle style, bool needSaving, bool shouldHideDialogue, bool skipInitializationOfAI = false)
        {
            // Runs before the Executing check, so even a call that is then rejected revives and
            // heals a knocked-out non-current exploration player.
            Player nonCurrentPlayer = DragonGlobalAccessor.DragonGame.GetNonCurrentExplorationPlayer();
            if(nonCurrentPlayer != null && nonCurrentPlayer.IsKnockedOut)
            {
                nonCurrentPlayer.Revive(false);
                nonCurrentPlayer.Heal(DragonGlobalAccessor.DragonGame.ReviveHealth);
            }

            // A rejected call returns before the staged timers, style and saving flag of the
            // running dialogue are touched.
            if (Executing)
            {
                Debug.LogWarning("A dialogue was triggered whilst another was already executing.");
                return;
            }

            m_needSaving = needSaving;
            m_style = style;

            if (m_stagedEventTimers == null)
            {
                m_stagedEventTimers = new List<GenericTimer>();
            }
            else
            {
                m_stagedEventTimers.Clear();
            }

            ExecuteDialogue(dialogueID, skipInitializationOfAI, shouldHideDialogue);

            // m_dialogue is only set by now when no start transition ran, since otherwise
            // InitializeDialogue is still waiting on the transition's idle callback; in that case
            // VisualDialogue is false and this cursor update is skipped.
            if (VisualDialogue)
                GlobalAccessor.InputManager.UpdateCursorVisable();
        }

        /// <summary>
        /// Acts only while Executing: raises OnDialoguePaused and freezes m_timer, so a scheduled
        /// next node or yield poll waits until Unpause.
        /// </summary>
        public void Pause()
        {
            if (ExecutorState == DialogueExecutorState.Executing)
            {
                ExecutorState = DialogueExecutorState.Suspended;

                if (OnDialoguePaused != null)
                {
                    OnDialoguePaused();
                }

                TimerExecutor.Instance.Pause(m_timer);
            }
        }

        /// <summary>
        /// Reverses Pause only from Suspended; a call in any other state does nothing.
        /// </summary>
        public void Unpause()
        {
            if (ExecutorState == DialogueExecutorState.Suspended)
            {
                ExecutorState = DialogueExecutorState.Executing;

                if (OnDialogueUnpaused != null)
                {
                    OnDialogueUnpaused();
                }

                TimerExecutor.Instance.Unpause(m_timer);
            }
        }

        /// <summary>
        /// Works from Executing or Suspended: sets Idle, raises OnDialogueStopped and tells the
        /// Dialogue to stop. This method does not call CleanExecutor, so m_currentDialogue and
        /// Executing are left as they are here.
        /// </summary>
        public void Stop()
        {
            if (ExecutorState == DialogueExecutorState.Suspended || ExecutorState == DialogueExecutorState.Executing)
            {
                ExecutorState = DialogueExecutorState.Idle;

                if (OnDialogueStopped != null)
                {
                    OnDialogueStopped();
                }

                m_dialogue.Stop();
            }
        }

        /// <summary>
        /// Only raises OnShouldHideDialogue; the next node is scheduled from OnDialogueHidden, not
        /// from here.
        /// </summary>
        public void Proceed()
        {
            Hide(m_currentNode);
        }

        /// <summary>
        /// Ignored unless the current node branches and the index is below its option count; for
        /// example, with three option links, index 2 selects and hides the line while index 3 does
        /// nothing.
        /// </summary>
        public void SelectOption(int optionIndex)
        {
            if (m_currentNode.Branch && optionIndex < m_currentNode.OptionLinks.Count)
            {
                m_dialogue.SelectOption(optionIndex);
                Hide(m_currentNode);
            }
        }

        /// <summary>
        /// Generic only in its signature: each case casts to one concrete type. Mounts persist
        /// between dialogues until cleared. CleanExecutor clears audio, cameras, events, start
        /// events and the mixer trigger; FinalizeDialogue clears finished events; CameraReset
        /// consumes the camera override. Participant IDs, spawners and transition parameters stay
        /// until mounted again.
        /// </summary>
        public void MountObjects<T>(T objects, MountType type)
        {
            switch (type)
            {
                case MountType.Audio:
                    m_mountedAudio = objects as List<TimedAudioTrigger>;
                    break;

                case MountType.Events:
                    m_mountedEvents = objects as List<TimedEvent.TimedTrigger>;
                    break;

                case MountType.Cameras:
                    m_mountedCameras = objects as List<DialogueCamera>;
                    break;

                case MountType.StartedEvents:
                    m_mountedStartEvents = objects as List<TriggerEvent>;
                    break;

                case MountType.FinishedEvents:
                    m_mountedFinishedEvents = objects as List<TriggerEvent>;
                    break;

                case MountType.Participants:
                    m_additionalParticipantIDs = objects as List<string>;
                    break;

                case MountType.MixerSnapshot:
                    m_mountedMixerEventTrigger = objects as MixerEventTrigger;
                    break;

                case MountType.Spawners:
                    m_mountedSpawners = objects as AISpawner[];
                    break;
                case MountType.OnFinishCameraOverride:
                    m_mountedOnFinishCameraEvent = objects as TransitionToPlayerCameraEvent;
                    break;
                case MountType.TransitionParameters:
                    // Needs a list of at least two entries: index 0 becomes the start transition
                    // and index 1 the finish transition.
                    List<DialogueTransitionParameters> parameters = objects as List<DialogueTransitionParameters>;
                    m_startTransitionParameters = parameters[0];
                    m_finishTransitionParameters = parameters[1];
                    break;
                case MountType.TransitionParameterEvents:
                    m_mountedTransitionParameters = objects as List<DialogueTransitionParameters>;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Plays the mounted audio trigger with this ID after its delay, on a fresh timer. The
        /// speaker is looked up when the timer fires, so the sound follows whatever node is current
        /// at that moment, falling back to this executor's object when no participant resolves.
        /// </summary>
        public void FireAudioEvent(int id)
        {
            if (id < m_mountedAudio.Count && m_mountedAudio[id] != null)
            {
                GenericTimer timer = new GenericTimer();
                // Copied into a local so the closure keeps this event name even if m_mountedAudio
                // is cleared or remounted before the delay ends.
                string audioID = m_mountedAudio[id].audioID;
                timer.Start(m_mountedAudio[id].delay, new Action(()=> {
                    int triggerID = Fabric.EventManager.GetIDFromEventName(audioID);

                    DialogueParticipant activeParticipant = DialogueCharacterLibrary.GetDialogueParticipant(m_currentNode.Participant);
                    GameObject gameObject = activeParticipant != null ? activeParticipant.runtimeBaseGameObject : this.gameObject;

                    Fabric.EventManager.Instance.PostEvent(triggerID, EventAction.PlaySound, gameObject);
                }));
            }
            else
            {
                Debug.LogWarning(string.Format("[Dialogue] Audio ID {0} was fired in \"{1}\" but didn't exist or was null.", id, m_currentDialogue));
            }
        }

        /// <summary>
        /// A handler that is a YieldableEvent, or a subclass, joins the pending yields so the next
        /// node waits for it. Otherwise, if it implements IEventWrapper&lt;T&gt;, its wrapped
        /// events are scanned for yieldables. In both cases the timed trigger is then dispatched
        /// through EventManager with this executor's object.
        /// </summary>
        public void FireEvent(int id)
        {
            if(id < m_mountedEvents.Count && m_mountedEvents[id].handler != null)
            {
                TriggerEvent handler = m_mountedEvents[id].handler;
                Type type = handler.GetType();

                if (type == typeof(YieldableEvent) || type.IsSubclassOf(typeof(YieldableEvent)))
                {
                    YieldableEvent instance = (YieldableEvent)m_mountedEvents[id].handler;
                    if (instance != null)
                    {
                        SetYieldStatus(true, instance);
                    }
                }
                else
                {
                    // Collects the closed IEventWrapper<> interfaces the handler implements. Only
                    // the first is processed: a handler implementing IEventWrapper<TriggerEvent>
                    // gives T = TriggerEvent.
                    Type[] interfaceTypes = type.GetInterfaces()
                                                .Where(x => x.IsGenericType && x.GetGenericTypeDefinition() == typeof(IEventWrapper<>))
                                                .ToArray();

                    if(interfaceTypes.Length > 0)
                    {
                        ProcessEventWrapper(handler, interfaceTypes[0].GetGenericArguments()[0]);
                    }
                }

                EventManager.Instance.CallTimedTrigger(m_mountedEvents[id], gameObject);
            }
            else
            {
                Debug.LogWarning(string.Format("[Dialogue] Event ID {0} was fired in \"{1}\" but didn't exist or was null.", id, m_currentDialogue));
            }
        }

        /// <summary>
        /// Only TriggerEvent and TimedEvent.TimedTrigger element types are handled, and any other T
        /// is ignored. Wrapped events are checked one level deep.
        /// </summary>
        private void ProcessEventWrapper(TriggerEvent instance, Type instanceType)
        {
            if(instanceType == typeof(TriggerEvent))
            {
                CallWrapperTriggers(((IEventWrapper<TriggerEvent>)instance).Events);
            }
            else if(instanceType == typeof(TimedEvent.TimedTrigger))
            {
                CallWrapperTriggers(((IEventWrapper<TimedEvent.TimedTrigger>)instance).Events);
            }
        }

        /// <summary>
        /// Null handlers and non-yieldable ones are skipped; the two type checks together accept
        /// YieldableEvent and any subclass of it.
        /// </summary>
        private void CallWrapperTriggers(List<TimedEvent.TimedTrigger> triggers)
        {
            for (int i = 0; i < triggers.Count; ++i)
            {
                if (triggers[i].handler != null)
                {
                    if (triggers[i].handler.GetType() != typeof(YieldableEvent))
                    {
                        if (!triggers[i].handler.GetType().IsSubclassOf(typeof(YieldableEvent)))
                        {
                            continue;
                        }
                    }

                    SubscribeToYieldableEvent((YieldableEvent)triggers[i].handler);
                }
            }
        }

        /// <summary>
        /// The same filter for plain TriggerEvent lists: null entries and non-yieldables are
        /// skipped.
        /// </summary>
        private void CallWrapperTriggers(List<TriggerEvent> triggers)
        {
            for (int i = 0; i < triggers.Count; ++i)
            {
                if (triggers[i] != null)
                {
                    if (triggers[i].GetType() == typeof(YieldableEvent) || triggers[i].GetType().IsSubclassOf(typeof(YieldableEvent)))
                    {
                        SubscribeToYieldableEvent((YieldableEvent)triggers[i]);
                    }
                }
            }
        }

        /// <summary>
        /// Subscribes to completion and adds the event to m_yieldableEvents, which holds back the
        /// next node until OnEventCompleted removes it again.
        /// </summary>
        private void SubscribeToYieldableEvent(YieldableEvent instance)
        {
            if (instance != null)
            {
                SetYieldStatus(true, instance);
            }
        }

        /// <summary>
        /// Builds the timer, the yield list and both UIs before any Execute can run.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            m_timer = new GenericTimer();
            m_yieldableEvents = new List<YieldableEvent>();

            m_audioDialogueCompleteSfxID = Fabric.EventManager.GetIDFromEventName(m_audioDialogueCompleteSfx);

            ConfigureDisplayInterfaces();

            m_definition = new CinemachineBlendDefinition();
            m_definition.m_Style = CinemachineBlendDefinition.Style.EaseInOut;

            // The emote controller is parented to this executor; worldPositionStays false followed
            // by the position assignment places it at the world origin.
            if(m_useEmote2D)
            {
                GameObject emoteController = Instantiate(m_emoteControllerPrefab);
                if(emoteController != null)
                {
                    emoteController.transform.SetParent(transform, false);
                    emoteController.transform.position = Vector3.zero;
                    m_emoteController = emoteController.GetComponent<EmoteController>();
                }
                else
                {
                    Debug.Log("Emote controller prefab was null and could not be instantiated.");
                }
            }
        }

        private void Update()
        {
            ProcessInput();
        }

        private void ProcessInput()
        {
        }

        /// <summary>
        /// Switches a dialogue's participants, plus the mounted additional ones, into dialogue mode
        /// ahead of Execute and stores them so CleanExecutor can restore them. Execute can then be
        /// given skipInitializationOfAI so InitializeDialogue does not repeat these calls. Does
        /// nothing for an unknown ID or a dialogue without a participant list; the Participants
        /// mount must be set, because GetDialogueParticipants reads its Count.
        /// </summary>
        public void InitializeDialogAI(string dialogueID)
        {
            Dialogue dialogue = DialogueLibrary.GetDialogue(dialogueID);

            if (dialogue != null)
            {
                List<DialogueParticipant> participants = dialogue.GetDialogueParticipants();
                List<DialogueParticipant> additionalParticipants = GetDialogueParticipants(m_additionalParticipantIDs);

                if (participants == null)
                {
                    return;
                }

                DragonGlobalAccessor.DragonInputManager.BeginDialouge();

                m_participants = participants;
                m_additionalParticipants = additionalParticipants;

                ConfigureDialogueAI(ref m_participants, true);
                ConfigureDialogueAI(ref m_additionalParticipants, true);
            }
        }

        /// <summary>
        /// While a dialogue is bound, a newly registered participant whose type appears among the
        /// dialogue's or the additional participants is appended to m_participants, so
        /// CleanExecutor also takes it out of dialogue mode. A null lookup result is appended as
        /// well, and ConfigureDialogueAI skips null entries.
        /// </summary>
        public void NotifyRegistration(string participant)
        {
            if (Executing)
            {
                Dialogue dialogue = DialogueLibrary.GetDialogue(m_currentDialogue);
                List<DialogueParticipant> participants = dialogue.GetDialogueParticipants();
                List<DialogueParticipant> additionalParticipants = GetDialogueParticipants(m_additionalParticipantIDs);

                bool participantWasMissing = participants.Find(x => x.ParticipantType == participant) != null
                                       || additionalParticipants.Find(x => x.ParticipantType == participant) != null;

                if (participantWasMissing)
                {
                    m_participants.Add(DialogueCharacterLibrary.GetDialogueParticipant(participant));
                }
            }
        }

        /// <summary>
        /// Unsubscribes first so later transitions do not re-enter. StartCoroutine runs
        /// InitializeDialogue up to its first yield at once, which binds the dialogue and triggers
        /// spawners this frame; the rest follows next frame. Then the transition's events fire and
        /// the transition is allowed to finish, after idleDelay when that is positive. The first
        /// node comes only from the finished callback.
        /// </summary>
        private void OnDialogueStartedTransitionIdle(TransitionProfile profile)
        {
            TransitionLibrary.OnTransitionIdle -= OnDialogueStartedTransitionIdle;

            StartCoroutine(InitializeDialogue());

            if(m_currentTransitionParameters.events != null)
            {
                Singleton<EventManager>.Instance.CallTriggers(0.0f, new List<TriggerEvent> { m_currentTransitionParameters.events });
            }

            if(m_currentTransitionParameters.idleDelay > 0.0f)
            {
                TransitionLibrary.FinishTransitionDelayed(profile, m_currentTransitionParameters.idleDelay);
            }
            else
            {
                TransitionLibrary.FinishTransition(profile);
            }
        }

        private void OnDialogueStartedTransitionFinished(TransitionProfile profile)
        {
            TransitionLibrary.OnTransitionFinished -= OnDialogueStartedTransitionFinished;

            PrepareDialogue();
        }

        /// <summary>
        /// Binds the packaged dialogue and triggers the mounted spawners. After one frame it enters
        /// dialogue input, hides menus if asked, configures AI, raises OnDialogueStarted, fires
        /// start events, raises BossRegionLock and pushes the mixer snapshot, and CleanExecutor
        /// undoes the last two. It then initializes the Dialogue and moves to the first node's
        /// camera before any line shows. Requires Spawners and Cameras mounts; empty ones are fine.
        /// </summary>
        private IEnumerator InitializeDialogue()
        {
            List<DialogueParticipant> participants = m_executionPackage.dialogue.GetDialogueParticipants();
            List<DialogueParticipant> additionalParticipants = GetDialogueParticipants(m_additionalParticipantIDs);

            m_currentDialogue = m_executionPackage.dialogue.ID;
            m_participants = participants;
            m_additionalParticipants = additionalParticipants;
            m_dialogue = m_executionPackage.dialogue;
            m_shouldPlayDialogueFinishedAudio = false;

            for (int i = 0; i < m_mountedSpawners.Length; i++)
            {
                if (m_mountedSpawners[i] != null)
                {
                    m_mountedSpawners[i].TriggerSpawn(AISpawner.SpawnTrigger.OnDialogueActivated);
                }
            }

            // In a coroutine the remaining steps run next frame. When ExecuteDialogue drains the
            // enumerator with MoveNext, this yield is passed straight through within the same
            // call.
            yield return null;

            DragonGlobalAccessor.DragonInputManager.BeginDialouge();

            if (m_executionPackage.shouldHideUI)
            {
                DragonGlobalAccessor.DragonGameUIManager.HideAllMenus(false);
            }

            if (!m_executionPackage.skipInitializationAI)
            {
                ConfigureDialogueAI(ref m_participants, true);
                ConfigureDialogueAI(ref m_additionalParticipants, true);
            }

            if (OnDialogueStarted != null)
            {
                OnDialogueStarted(m_currentDialogue);
            }

            if (m_mountedStartEvents != null)
            {
                Singleton<EventManager>.Instance.CallTriggers(0.0f, m_mountedStartEvents);
            }

            MusicCombatController.Instance.BossRegionLock++;

            if (m_mountedMixerEventTrigger != null)
            {
                m_mountedMixerEventTrigger.PushSnapshot();
            }

            m_dialogue.Initialize();

            DialogueNode node = m_dialogue.PeekNextNode();
            if (node != null && node.CameraID < m_mountedCameras.Count)
            {
                CameraTransition(m_mountedCameras[node.CameraID].camera, node.CameraTransitionDuration);
            }
        }

        private void PrepareDialogue()
        {
            BeginDialogueSequence(m_executionPackage.skipInitializationAI, m_executionPackage.shouldHideUI);
        }

        /// <summary>
        /// Sets canSwitchPlayer to true before the lookup, even for an unknown ID. With a start
        /// transition profile, setup is split across the transition's idle and finished callbacks.
        /// Without one, everything up to the first shown node happens within this call.
        /// </summary>
        private void ExecuteDialogue(string dialogueID, bool skipInitializationOfAI, bool shouldHideDialogue)
        {
            DragonGlobalAccessor.DragonInputManager.canSwitchPlayer = true;

            Dialogue dialogue = DialogueLibrary.GetDialogue(dialogueID);
            if (dialogue != null)
            {
                m_executionPackage = new DialogueExecutionPackage();
                m_executionPackage.dialogue = dialogue;
                m_executionPackage.shouldHideUI = shouldHideDialogue;
                m_executionPackage.skipInitializationAI = skipInitializationOfAI;

                TransitionProfile profile = TransitionLibrary.GetProfileFromIdentifier(m_startTransitionParameters.profile);

                if (profile != null)
                {
                    m_currentTransitionParameters = m_startTransitionParameters;

                    TransitionLibrary.OnTransitionIdle += OnDialogueStartedTransitionIdle;
                    TransitionLibrary.OnTransitionFinished += OnDialogueStartedTransitionFinished;

                    TransitionLibrary.StartTransition(profile);
                }
                else
                {
                    // Draining with MoveNext runs the whole coroutine body immediately, without
                    // the one-frame wait.
                    IEnumerator en = InitializeDialogue();
                    while (en.MoveNext()) ;

                    InitializeDialogue();
                    PrepareDialogue();
                }
            }
        }

        /// <summary>
        /// Marks Executing before the first node, so Pause and Stop work from the first line on.
        /// </summary>
        private void BeginDialogueSequence(bool skipInitializationOfAI, bool shouldHideDialogue)
        {
            ExecutorState = DialogueExecutorState.Executing;
            ExecuteDialogueNode();
        }

        /// <summary>
        /// Resolves each ID through the character library and drops, with a warning, any ID that
        /// has no participant in the scene; for IDs [A, B] where only A is present, the result is
        /// [A].
        /// </summary>
        private List<DialogueParticipant> GetDialogueParticipants(List<string> participantIDs)
        {
            List<DialogueParticipant> participants = new List<DialogueParticipant>();

            for(int i = 0; i < participantIDs.Count; ++i)
            {
                DialogueParticipant dialogueParticipant = DialogueCharacterLibrary.GetDialogueParticipant(participantIDs[i]);

                if (dialogueParticipant != null)
                {
                    participants.Add(dialogueParticipant);
                }
                else
                {
                    Debug.LogWarning(string.Format("Forced dialogue binding for {0} did not exist within the scene and is therefore a pointless binding.", participantIDs[i]));
                }
            }

            return participants;
        }

        /// <summary>
        /// Enters dialogue mode for one participant using the same Player, AIStateMachineBody,
        /// SkyPlayer priority as ConfigureDialogueAI. It then replaces every m_participants entry
        /// of that type with the freshly looked-up object, so the exit call at the end reaches it.
        /// Only m_participants is updated, and it must be non-null, that is, a dialogue must be
        /// bound.
        /// </summary>
        public void AddOrRefreshAI(string participant)
        {
            DialogueParticipant dialogueParticipant = DialogueCharacterLibrary.GetDialogueParticipant(participant);

            if(dialogueParticipant != null)
            {
                Player player          = dialogueParticipant.GetComponent<Player>();
                SkyPlayer skyPlayer    = dialogueParticipant.GetComponent<SkyPlayer>();
                AIStateMachineBody aiStateMachineBody = dialogueParticipant.GetComponent<AIStateMachineBody>();

                if (player)
                {
                    player.EnterDialog();
                }
                else if (aiStateMachineBody)
                {
                    aiStateMachineBody.Dialog();
                }
                else if (skyPlayer)
                {
                    skyPlayer.EnterCutscene();
                }

                for (int i = 0; i < m_participants.Count; ++i)
                {
                    if(m_participants[i].ParticipantType == participant)
                    {
                        m_participants[i] = dialogueParticipant;
                    }
                }
            }
        }

        /// <summary>
        /// initialize true enters dialogue mode and false leaves it. Each object gets exactly one
        /// call, checked in the order Player, AIStateMachineBody, SkyPlayer. On exit,
        /// AIMovement.DialogFinished runs independently of that choice. Null entries are skipped.
        /// </summary>
        private void ConfigureDialogueAI(ref List<DialogueParticipant> participants, bool initialize)
        {
            for (int i = 0; i < participants.Count; ++i)
            {
                if (participants[i] != null)
                {
                    Player player             = participants[i].GetComponent<Player>();
                    SkyPlayer skyPlayer       = participants[i].GetComponent<SkyPlayer>();
                    AIMovement aiMovement     = participants[i].GetComponent<AIMovement>();
                    AIStateMachineBody aiStateMachineBody = participants[i].GetComponent<AIStateMachineBody>();

                    if (initialize)
                    {
                        if (player)
                        {
                            player.EnterDialog();
                        }
                        else if (aiStateMachineBody)
                        {
                            aiStateMachineBody.Dialog();
                        }
                        else if (skyPlayer)
                        {
                            skyPlayer.EnterCutscene();
                        }
                    }
                    else
                    {
                        if (aiMovement != null)
                        {
                            aiMovement.DialogFinished();
                        }

                        if (player)
                        {
                            player.ExitDialog();
                        }
                        else if (aiStateMachineBody)
                        {
                            aiStateMachineBody.ExitDialog();
                        }
                        else if (skyPlayer)
                        {
                            skyPlayer.ExitCutscene();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Creates both UIs once under m_dialogueLocator and wires them to the same handlers, so a
        /// hidden callback from either one drives the node loop. OnDestroy removes these
        /// subscriptions.
        /// </summary>
        private void ConfigureDisplayInterfaces()
        {
            m_dialogueUI = Instantiate(m_dialoguePrefab, new Vector3(3.0f, 0.0f, 0.0f), Quaternion.identity, m_dialogueLocator).GetComponent<DialogueUI>();
            m_dialogueUI.InitializeUI();
            m_dialogueUI.OnDialogueDisplayed += OnDialogueDisplayed;
            m_dialogueUI.OnDialogueHidden += OnDialogueHidden;

            m_tutorialBoardUI = Instantiate(m_tutorialBoardPrefab, new Vector3(3.0f, 0.0f, 0.0f), Quaternion.identity, m_dialogueLocator).GetComponent<DialogueUI>();
            m_tutorialBoardUI.InitializeUI();
            m_tutorialBoardUI.OnDialogueDisplayed += OnDialogueDisplayed;
            m_tutorialBoardUI.OnDialogueHidden += OnDialogueHidden;
        }

        /// <summary>
        /// Tells the active UI who is speaking and which static locator to follow for the current
        /// style.
        /// </summary>
        private void AssignTrackTarget(string participant)
        {
            CurrentDialogueUI.AssignParticipantType(participant);

            switch (m_style)
            {
                case DialogueStyle.Dialogue:
                    CurrentDialogueUI.AssignTrackTarget(m_staticExplorationDialogueLocator, m_style);
                    break;

                case DialogueStyle.Dialogue_AirHub:
                    CurrentDialogueUI.AssignTrackTarget(m_staticAirDialogueLocator, m_style);
                    break;

                case DialogueStyle.Tutorial:
                    CurrentDialogueUI.AssignTrackTarget(m_staticTutorialLocator, m_style);
                    break;

                case DialogueStyle.Tutorial_AirHub:
                    CurrentDialogueUI.AssignTrackTarget(m_staticTutorialLocator, m_style);
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Drops every pending yield and restarts the timeout clock, so yields from one line never
        /// hold back a later one.
        /// </summary>
        private void FlushYields()
        {
            for(int i = 0; i < m_yieldableEvents.Count; ++i)
            {
                m_yieldableEvents[i].OnEventCompleted -= OnEventCompleted;
            }

            m_nodeStartTime = Time.fixedTime;
            m_yieldableEvents.Clear();
        }

        /// <summary>
        /// Shows the next node, or keeps waiting while the current line's yields are pending. On
        /// advancing it moves the camera, sets the UI target, emote and portraits, then raises
        /// OnShouldShowDialogue and leaves the line up until it is hidden.
        /// </summary>
        private void ExecuteDialogueNode()
        {
            // Advances when nothing is pending, or when the wait has run out and the node's
            // YieldFallback is not negative. Example: node started at 10.0 with no own fallback
            // and a default of 3, so it advances once fixedTime passes 13.0 even with yields left.
            // m_currentNode here is still the line just shown, whose fired events are the ones
            // pending.
            if (!Yielding || Time.fixedTime > m_nodeStartTime + (m_currentNode.HasYieldFallback ? m_currentNode.YieldFallback : m_defaultYieldFallback) && m_currentNode.YieldFallback >= 0)
            {
                FlushYields();
                m_currentNode = m_dialogue.GetNextNode();
                // A dialogue with no lines ends at once, as one with no finish transition does.
                if (m_currentNode == null)
                {
                    ExecutorState = DialogueExecutorState.Idle;
                    CleanExecutor();
                    FinalizeDialogue();
                    return;
                }

                if (m_currentNode.CameraID < m_mountedCameras.Count)
                {
                    CameraTransition(m_mountedCameras[m_currentNode.CameraID].camera, m_currentNode.CameraTransitionDuration);
                }

                DialogueParticipant activeParticipant = DialogueCharacterLibrary.GetDialogueParticipant(m_currentNode.Participant);

                AssignTrackTarget(m_currentNode.Participant);

                if (m_useEmote2D)
                {
                    m_emoteController.TriggerEmote(m_currentNode.Emotion, activeParticipant);
                }

                if (m_faceController != null && m_currentNode.Visual)
                {
                    PortraitLocation location = DialogueUI.GetPortraitLocation(m_currentNode);

                    m_faceController.InitializePortrait(m_currentNode.Participant, location, m_currentNode.Emotion);

                    string companion = string.Empty;
                    bool hasCompanion = m_faceController.HasCompanion(m_currentNode.Participant, out companion);

                    // The companion portrait goes on the opposite side to the speaker, and is
                    // skipped when the node's CompanionEmotion is "Suppressed".
                    if (hasCompanion && m_currentNode.CompanionEmotion != "Suppressed")
                    {
                        PortraitLocation companionLocation = location == PortraitLocation.Left ? PortraitLocation.Right : PortraitLocation.Left;

                        m_faceController.InitializePortrait(companion, companionLocation, m_currentNode.CompanionEmotion);
                    }
                }

                m_shouldPlayDialogueFinishedAudio |= m_currentNode.Visual;

                if (OnShouldShowDialogue != null)
                {
                    OnShouldShowDialogue(m_currentNode);
                }

                // Redirect nodes pre-select their first option, so the following node is their
                // first link; the line is still shown and waits to be hidden like any other.
                if (m_currentNode.Redirect)
                {
                    m_dialogue.SelectOption(0);
                }
            }
            else
            {
                // Still waiting on yields: the check runs again in 0.1 s on m_timer, so Pause also
                // halts this polling.
                m_timer.Start(0.1f, new Action(ExecuteDialogueNode));
            }
        }

        private void Hide(DialogueNode node)
        {
            if (OnShouldHideDialogue != null)
            {
                OnShouldHideDialogue(node);
            }
        }

        private void OnDialogueDisplayed(DialogueNode node, DialogueUI.DisplayStyle displayStyle)
        {
            switch(displayStyle)
            {
                case DialogueUI.DisplayStyle.Animation:
                    break;

                case DialogueUI.DisplayStyle.Displayed:
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// The step after each line is hidden. When the Dialogue reports Finished, it ends through
        /// the finish transition or directly. Otherwise, if the current node names a transition and
        /// another node follows, that mounted transition plays and the flow resumes from its
        /// finished callback. Failing both, the next node is scheduled after the node's Delay.
        /// </summary>
        private void OnDialogueHidden(DialogueNode node)
        {
            if (m_faceController != null)
                m_faceController.ResetParticipants();

            if (m_dialogue.Finished)
            {
                TransitionProfile profile = TransitionLibrary.GetProfileFromIdentifier(m_finishTransitionParameters.profile);

                if (profile != null)
                {
                    m_currentTransitionParameters = m_finishTransitionParameters;

                    TransitionLibrary.OnTransitionIdle += OnDialogueFinishedTransitionIdle;
                    TransitionLibrary.OnTransitionFinished += OnDialogueFinishedTransitionFinished;

                    TransitionLibrary.StartTransition(profile);
                }
                else
                {
                    ExecutorState = DialogueExecutorState.Idle;
                    CleanExecutor();
                    FinalizeDialogue();
                }
            }
            else
            {
                DialogueNode peek = m_dialogue.PeekNextNode();
                // TransitionID -1 means no per-line transition; other values index the
                // TransitionParameterEvents mount.
                if(peek != null && m_currentNode.TransitionID != -1)
                {
                    TransitionProfile profile = TransitionLibrary.GetProfileFromIdentifier(m_mountedTransitionParameters[m_currentNode.TransitionID].profile);
                    if(profile != null)
                    {
                        m_currentTransitionParameters = m_finishTransitionParameters;

                        TransitionLibrary.OnTransitionIdle += OnDialogueLineTransitionIdle;
                        TransitionLibrary.OnTransitionFinished += OnDialogueLineTransitionFinished;

                        TransitionLibrary.StartTransition(profile);
                        return;
                    }
                }

                m_timer.Start(m_currentNode.Delay, new Action(ExecuteDialogueNode));
            }
        }

        /// <summary>
        /// At the line transition's idle point this fires the line's mounted events and moves to
        /// the next node's camera before the transition finishes after its idleDelay.
        /// </summary>
        private void OnDialogueLineTransitionIdle(TransitionProfile profile)
        {
            TransitionLibrary.OnTransitionIdle -= OnDialogueLineTransitionIdle;

            if (m_mountedTransitionParameters[m_currentNode.TransitionID].events != null)
            {
                Singleton<EventManager>.Instance.CallTriggers(0.0f, new List<TriggerEvent> { m_mountedTransitionParameters[m_currentNode.TransitionID].events });
            }

            DialogueNode peek = m_dialogue.PeekNextNode();
            if (peek.CameraID < m_mountedCameras.Count)
            {
                CameraTransition(m_mountedCameras[peek.CameraID].camera, peek.CameraTransitionDuration);
            }

            TransitionLibrary.FinishTransitionDelayed(profile, m_mountedTransitionParameters[m_currentNode.TransitionID].idleDelay);
        }

        /// <summary>
        /// Once the line transition is done, scheduling resumes exactly as it does without a
        /// transition, after the current node's Delay.
        /// </summary>
        private void OnDialogueLineTransitionFinished(TransitionProfile profile)
        {
            TransitionLibrary.OnTransitionFinished -= OnDialogueLineTransitionFinished;

            m_timer.Start(m_currentNode.Delay, new Action(ExecuteDialogueNode));
        }

        /// <summary>
        /// Cleans up at the finish transition's idle point, which releases participants, resets the
        /// camera and shows menus, and then fires the transition's events. FinalizeDialogue waits
        /// for the finished callback.
        /// </summary>
        private void OnDialogueFinishedTransitionIdle(TransitionProfile profile)
        {
            TransitionLibrary.OnTransitionIdle -= OnDialogueFinishedTransitionIdle;
            ExecutorState = DialogueExecutorState.Idle;
            CleanExecutor();

            if (m_currentTransitionParameters.events != null)
            {
                Singleton<EventManager>.Instance.CallTriggers(0.0f, new List<TriggerEvent> { m_currentTransitionParameters.events });
            }

            TransitionLibrary.FinishTransitionDelayed(profile, m_currentTransitionParameters.idleDelay);
        }

        private void OnDialogueFinishedTransitionFinished(TransitionProfile profile)
        {
            TransitionLibrary.OnTransitionFinished -= OnDialogueFinishedTransitionFinished;

            FinalizeDialogue();
        }

        /// <summary>
        /// Final step of every ending. Reactivates the input maps for the current game state unless
        /// the game is paused, then fires finished events. The list is taken and the field nulled
        /// before firing, so FinishedEvents mounted by one of those events is neither cleared nor
        /// fired here.
        /// </summary>
        private void FinalizeDialogue()
        {
            if (!GlobalAccessor.Game.IsPaused)
            {
                DragonGlobalAccessor.DragonInputManager.SetGameStateMapsActive(DragonGlobalAccessor.DragonGame.GameState, true);
            }

            List<TriggerEvent> mountedFinishedEvents = m_mountedFinishedEvents;

            m_mountedFinishedEvents = null;

            if (mountedFinishedEvents != null)
            {
                Singleton<EventManager>.Instance.CallTriggers(0.0f, mountedFinishedEvents);
            }
        }

        /// <summary>
        /// Reverses what InitializeDialogue set up. OnDialogueFinished is raised while
        /// m_currentDialogue still holds the ID, so a handler that calls Execute is rejected as
        /// already executing. The save uses m_dialogue.ID before the dialogue is unbound.
        /// </summary>
        private void CleanExecutor()
        {
            DragonGlobalAccessor.DragonGame.EnablePreviousRegionTransitionEvent();
            ConfigureDialogueAI(ref m_participants, false);
            ConfigureDialogueAI(ref m_additionalParticipants, false);

            // Matches the increment in InitializeDialogue; every bound dialogue must end here once
            // to keep the lock count balanced.
            MusicCombatController.Instance.BossRegionLock--;

            if (m_mountedMixerEventTrigger != null)
            {
                m_mountedMixerEventTrigger.PopSnapshot();
                m_mountedMixerEventTrigger = null;
            }

            if (OnDialogueFinished != null)
            {
                OnDialogueFinished(m_currentDialogue);
            }

            if (m_needSaving)
            {
                DragonGlobalAccessor.PlayerProgress.SaveDialogueSeen(m_dialogue.ID);
            }

            m_timer.Stop();

            m_currentDialogue = string.Empty;
            m_participants = null;
            m_additionalParticipants = null;
            m_dialogue = null;

            CameraReset();

            if (m_shouldPlayDialogueFinishedAudio)
            {
                Fabric.EventManager.Instance.PostEvent(m_audioDialogueCompleteSfxID, EventAction.PlaySound, gameObject);
            }

            m_mountedAudio = null;
            m_mountedCameras = null;
            m_mountedEvents = null;
            m_mountedStartEvents = null;
            m_mountedMixerEventTrigger = null;
            GlobalAccessor.InputManager.UpdateCursorVisable();
            DragonGlobalAccessor.DragonGameUIManager.ShowAllMenus();
        }

        /// <summary>
        /// Adds or removes both the completion subscription and the list entry together, so the
        /// count behind Yielding and the handlers stay in step.
        /// </summary>
        private void SetYieldStatus(bool yielding, YieldableEvent instance)
        {
            if (yielding)
            {
                instance.OnEventCompleted += OnEventCompleted;
                m_yieldableEvents.Add(instance);
            }
            else
            {
                instance.OnEventCompleted -= OnEventCompleted;
                m_yieldableEvents.Remove(instance);
            }
        }

        /// <summary>
        /// Removes the finished event; once the list is empty, the next poll in ExecuteDialogueNode
        /// advances.
        /// </summary>
        private void OnEventCompleted(YieldableEvent instance)
        {
            SetYieldStatus(false, instance);
        }

        /// <summary>
        /// Does nothing when the requested camera is already current and enabled. Otherwise it
        /// disables the previous camera and blends over duration seconds, where 0 gives a cut and,
        /// for example, 2 gives a two-second EaseInOut.
        /// </summary>
        private void CameraTransition(CinemachineVirtualCamera camera, int duration)
        {
            if (m_currentCamera == camera && m_currentCamera.enabled)
            {
                return;
            }
            else if (m_currentCamera != null)
            {
                m_currentCamera.enabled = false;
            }

            m_definition.m_Time = duration;
            m_definition.m_Style = duration == 0 ? CinemachineBlendDefinition.Style.Cut : CinemachineBlendDefinition.Style.EaseInOut;
            DragonCameraEvents.TransitionToCamera(camera, m_definition, true);

            m_currentCamera = camera;
            m_currentCamera.enabled = true;
        }

        /// <summary>
        /// A mounted finish-camera override takes precedence over the default three-second blend
        /// back to the player camera, and is used only once.
        /// </summary>
        private void CameraReset()
        {
            m_definition.m_Time = CAMERA_RETURN_TIME;
            m_definition.m_Style = CinemachineBlendDefinition.Style.EaseInOut;

            if (m_mountedOnFinishCameraEvent != null)
            {
                m_mountedOnFinishCameraEvent.Trigger(null, null);
                m_mountedOnFinishCameraEvent = null;
            }
            else
            {
                DragonCameraEvents.TransitionToPlayerCamera(m_definition);
            }
        }

        private void OnTransitionFinished()
        {

        }

        /// <summary>
        /// Unsubscribes from whichever UIs still exist; Unity's bool conversion skips destroyed
        /// ones.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();

            if (m_dialogueUI)
            {
                m_dialogueUI.OnDialogueDisplayed -= OnDialogueDisplayed;
                m_dialogueUI.OnDialogueHidden -= OnDialogueHidden;
            }

            if (m_tutorialBoardUI)
            {
                m_tutorialBoardUI.OnDialogueDisplayed -= OnDialogueDisplayed;
                m_tutorialBoardUI.OnDialogueHidden -= OnDialogueHidden;
            }
        }
    }
}
