/*
 * Static events announce the stages of an airstrike, and Airstrike is the base class for the
 * objects those stages drive. StartAirstrike raises the begin event, TriggerAirstrike asks
 * listeners to spawn the airstrike, and the airstrike's own AirstrikeComplete raises the finished
 * event. An Airstrike is activated at the player's position. One frame later it shows its model
 * and starts its audio, mixer snapshot and camera, then reverses those on completion.
 */
using UnityEngine;
using Cinemachine;
using System.Collections;

namespace Sellaren.Dragon
{
public static class AirstrikeEvents
{
	static System.Action<Airstrike> onAirstrikeBegin;
	static System.Action onTriggerAirstrike;
	static System.Action onAirstrikeStopBeingAfraid;
	static System.Action onAirstrikeFinished;


	public static event System.Action OnAirstrikeStopBeingAfraid
	{
		add { onAirstrikeStopBeingAfraid += value; }
		remove { onAirstrikeStopBeingAfraid -= value; }
	}
	
	public static event System.Action<Airstrike> OnAirstrikeBegin
	{
		add { onAirstrikeBegin += value; }
		remove { onAirstrikeBegin -= value; }
	}

	public static event System.Action OnTriggerAirstrike
	{
		add { onTriggerAirstrike += value; }
		remove { onTriggerAirstrike -= value; }
	}
	
	public static event System.Action OnAirstrikeFinished
	{
		add { onAirstrikeFinished += value; }
		remove { onAirstrikeFinished -= value; }
	}
	
	public static void StartAirstrike( Airstrike airstrike )
	{
		// With no subscribers nothing is raised. An Attack airstrike only begins while the current
		// exploration player is in combat; a Crate airstrike begins regardless.
		if( onAirstrikeBegin != null )
		{
			if( airstrike.Type == Airstrike.AirstrikeType.Attack )
			{
				if( DragonGlobalAccessor.DragonGame.GetCurrentExplorationPlayer().CombatState != CombatState.NotInCombat )
					onAirstrikeBegin(airstrike);
			}
			else
			{
				onAirstrikeBegin(airstrike);
			}
		}
	}

	public static void TriggerAirstrike()
	{
		if( onTriggerAirstrike != null )
			onTriggerAirstrike();
	}
	
	public static void AirstrikeFinished()
	{
		if (onAirstrikeFinished != null)
			onAirstrikeFinished();
	}

	public static void StopBeingAfraid()
	{
		if( onAirstrikeStopBeingAfraid != null )
			onAirstrikeStopBeingAfraid();
	}
}

public abstract class Airstrike : MonoBehaviour
{
	public enum AirstrikeType
	{
		Attack,
		Crate
	}

	[SerializeField] private string m_debugName;
	public string DebugName { get { return m_debugName; } }

	[SerializeField] protected GameObject m_model;

	[SerializeField] private AirstrikeType m_type;

	[SerializeField]
	private MixerEventTrigger m_snapshotTrigger;
	[SerializeField]
	private PostFabricEvent m_airStrikeMusicCue;
	[SerializeField]
	private PostFabricEvent m_airStrikeMusicLoopCue;
	[SerializeField]
	private PostFabricEvent m_airStrikeMusicEndCue;
	public abstract AirstrikeType Type
    {
        get;
    }
    
	[SerializeField] protected CinemachineVirtualCamera m_camera;
	[SerializeField] protected CinemachineBlendDefinition m_blendToCamera;
	[SerializeField] protected CinemachineBlendDefinition m_blendToPlayerCamera;

	private void Awake()
	{
		// The virtual camera starts disabled; StartAirstrike later hands it to DragonCameraEvents
		// for the blend.
		if( m_camera != null )
		{
			m_camera.enabled = false;
		}
	}

	public void Activate( Vector3 playerPosition )
	{
		transform.position = playerPosition;
		gameObject.SetActive( true );
		// The object must be active for the coroutine to run, but the model stays hidden until
		// StartAirstrike runs on the next frame.
		m_model.SetActive( false );
		StartCoroutine( DelayStart( playerPosition ) );
	}

	IEnumerator DelayStart( Vector3 playerPosition )
	{
		yield return null;
		StartAirstrike( playerPosition );
	}

	/// <summary>
	/// Subclasses override this to add their own behaviour. The music loop started here is stopped
	/// in AirstrikeComplete, and the pushed snapshot is popped there.
	/// </summary>
	protected virtual void StartAirstrike( Vector3 playerPosition )
	{
		m_model.SetActive( true );

		if (m_snapshotTrigger != null)
			m_snapshotTrigger.PushSnapshot();

		if (m_airStrikeMusicCue != null)
			m_airStrikeMusicCue.PlayEvent();

		if (m_airStrikeMusicLoopCue != null)
			m_airStrikeMusicLoopCue.PlayEvent();

		if( m_camera != null )
		{
			DragonCameraEvents.TransitionToCamera( m_camera, m_blendToCamera, true );
		}
	}
	
	public virtual void AirstrikeComplete()
	{
		gameObject.SetActive(false);
		// Raised after the object is deactivated; the method then carries on, undoing the audio
		// and camera set up at start.
		AirstrikeEvents.AirstrikeFinished();

		if (m_snapshotTrigger != null)
			m_snapshotTrigger.PopSnapshot();

		if (m_airStrikeMusicLoopCue != null)
			m_airStrikeMusicLoopCue.StopEvent();

		if (m_airStrikeMusicEndCue != null)
			m_airStrikeMusicEndCue.PlayEvent();

		if ( m_camera != null ) {
			DragonCameraEvents.TransitionToPlayerCamera(m_blendToPlayerCamera);
		}
	}
}
}
