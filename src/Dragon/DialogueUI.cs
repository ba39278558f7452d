using System;
using TMPro;
using UnityEngine;

namespace Sellaren.Dragon
{
    /// <summary>
    /// The box that shows dialogue lines, either the speech box or the tutorial board. It follows
    /// the locator the executor assigns, shows the lines the executor asks for while they are
    /// typed out, and waits for the player's confirm to go on; a line that is not visual only runs
    /// its events and goes on after its duration.
    /// </summary>
    public class DialogueUI : BaseObject
    {
        public enum DisplayStyle
        {
            Animation,
            Displayed
        }

        public delegate void OnDialogueDisplayedHandler(DialogueNode node, DisplayStyle displayStyle);

        public delegate void OnDialogueHiddenHandler(DialogueNode node);

        public event OnDialogueDisplayedHandler OnDialogueDisplayed;
        public event OnDialogueHiddenHandler OnDialogueHidden;

        [SerializeField]
        private GameObject m_box = null;

        [SerializeField]
        private TextMeshProUGUI m_nameText = null;

        [SerializeField]
        private DialogueTextTyper m_typer = null;

        /// <summary>
        /// Default portrait side of the speakers, so a speaker keeps a side across lines.
        /// </summary>
        private static string s_lastParticipant = string.Empty;
        private static PortraitLocation s_lastLocation = PortraitLocation.Right;

        private Transform m_trackTarget = null;
        private string m_participantType = string.Empty;
        private bool m_assigned = false;

        private DialogueNode m_node = null;
        private bool m_typing = false;
        private float m_shownTime = 0.0f;
        private GenericTimer m_timer = null;

        /// <summary>
        /// The side of the box the node's speaker is shown on. A node that leaves it to the UI keeps
        /// the side of the previous line when the speaker is the same, and takes the other side when
        /// the speaker changes.
        /// </summary>
        public static PortraitLocation GetPortraitLocation(DialogueNode node)
        {
            PortraitLocation location = node.PortraitLocation;

            if (location == PortraitLocation.Default)
            {
                if (node.Participant == s_lastParticipant)
                {
                    location = s_lastLocation;
                }
                else
                {
                    location = s_lastLocation == PortraitLocation.Left ? PortraitLocation.Right : PortraitLocation.Left;
                }
            }

            s_lastParticipant = node.Participant;
            s_lastLocation = location;

            return location;
        }

        /// <summary>
        /// Called once by the executor after it creates this UI: hooks the executor's and the
        /// typer's events and starts hidden.
        /// </summary>
        public void InitializeUI()
        {
            m_timer = new GenericTimer();

            DialogueExecutor executor = DialogueExecutor.Instance;
            executor.OnShouldShowDialogue += OnShouldShowDialogue;
            executor.OnShouldHideDialogue += OnShouldHideDialogue;
            executor.OnDialoguePaused += OnDialoguePaused;
            executor.OnDialogueUnpaused += OnDialogueUnpaused;
            executor.OnDialogueStopped += OnDialogueStopped;

            m_typer.OnTypingFinished += OnTypingFinished;

            m_typer.Empty();
            m_box.SetActive(false);
        }

        /// <summary>
        /// The executor assigns the speaker of the next line to the UI that shows it, so only that UI
        /// takes the line.
        /// </summary>
        public void AssignParticipantType(string participant)
        {
            m_participantType = participant;
            m_assigned = true;
        }

        public void AssignTrackTarget(Transform target, DialogueExecutor.DialogueStyle style)
        {
            m_trackTarget = target;

            if (m_trackTarget == null)
            {
                Debug.LogWarning(string.Format("[Dialogue] No locator for the {0} style; the box stays where it is.", style));
                return;
            }

            Follow();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            if (DialogueExecutor.HasInstance)
            {
                DialogueExecutor executor = DialogueExecutor.Instance;
                executor.OnShouldShowDialogue -= OnShouldShowDialogue;
                executor.OnShouldHideDialogue -= OnShouldHideDialogue;
                executor.OnDialoguePaused -= OnDialoguePaused;
                executor.OnDialogueUnpaused -= OnDialogueUnpaused;
                executor.OnDialogueStopped -= OnDialogueStopped;
            }

            if (m_typer != null)
            {
                m_typer.OnTypingFinished -= OnTypingFinished;
            }
        }

