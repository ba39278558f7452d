/*
 * Prepares the Goregutter boss room each time it is enabled, choosing between a full boss fight
 * and a pass-through once the boss objective is recorded as completed. For a fight it enables the
 * boss managers, picks the first-time or retry dialogue, and resets the blocks, plates and
 * statues. For a pass-through it turns those managers off, raises the path and completes the
 * statues. A game-over event marks the player as beaten, so the next fight setup uses the retry
 * dialogue.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Sellaren.Dragon
{
public class GoregutterResetter : MonoBehaviour
{
    [Header("Managers and dialogues")]
    [SerializeField]
    private BossRoomCameras m_bossCams = null;
    [SerializeField]
    private GoregutterPlayerFollowCam m_followCam = null;
    [SerializeField]
    private BossRoomInteractions m_bossInteractions = null;
    [SerializeField]
    private EventTrigger m_initialDialogueTrigger = null;
    [SerializeField]
    private EventTrigger m_retryDialogueTrigger = null;
    [SerializeField]
    private AISpawner m_bossSpawner = null;

    [Header("Puzzles")]
    [SerializeField]
    private Sellaren.Dragon.MovableBlock m_controlBlock = null;
    [SerializeField]
    private Sellaren.Dragon.PuzzlePressurePlateBlock m_initialPlate = null;
    [SerializeField]
    private Sellaren.Dragon.PuzzlePressurePlateBlock[] m_otherPlates = null;
    [SerializeField]
    private Sellaren.Dragon.ElectricStatue[] m_statues = null;
    [SerializeField]
    private TimedEventWrapper m_raisePath = null;

    /// <summary>
    /// Set by the game-over event and read during the next fight setup; apart from Start, nothing
    /// here clears it.
    /// </summary>
    private bool m_hasBeenDefeatedByGoregutter;

    private void Start()
    {
        m_hasBeenDefeatedByGoregutter = false;
    }

    private void OnGameOverStart()
    {
        m_hasBeenDefeatedByGoregutter = true;
    }

    private void OnDestroy()
    {
	    if ( DragonGlobalAccessor.DragonGame == null )
		    return;

        DragonGlobalAccessor.DragonGame.OnGameOverStart -= OnGameOverStart;
    }

    private void OnDisable()
    {
	    if ( DragonGlobalAccessor.DragonGame == null )
		    return;

        DragonGlobalAccessor.DragonGame.OnGameOverStart -= OnGameOverStart;
    }

    private void OnEnable()
    {
	    if ( DragonGlobalAccessor.DragonGame != null )
	    {
		    // Removing before adding keeps at most one subscription from this component, even when
		    // enabled repeatedly.
		    DragonGlobalAccessor.DragonGame.OnGameOverStart -= OnGameOverStart;
		    DragonGlobalAccessor.DragonGame.OnGameOverStart += OnGameOverStart;
	    }

	    PlayerProgress playerProgress = DragonGlobalAccessor.PlayerProgress;
	    // Relies on the order of the objective enum: any recorded objective at or after the first
	    // dungeon boss counts as beaten. A missing progress object counts as not beaten.
	    bool defeatedGoregutter = playerProgress != null && playerProgress.GetLastObjectiveCompleted() >= PlayerProgress.ObjectiveCompleted.BloodBriarDungeonBoss1;
		if (defeatedGoregutter )
            SetupPassThrough();
        else
            SetupBossFight();
    }

    private void SetupBossFight()
    {
        m_bossInteractions.gameObject.SetActive(true);
        m_bossCams.gameObject.SetActive(true);
        m_followCam.gameObject.SetActive(true);
        m_bossSpawner.gameObject.SetActive(true);

        // After a game over the retry dialogue is armed and the initial one hidden; otherwise the
        // reverse.
        if (m_hasBeenDefeatedByGoregutter)
            EnableDialogues(m_retryDialogueTrigger,m_initialDialogueTrigger);
        else
            EnableDialogues(m_initialDialogueTrigger, m_retryDialogueTrigger);

        if (m_controlBlock != null)
        {
            m_controlBlock.gameObject.SetActive(true);
            m_controlBlock.ResetOnGameOver();
        }
            

        for (int i = 0; i < m_otherPlates.Length; i++)
        {
            if (m_otherPlates[i] != null)
                m_otherPlates[i].ResetOnGameOver();
        }

        if (m_initialPlate != null)
            m_initialPlate.ForcePuzzleState(PuzzleBase.PuzzleState.PuzzleComplete);

        for (int i = 0; i < m_statues.Length; i++)
        {
            if (m_statues[i] != null)
                m_statues[i].ResetOnGameOver();
        }
    }

    private void SetupPassThrough()
    {
        m_bossInteractions.gameObject.SetActive(false);
        // The child interactions are deactivated as well, and the coroutine switches the parent
        // off once more a frame later.
        m_bossInteractions.SetInteractionsActive(false);
        StartCoroutine(DelayedDisableInteractions());

        m_bossCams.gameObject.SetActive(false);
        m_bossCams.SetAllCamerasEnabled(false);

        m_followCam.gameObject.SetActive(false);

        m_bossSpawner.gameObject.SetActive(false);
        m_initialDialogueTrigger.gameObject.SetActive(false);
        m_retryDialogueTrigger.gameObject.SetActive(false);
        m_controlBlock.gameObject.SetActive(false);

        // Fires the path-raising event with no collider and this object as the sender.
        m_raisePath.Trigger(null, this.gameObject);

        for (int i = 0; i < m_statues.Length; i++)
        {
            if (m_statues[i] != null)
                m_statues[i].ForcePuzzleState(PuzzleBase.PuzzleState.PuzzleComplete);
        }
    }

    private IEnumerator DelayedDisableInteractions()
    {
        yield return null;
        m_bossInteractions.gameObject.SetActive(false);
    }

    private void EnableDialogues(EventTrigger enable, EventTrigger disable)
    {
        disable.gameObject.SetActive(false);

        enable.gameObject.SetActive(true);
        // One trigger is allowed and the history is cleared, so the chosen dialogue can fire once
        // more even if it fired before.
        enable.SetTriggerCount(1);
        enable.ResetTriggerHistory();
    }
}
}
