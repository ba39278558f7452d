/*
 * Keeps a stack of audio mixer snapshots, applies reverb parameters and per-category volumes to
 * one AudioMixer, and exposes itself through a lazily found static instance. Awake subscribes
 * PushMixerSnapshot, PopMixerSnapshot and OnSetVolume to MixerEvents, then transitions to the
 * default snapshot so that it sits at the bottom of the stack. Push and pop keep m_currentSnapshot
 * equal to the snapshot last transitioned to, and a pop re-applies whatever lies beneath the
 * removed top. Reverb values arrive through a listener on the reverb settings variable, and every
 * mixer parameter is written by its exposed name with AudioMixer.SetFloat.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;


namespace Sellaren
{
  /// <summary>
  /// Manager class for the audio mixer
  /// </summary>
  public class AudioMixerManager : MonoBehaviour
  {
    /// <summary>
    /// Snapshots in push order, with the active one on top; PushMixerSnapshot refuses a push equal
    /// to the current top.
    /// </summary>
    private Stack<AudioMixerSnapshot> m_snapshotStack = new Stack<AudioMixerSnapshot>();
    [SerializeField]
    private AudioMixer m_audioMixer;
    [HeaderAttribute( "Mixer Snapshot Settings" )]
    [SerializeField]
    private AudioMixerSnapshot m_defaultSnapshot = null;
    /// <summary>
    /// Last snapshot transitioned to, compared in PushMixerSnapshot to skip a repeated push.
    /// </summary>
    private AudioMixerSnapshot m_currentSnapshot = null;


    [HeaderAttribute( "Reverb Settings" )]
    [SerializeField]
    private AudioReverbSettingsVariable m_currentReverbSettings = null;

    [HeaderAttribute( "Per-Platform Mixing" )]
    [SerializeField]
    private float m_pcMasterVolume = 0.0f;
    [SerializeField]
    private float m_xboxOneMasterVolume = 0.0f;
    [SerializeField]
    private float m_ps4MasterVolume = 0.0f;
    [SerializeField]
    private float m_switchConsoleMasterVolume = 0.0f;
    [SerializeField]
    private float m_switchHandheldMasterVolume = 0.0f;

    /// <summary>
    /// The x value is the mixer level for the lowest non-muted setting and y for the highest;
    /// OnSetVolume interpolates between them.
    /// </summary>
    [HeaderAttribute( "Volume Settings" )]
    [SerializeField]
    [MinMaxSlider(  -80.0f, 20.0f )]
    private Vector2 m_minMaxVolumeLevels;
    /// <summary>
    /// Written instead of the interpolated level when the normalised volume is approximately zero.
    /// </summary>
    [SerializeField]
    [Range( -80.0f, 20.0f )]
    private float m_muteVolume = -80.0f;

    private static AudioMixerManager _instance = null;
    /// <summary>
    /// Found by scene search on first access when not yet set; Start then assigns it directly.
    /// </summary>
    public static AudioMixerManager Instance
    {
      get
      {
        if ( _instance == null )
        {
          _instance = FindObjectOfType<AudioMixerManager>();
        }
        return _instance;
      }
    }

    private void Awake()
    {
      /// Subscribe to global events first
      MixerEvents.OnPushSnapshot += PushMixerSnapshot;
      MixerEvents.OnPopSnapshot += PopMixerSnapshot;
      MixerEvents.OnSetVolume += OnSetVolume;

      // Unscaled time keeps snapshot transitions running while Time.timeScale is zero, as during a
      // pause.
      m_audioMixer.updateMode = AudioMixerUpdateMode.UnscaledTime;

      // A zero transition time applies the default at once and makes it the bottom entry that
      // PopMixerSnapshot falls back to.
      PushMixerSnapshot( m_defaultSnapshot, 0.0f );

      /// Listen out for reverb updates
      if ( m_currentReverbSettings != null )
      {
        m_currentReverbSettings.AddListener( UpdateReverbSettings );
      }

    }

    private void Start()
    {
      // The master level is applied, and the static instance set, only when a mixer is assigned.
      DontDestroyOnLoad( gameObject );
      if ( m_audioMixer == null )
      {
        return;
      }

      m_audioMixer.SetFloat( "m_masterVolume", m_pcMasterVolume );
      _instance = this;
    }

    private void UpdateReverbSettings( AudioReverbSettings newSettings )
    {
      SetReverbSettings( newSettings );
    }


    private void SetReverbSettings( AudioReverbSettings settings )
    {
      // A null settings object leaves every reverb parameter unchanged.
      if ( settings == null )
      {
        return;
      }
      m_audioMixer.SetFloat( "m_fxRvbRoom", settings.room );
      m_audioMixer.SetFloat( "m_fxRvbRoomHF", settings.roomHF );
      m_audioMixer.SetFloat( "m_fxRvbDecayTime", settings.decayTime );
      m_audioMixer.SetFloat( "m_fxRvbDecayHF", settings.decayHF );
      m_audioMixer.SetFloat( "m_fxRvbReflections", settings.reflections );
      m_audioMixer.SetFloat( "m_fxRvbReflectDelay", settings.reflectDelay );
      m_audioMixer.SetFloat( "m_fxRvbReverb", settings.reverb );
      m_audioMixer.SetFloat( "m_fxRvbReverbDelay", settings.reverbDelay);
      m_audioMixer.SetFloat( "m_fxRvbHFRef", settings.HFRef );
      m_audioMixer.SetFloat( "m_fxRvbRoomLF", settings.roomLF );
      m_audioMixer.SetFloat( "m_fxRvbLFRef", settings.LFRef );
    }

    /// <summary>
    /// Pushes a new mixer snapshot to the snapshot stack
    /// </summary>
    /// <param name="mixSnapShot">The snapshot to add</param>
    private void PushMixerSnapshot( AudioMixerSnapshot mixSnapShot, float transTime )
    {
      /// Transition to the new snapshot
      if ( m_currentSnapshot != mixSnapShot )
      {
        m_snapshotStack.Push( mixSnapShot );
        mixSnapShot.TransitionTo( transTime );
        m_currentSnapshot = mixSnapShot;
      }
      else
      {
        Debug.LogWarning( "SND MIX - Mixer Snapshot is already " + mixSnapShot + ". Snapshot remains unchanged." );
      }
    }

    /// <summary>
    /// Removes the top-most mixer snapshot from the stack
    /// </summary>
    private void PopMixerSnapshot( float transTime )
    {
      if ( m_snapshotStack.Count > 0 )
      {
        /// Remove the top snapshot
        m_snapshotStack.Pop();


        // When the removed entry was the last one, the default snapshot is handed to
        // PushMixerSnapshot rather than leaving nothing to return to.
        if ( m_snapshotStack.Count == 0 )
        {
          Debug.LogError( "AUDIO ERROR: No more snapshots left on the stack, using default snapshot" );
          PushMixerSnapshot( m_defaultSnapshot, transTime );
          return;
        }

        // Taken off and pushed back by PushMixerSnapshot, so the stack does not hold it twice.
        AudioMixerSnapshot snapshot = m_snapshotStack.Pop();

        // For example, with default, A, B on the stack, popping removes B, then A is popped and
        // pushed again, so A becomes current with default beneath it.
        PushMixerSnapshot( snapshot, transTime );
      }
    }

    /// <summary>
    /// Sets the volume of a particular volume type
    /// </summary>
    /// <param name="volumeType">Which volume we want to set</param>
    /// <param name="normalisedValue">What to set the volume to, from 0 to 1</param>
    private void OnSetVolume( VolumeTypes volumeType, float normalisedValue )
    {
      float volume;

      /// Set to correct audio mixer default values
      if ( Mathf.Approximately( normalisedValue, 0.0f ) )
      {
        volume = m_muteVolume;
      }
      else
      {
        // Mathf.Lerp clamps the factor to 0..1, so with levels (-40, 0) a value of 0.5 gives -20
        // and 1.5 gives 0.
        volume = Mathf.Lerp( m_minMaxVolumeLevels.x, m_minMaxVolumeLevels.y, normalisedValue );
      }

      switch ( volumeType )
      {
        case VolumeTypes.Master:
          break;
        case VolumeTypes.Music:
          m_audioMixer.SetFloat( "m_musicVolume", volume );
          break;
        case VolumeTypes.SFX:
          m_audioMixer.SetFloat( "m_sfxVolume", volume );
          break;
        case VolumeTypes.VO:
          m_audioMixer.SetFloat( "m_voxVolume", volume );
          break;
      }
    }
  }
}