        private void LateUpdate()
        {
            if (m_node != null && m_trackTarget != null)
            {
                Follow();
            }

            ProcessInput();
        }

        private void Follow()
        {
            transform.position = m_trackTarget.position;
            transform.rotation = m_trackTarget.rotation;
        }

        /// <summary>
        /// Confirm first finishes the typing, when skipping is allowed; once the line is shown it
        /// goes on, or picks the first option of a branch. Cancel picks the second option. Input is
        /// ignored for SkipDelay seconds after a line appears and while the dialogue is paused.
        /// </summary>
        private void ProcessInput()
        {
            DialogueExecutor executor = DialogueExecutor.Instance;

            if (m_node == null || !m_node.Visual || executor == null || executor.ExecutorState != DialogueExecutor.DialogueExecutorState.Executing)
            {
                return;
            }

            if (Time.unscaledTime - m_shownTime < executor.SkipDelay)
            {
                return;
            }

            DragonInputManager inputManager = DragonGlobalAccessor.DragonInputManager;

            if (inputManager == null)
            {
                return;
            }

            if (inputManager.confirmWasPressed)
            {
                if (m_typing)
                {
                    if (executor.AllowSkip)
                    {
                        m_typer.Skip();
                    }
                }
                else if (m_node.Branch)
                {
                    executor.SelectOption(0);
                }
                else
                {
                    executor.Proceed();
                }
            }
            else if (inputManager.cancelWasPressed && !m_typing && m_node.Branch)
            {
                executor.SelectOption(1);
            }
        }

        private void OnShouldShowDialogue(DialogueNode node)
        {
            if (!m_assigned)
            {
                return;
            }

            m_assigned = false;
            m_node = node;
            m_shownTime = Time.unscaledTime;

            if (node.Visual)
            {
                m_box.SetActive(true);
                m_nameText.text = m_participantType.Localize(LocalizationType.Names);

                m_typing = true;

                if (OnDialogueDisplayed != null)
                {
                    OnDialogueDisplayed(node, DisplayStyle.Animation);
                }

                m_typer.StartTyping(node.Text, new DialogueEmotion(node.Emotion));
            }
            else
            {
                // In-game lines show no box: their events run now and the line goes on by itself.
                m_typer.ParseAndExecuteEvents(node.Text);

                if (OnDialogueDisplayed != null)
                {
                    OnDialogueDisplayed(node, DisplayStyle.Displayed);
                }

                m_timer.Start(node.Duration, new Action(DialogueExecutor.Instance.Proceed));
            }
        }

        private void OnTypingFinished()
        {
            if (!m_typing)
            {
                return;
            }

            m_typing = false;

            if (OnDialogueDisplayed != null)
            {
                OnDialogueDisplayed(m_node, DisplayStyle.Displayed);
            }
        }

        private void OnShouldHideDialogue(DialogueNode node)
        {
            if (m_node == null || m_node != node)
            {
                return;
            }

            HideLine();
        }

        private void OnDialoguePaused()
        {
            if (m_node != null)
            {
                if (m_node.Visual)
                {
                    m_typer.Pause();
                }

                m_timer.Pause();
            }
        }

        private void OnDialogueUnpaused()
        {
            if (m_node != null)
            {
                if (m_node.Visual)
                {
                    m_typer.Unpause();
                }

                m_timer.Unpause();
            }
        }

        /// <summary>
        /// A stopped dialogue hides its line at once, which lets the executor finish it.
        /// </summary>
        private void OnDialogueStopped()
        {
            if (m_node != null)
            {
                HideLine();
            }
        }

        private void HideLine()
        {
            DialogueNode node = m_node;

            m_node = null;
            m_typing = false;
            m_timer.Stop();

            if (node.Visual)
            {
                m_typer.Stop();
                m_typer.Empty();
                m_box.SetActive(false);
            }

            if (OnDialogueHidden != null)
            {
                OnDialogueHidden(node);
            }
        }
    }
}
