/*
 * Switches to a configured combat music event when the game reports combat starting, and back to
 * the previously playing event a set delay after combat ends, posting changes through MusicEvents
 * and reading the current event from MusicSystemController. Boss region enter and exit events
 * adjust a counter, and while it is above zero combat start and end are ignored. The counter
 * setter restores or resumes music as it reaches 1 or 0, Update runs the turn-off delay, and the
 * time since EnemyCallOut was last called is tracked each frame.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
  public class MusicCombatController : BaseObject
  {
    [SerializeField]
    private float m_delayUntilTurnOffCombatMusic = 3.0f;
    [SerializeField]
    private string m_combatMusic = null;

    private float m_timePassedUntilTurnOffCombatMusic = 0.0f;
    private bool m_turningOffCombatMusic = false;

    /// <summary>
    /// Music event playing when combat music took over; 0 means none is recorded and nothing will
    /// be restored.
    /// </summary>
    private int m_musicBeforeCombatEventID = 0;
    private int m_combatMusicEventID = 0;
    private bool m_hasValidAudioEvent = false;

    /// <summary>
    /// Number of boss regions entered and not yet left.
    /// </summary>
    private int m_lock = 0;

    private static MusicCombatController _instance = null;
    public static MusicCombatController Instance
    {
      get
      {
        if ( _instance == null )
        {
          _instance = FindObjectOfType<MusicCombatController>();
        }
        return _instance;
      }
    }

    public int BossRegionLock
    {
      get { return m_lock; }
      set
      {
        m_lock = value;

        // Reaching 1 covers both entering a first region and leaving a nested one; a recorded
        // pre-combat event is restored and any pending turn-off cancelled.
        if ( m_lock == 1 )
        {
          /// Switch back to no combat music
          if ( m_musicBeforeCombatEventID != 0 )
          {
            MusicEvents.PlayMusicEvent( m_musicBeforeCombatEventID );
            m_turningOffCombatMusic = false;
            m_timePassedUntilTurnOffCombatMusic = 0.0f;
          }

          m_musicBeforeCombatEventID = 0;
        }
        // Back at 0 while combat is still running, the event now playing is recorded and combat
        // music resumes; entering and leaving one region during combat restores at 0 to 1 and
        // resumes at 1 to 0.
        if ( m_lock == 0 && m_hasValidAudioEvent && DragonGlobalAccessor.DragonGame.CurrentCombatState == CombatState.InCombat )
        {
          /// Switch to combat music
          m_musicBeforeCombatEventID = MusicSystemController.Instance.CurrentMusicEvent;
          MusicEvents.PlayMusicEvent( m_combatMusicEventID );
        }
      }
    }

    private float m_timeSinceEnemyCalledOut = 0.0f;
    public float TimeSinceEnemyCalledOut
    {
      get { return m_timeSinceEnemyCalledOut; }
    }

    protected override void OnEnable()
    {
      base.OnEnable();

      // The event name is resolved to a Fabric ID once here; an empty name disables every combat
      // switch.
      m_hasValidAudioEvent = !string.IsNullOrEmpty( m_combatMusic );
      if ( m_hasValidAudioEvent )
      {
        m_combatMusicEventID = Fabric.EventManager.GetIDFromEventName( m_combatMusic );
      }

      DragonGame game = DragonGlobalAccessor.DragonGame;
      if ( game != null )
      {
        // Removing before adding keeps handlers from being registered twice when the component is
        // enabled again.
        DragonGlobalAccessor.DragonGame.OnCombatStart -= OnCombatStart;
        DragonGlobalAccessor.DragonGame.OnCombatEnd -= OnCombatEnd;
        DragonGlobalAccessor.DragonGame.OnCombatStart += OnCombatStart;
        DragonGlobalAccessor.DragonGame.OnCombatEnd += OnCombatEnd;

        RegionEvents.OnEnterBossRegion -= IncreaseBossRegionLock;
        RegionEvents.OnExitBossRegion -= DecreaseBossRegionLock;
        RegionEvents.OnEnterBossRegion += IncreaseBossRegionLock;
        RegionEvents.OnExitBossRegion += DecreaseBossRegionLock;
      }
      else
      {
        Debug.LogError( "Could not find DragonGame" );
      }

      _instance = this;
    }

    public void EnemyCallOut()
    {
      m_timeSinceEnemyCalledOut = 0.0f;
    }

    protected override void OnDestroy()
    {
      if ( DragonGlobalAccessor.DragonGame != null )
      {
        DragonGlobalAccessor.DragonGame.OnCombatStart -= OnCombatStart;
        DragonGlobalAccessor.DragonGame.OnCombatEnd -= OnCombatEnd;

        RegionEvents.OnEnterBossRegion -= IncreaseBossRegionLock;
        RegionEvents.OnExitBossRegion -= DecreaseBossRegionLock;
      }
    }

    private void Update()
    {
      m_timeSinceEnemyCalledOut += Time.deltaTime;

      if ( m_turningOffCombatMusic )
      {
        m_timePassedUntilTurnOffCombatMusic += Time.deltaTime;
        // With the default 3 seconds, combat ending at t=10 restores the earlier music on the
        // first frame at or after t=13, unless OnCombatStart clears the flag first.
        if ( m_timePassedUntilTurnOffCombatMusic >= m_delayUntilTurnOffCombatMusic )
        {
          TurnOffCombatMusic();
        }
      }
    }

    private void OnCombatStart()
    {
      if ( BossRegionLock == 0 && m_hasValidAudioEvent )
      {
        // When combat music is still current, as when combat restarts during the turn-off delay,
        // the pending turn-off is cancelled instead of replaying it.
        if ( m_combatMusicEventID != MusicSystemController.Instance.CurrentMusicEvent )
        {
          m_musicBeforeCombatEventID = MusicSystemController.Instance.CurrentMusicEvent;
          MusicEvents.PlayMusicEvent( m_combatMusicEventID );
        }
        else
        {
          m_turningOffCombatMusic = false;
          m_timePassedUntilTurnOffCombatMusic = 0.0f;
        }
      }
    }

    private void OnCombatEnd()
    {
      if ( BossRegionLock == 0 && m_hasValidAudioEvent )
      {
        if ( m_musicBeforeCombatEventID != 0 )
        {
          m_turningOffCombatMusic = true;
          m_timePassedUntilTurnOffCombatMusic = 0.0f;
        }
      }
    }

    public void TurnOffCombatMusic()
    {
      // Restores only while combat music is still the current event; the fields below are cleared
      // in every case.
      if ( m_combatMusicEventID == MusicSystemController.Instance.CurrentMusicEvent && m_musicBeforeCombatEventID != 0 )
      {
        MusicEvents.PlayMusicEvent( m_musicBeforeCombatEventID );
        Fabric.EventManager.Instance.PostEvent( "mus/combat/combatend001", Fabric.EventAction.PlaySound );
      }

      m_musicBeforeCombatEventID = 0;
      m_turningOffCombatMusic = false;
      m_timePassedUntilTurnOffCombatMusic = 0.0f;
    }

    private void IncreaseBossRegionLock()
    {
      ++BossRegionLock;
    }

    private void DecreaseBossRegionLock()
    {
      --BossRegionLock;
    }

  }
}
