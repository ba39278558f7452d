/*
 * Runs a staged block puzzle for the Goregutter boss room, where movable blocks are used in pairs:
 * stage n owns blocks 2n and 2n+1. A stage change marks the queue for reload. The next DropBlock
 * refills the queue with the current pair and activates one block per call, and
 * SmashExistingBlocks breaks that pair. OnEnable reads player progress and either shuts down the
 * boss encounter or restarts the puzzle at stage 0 with the entry or retry dialogue, while
 * OnDisable returns every block to its start position. A game-over retry resets pillars, spikes
 * and statues and records a death for the next enable.
 */
using Cinemachine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Sellaren.Dragon
{
    public class GoregutterPuzzleController : BaseObject
    {
        /// <summary>
        /// Ordered list read in pairs; blocks at even indices start at m_evenBlockPosition and
        /// those at odd indices at m_oddBlockPosition.
        /// </summary>
        [SerializeField]
        List<MovableBlock> m_movableBlocks;
        int m_puzzleStage = 0;
        Queue<MovableBlock> m_movableBlockQueue;

        [SerializeField]
        private Vector3 m_evenBlockPosition;
        [SerializeField]
        private Vector3 m_oddBlockPosition;
        /// <summary>
        /// Set whenever the stage changes or the component is enabled; DropBlock consumes it to
        /// refill the queue lazily.
        /// </summary>
        bool reloadBlocks = false;
        [SerializeField]
        private AISpawner m_goregutterSpawner;
        [SerializeField]
        private PuzzleMaster m_puzzleMaster;
        [SerializeField]
        private BossRoomCameras m_bossCams;
        [SerializeField]
        private BossRoomInteractions m_bossInteractions;
        [SerializeField]
        private EventTrigger m_entryDialogueTrigger;
        [SerializeField]
        private EventTrigger m_retryDialogueTrigger;
        [SerializeField]
        private SetAnimatorTriggerEvent m_astridDoorOpenTrigger;
        [SerializeField]
        private SetAnimatorTriggerEvent m_treasuryDoorOpenTrigger;

        [Header("Reset On Game Over")]
        [SerializeField]
        private PuzzleHitter[] m_pillars;
        [SerializeField]
        private PuzzleFloorSpikes[] m_spikes;
        [SerializeField]
        private ElectricStatue[] m_statues;

        /// <summary>
        /// Set by OnGameOverRetry and never cleared here, not even in OnDisable, so every later
        /// enable shows the retry dialogue instead of the entry one.
        /// </summary>
        private bool m_hasDiedToGoregutter;

        [Header("Debug Stuff")]
        public bool dropBlock;
        public bool incrementStage;

        public int CurrentStage { get { return m_puzzleStage; } }

        /// <summary>
        /// These inspector booleans act as one-shot buttons: each is cleared before its action
        /// runs, so ticking a box once produces one call.
        /// </summary>
        public void Update()
        {
            if (incrementStage)
            {
                incrementStage = false;
                IncrementPuzzleStage();
            }
            if (dropBlock)
            {
                dropBlock = false;
                DropBlock();
            }
        }

        protected override void Awake()
        {
            base.Awake();
            m_movableBlockQueue = new Queue<MovableBlock>();
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            if (DragonGlobalAccessor.DragonGame != null)
            {
                DragonGlobalAccessor.DragonGame.OnGameOverRetry -= OnGameOverRetry;
            }

            // Stops a pending DisableBossCamsEnablePlayerCam so it cannot run after the room is
            // disabled.
            StopAllCoroutines();

            for (int i = 0; i < m_movableBlocks.Count; i++)
            {
                m_movableBlocks[i].HealBlock();
                m_movableBlocks[i].Locked = false;
                m_movableBlocks[i].gameObject.SetActive(false);
                // Each block is healed, unlocked, hidden and moved back to its start. For example,
                // blocks 0, 2 and 4 go to the even position and blocks 1, 3 and 5 to the odd one.
                if (i % 2 == 0)
                {
                    m_movableBlocks[i].transform.position = m_evenBlockPosition;
                }
                else
                {
                    m_movableBlocks[i].transform.position = m_oddBlockPosition;
                }
            }

            m_movableBlockQueue.Clear();
            m_puzzleStage = 0;
            reloadBlocks = false;
        }

        protected override void OnEnable()
        {
            base.OnEnable();

            reloadBlocks = true;

            // Removing the handler before adding it keeps a single subscription however many times
            // the component is enabled.
            DragonGlobalAccessor.DragonGame.OnGameOverRetry -= OnGameOverRetry;
            DragonGlobalAccessor.DragonGame.OnGameOverRetry += OnGameOverRetry;

            if(m_astridDoorOpenTrigger != null)
            {
                m_astridDoorOpenTrigger.Trigger(null, gameObject);
            }

            // The boss counts as beaten once the last completed objective is at or past
            // BloodBriarDungeonBoss1 in the enum's order; without loaded progress it counts as not
            // beaten.
            bool bossDefeated = DragonGlobalAccessor.PlayerProgress != null && DragonGlobalAccessor.PlayerProgress.GetLastObjectiveCompleted() >= PlayerProgress.ObjectiveCompleted.BloodBriarDungeonBoss1;
            if (m_goregutterSpawner != null)
            {
                m_goregutterSpawner.enabled = !bossDefeated;
            }
            if (m_puzzleMaster != null)
            {
                m_puzzleMaster.gameObject.SetActive(!bossDefeated);
            }
            if(m_bossInteractions != null)
            {
                m_bossInteractions.SetInteractionsActive(!bossDefeated);
                m_bossInteractions.gameObject.SetActive(!bossDefeated);
                m_bossInteractions.enabled = !bossDefeated;
            }
            if(m_bossCams != null)
            {
                m_bossCams.gameObject.SetActive(!bossDefeated);
                m_bossCams.SetAllCamerasEnabled(!bossDefeated);
            }

            if (bossDefeated)
            {
                if(m_pillars != null)
                {
                    for(int i = 0; i < m_pillars.Length; i++)
                    {
                        if(m_pillars[i] != null)
                        {
                            m_pillars[i].Retract(false);
                        }
                    }
                }
                if(m_spikes != null)
                {
                    for(int i = 0; i < m_spikes.Length; i++)
                    {
                        if(m_spikes[i] != null)
                        {
                            m_spikes[i].Retract(false);
                        }
                    }
                }
                if (m_entryDialogueTrigger != null)
                {
                    m_entryDialogueTrigger.gameObject.SetActive(false);
                }
                if (m_retryDialogueTrigger != null)
                {
                    m_retryDialogueTrigger.gameObject.SetActive(false);
                }

                // Boss interactions and cameras were already switched off above; the coroutine
                // repeats that one frame later and then cuts to the player camera.
                StartCoroutine(DisableBossCamsEnablePlayerCam());
                if (m_treasuryDoorOpenTrigger != null)
                {
                    m_treasuryDoorOpenTrigger.Trigger(null, gameObject);
                }
            }
            else
            {
                // Resets to stage 0 and flags the queue for reload; because the index is 0, no
                // blocks are locked.
                SetPuzzleStage(0);

                if(m_hasDiedToGoregutter)
                {
                    if(m_entryDialogueTrigger != null)
                    {
                        m_entryDialogueTrigger.gameObject.SetActive(false);
                    }

                    if (m_retryDialogueTrigger != null)
                    {
                        m_retryDialogueTrigger.gameObject.SetActive(true);
                        m_retryDialogueTrigger.ResetTriggerCount();
                        m_retryDialogueTrigger.ResetTriggerHistory();
                    }
                }
                else
                {
                    if (m_entryDialogueTrigger != null)
                    {
                        m_entryDialogueTrigger.gameObject.SetActive(true);
                        m_entryDialogueTrigger.ResetTriggerCount();
                        m_entryDialogueTrigger.ResetTriggerHistory();
                    }

                    if (m_retryDialogueTrigger != null)
                    {
                        m_retryDialogueTrigger.gameObject.SetActive(false);
                    }
                }
            }
        }

        IEnumerator DisableBossCamsEnablePlayerCam()
        {
            // Waits one frame before switching off the boss objects and cutting to the player
            // camera with a zero-length blend.
            yield return null;
            if (m_bossInteractions != null)
            {
                m_bossInteractions.SetInteractionsActive(false);
                m_bossInteractions.gameObject.SetActive(false);
                m_bossInteractions.enabled = false;
            }
            if (m_bossCams != null)
            {
                m_bossCams.SetAllCamerasEnabled(false);
                m_bossCams.gameObject.SetActive(false);
            }
            DragonCameraEvents.TransitionToPlayerCamera(new CinemachineBlendDefinition(CinemachineBlendDefinition.Style.Cut, 0f));
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (DragonGlobalAccessor.DragonGame != null)
            {
                DragonGlobalAccessor.DragonGame.OnGameOverRetry -= OnGameOverRetry;
            }
        }

        public void DropBlock()
        {
            if (reloadBlocks)
            {
                ReloadBlocks();
            }

            // An empty queue makes the call do nothing, so after two drops further calls wait for
            // the next stage change or enable.
            if (m_movableBlockQueue.Count != 0)
            {
                MovableBlock block = m_movableBlockQueue.Dequeue();
                block.SetActiveBaseObject(true);
            }
        }

        public void IncrementPuzzleStage()
        {
            SetPuzzleStage(m_puzzleStage + 1);
        }

        private void SetPuzzleStage(int index)
        {
            // The stage is clamped to the last full pair. With 6 blocks the highest stage is 6/2-1
            // = 2, and fewer than 4 blocks pin it at 0.
            m_puzzleStage = Mathf.Clamp(index, 0, Mathf.Max(0, m_movableBlocks.Count / 2 - 1));
            reloadBlocks = true;

            // Moving to a non-zero stage locks the pair of the previous stage. For example, going
            // from stage 0 to 1 locks blocks 0 and 1, and the next DropBlock queues blocks 2 and
            // 3. The check uses the requested index rather than the clamped stage, so asking past
            // the last stage locks that stage's previous pair again.
            if (index != 0)
            {
                m_movableBlocks[(m_puzzleStage - 1) * 2].Locked = true;
                m_movableBlocks[(m_puzzleStage - 1) * 2 + 1].Locked = true;
            }
        }

        public void SmashExistingBlocks()
        {
            // Breaks the current stage's pair; at stage 1 that is blocks 2 and 3.
            int index = m_puzzleStage * 2;
            m_movableBlocks[index].BreakBlock();
            m_movableBlocks[index + 1].BreakBlock();
        }

        void ReloadBlocks()
        {
            // Clearing first drops any block left over from the previous stage, so only the
            // current pair can be dropped.
            reloadBlocks = false;
            m_movableBlockQueue.Clear();
            m_movableBlockQueue.Enqueue(m_movableBlocks[m_puzzleStage * 2 + 0]);
            m_movableBlockQueue.Enqueue(m_movableBlocks[m_puzzleStage * 2 + 1]);
        }

        void OnGameOverRetry()
        {
            m_hasDiedToGoregutter = true;

            if (m_pillars != null)
            {
                for (int i = 0; i < m_pillars.Length; i++)
                {
                    if (m_pillars[i] != null)
                    {
                        m_pillars[i].ResetOnGameOver();
                    }
                }
            }

            if (m_spikes != null)
            {
                for (int i = 0; i < m_spikes.Length; i++)
                {
                    if (m_spikes[i] != null)
                    {
                        m_spikes[i].ResetOnGameOver();
                        // Spikes are extended again after their reset, while pillars and statues
                        // are only reset.
                        m_spikes[i].Extend(false);
                    }
                }
            }

            if (m_statues != null)
            {
                for (int i = 0; i < m_statues.Length; i++)
                {
                    if (m_statues[i] != null)
                    {
                        m_statues[i].ResetOnGameOver();
                    }
                }
            }
        }
    }
}
