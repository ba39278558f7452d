using UnityEngine;
using Fabric;

namespace Sellaren
{
  /// <summary>
  /// Will manage the state of the music system in the game.
  /// </summary>
  public class MusicSystemController : MonoBehaviour
  {
    private bool m_musicIsPlaying = false;
    private int m_musicCurrentEvent = 0;
    /// <summary>
    /// Returns -1 while stopped, so that a stored ID of 0 is not mistaken for a playing track.
    /// </summary>
    public int CurrentMusicEvent
    {
      get
      {
        return m_musicIsPlaying ? m_musicCurrentEvent : -1;
      }
    }
    private static MusicSystemController _instance = null;
    public static MusicSystemController Instance
    {
      get
      {
        if ( _instance == null )
        {
          _instance = FindObjectOfType<MusicSystemController>();
        }
        return _instance;
      }
    }

    /// <summary>
    /// Initializes this instance.
    /// </summary>
    private void Awake()
    {
      /// Music
      MusicEvents.OnPlayMusic += PlayMusicEvent;
      // Music requests arrive only through these events, so handlers are registered as soon as the
      // object loads.
      MusicEvents.OnStopMusic += StopMusicEvent;
      MusicEvents.OnResetMusic += ResetMusic;
      MusicEvents.OnSwitchMusicComponent += SwitchMusicComponent;

      /// Assign this instance to the static instance
      _instance = this;
    }

    /// <summary>
    /// Plays the music event.
    /// </summary>
    /// <param name="musEventToPlay">The mus event to play.</param>
    private void PlayMusicEvent( int musEventToPlay )
    {
      /// First check if music is already playing
      if ( m_musicIsPlaying )
      {
        /// Then check if we are trying to play a different track to whats already playing
        if ( musEventToPlay != m_musicCurrentEvent )
        {
          /// If so, change the track
          ChangeMusicEvent( musEventToPlay );
        }

        /// We always want to play a track if its stopped
      }
      else
      {
        Fabric.EventManager.Instance.PostEvent( musEventToPlay, EventAction.PlaySound );
        m_musicCurrentEvent = musEventToPlay;
        m_musicIsPlaying = true;
      }
    }

    private void ResetMusic()
    {
      // Stops whatever was tracked as current, then marks nothing as playing.
      Fabric.EventManager.Instance.PostEvent( m_musicCurrentEvent, EventAction.StopSound );
      m_musicCurrentEvent = 0;
      m_musicIsPlaying = false;
    }

    /// <summary>
    /// Stops the music event.
    /// </summary>
    /// <param name="musicEventToStop">The music event to stop.</param>
    private void StopMusicEvent( int musicEventToStop )
    {
      // Stops the given ID and clears the tracked state even when that ID is not the current
      // track.
      Fabric.EventManager.Instance.PostEvent( musicEventToStop, EventAction.StopSound );
      m_musicCurrentEvent = 0;
      m_musicIsPlaying = false;
    }

    /// <summary>
    /// Changes the music event to the one specified
    /// </summary>
    /// <param name="musicTrackToChangeTo">Music track to change to.</param>
    private void ChangeMusicEvent( int musicTrackToChangeTo )
    {
      /// Stop the old event, start the new one!
      Fabric.EventManager.Instance.PostEvent( m_musicCurrentEvent, EventAction.StopSound );
      // The old track is stopped before the new one starts. The playing flag stays true.
      Fabric.EventManager.Instance.PostEvent( musicTrackToChangeTo, EventAction.PlaySound );
      m_musicCurrentEvent = musicTrackToChangeTo;
    }

    private void SwitchMusicComponent( int musicEventToPlay, string musicComponentToSwitchTo )
    {
      // Only switches a component inside the event. The tracked current event is not changed.
      Fabric.EventManager.Instance.PostEvent( musicEventToPlay, EventAction.MusicSwitch, musicComponentToSwitchTo );
    }
  }
}
