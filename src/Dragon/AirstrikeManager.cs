/*
 * Runs the airstrike cooldown and spawns airstrikes in response to AirstrikeEvents, which it
 * subscribes to in Awake. Beginning an airstrike stores the chosen prefab, blocks player switching
 * and pushes the cooldown value up. Triggering reuses or instantiates one instance per prefab and
 * activates it at the exploration player's position. Finishing restarts the cooldown and allows
 * switching again.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Sellaren.Dragon
{
public class AirstrikeManager : MonoBehaviour
{
	[SerializeField] FloatVariable m_cooldownTimer;
	[SerializeField] PlayerInventoryAsset m_playerInventory;

	[SerializeField] float m_cooldownTime = 120f;

	bool					m_airstrikeIsActive;
	Transform				m_airstrikesSceneObject;
	DragonGame				m_game;
	/// <summary>
	/// Maps each airstrike prefab to its one spawned instance, so repeat triggers reuse it.
	/// </summary>
	Dictionary<Airstrike,Airstrike>		m_airstrikePool = new Dictionary<Airstrike,Airstrike>();
	Airstrike				m_airstrikeToTrigger;

	void Awake()
	{
        AirstrikeEvents.OnAirstrikeBegin += OnAirstrikeBegin;
        AirstrikeEvents.OnTriggerAirstrike += TriggerAirstrike;
        AirstrikeEvents.OnAirstrikeFinished += AirstrikeFinished;
        AirstrikeEvents.OnAirstrikeStopBeingAfraid += EnablePlayerSwitch;

        m_game = GetComponent<DragonGame>();

		UnityEngine.SceneManagement.SceneManager.sceneUnloaded	+= OnSceneUnloaded;
	}

	void OnSceneUnloaded( UnityEngine.SceneManagement.Scene arg0 )
	{
		m_airstrikePool.Clear();
	}

    public void UpdateInternal(float deltaTime)
	{
		// The cooldown is frozen while an airstrike is active.
		if( m_airstrikeIsActive )
		{
			return;
		}

		if( m_cooldownTimer.Value > 0f )
		{
			m_cooldownTimer.Value -= Time.deltaTime;
			// Clamps overshoot: for example, 0.01 left minus a 0.016 frame step gives 0 rather
			// than -0.006.
			if( m_cooldownTimer.Value < 0f )
			{
				m_cooldownTimer.Value = 0f;
			}
		}
	}

	void OnAirstrikeBegin( Airstrike airstrike )
	{
	    m_airstrikeToTrigger = airstrike;
	    
		// Prevent the player from switching out of explorer
        DragonGlobalAccessor.DragonInputManager.canSwitchPlayer = false;
	    m_cooldownTimer.Value = 600; //Make sure the HUD timer is greyed out
    }

    void TriggerAirstrike()
    {
		Airstrike airstrike;
		// Needs OnAirstrikeBegin to have stored a prefab first, since the lookup key cannot be
		// null.
		if( !m_airstrikePool.TryGetValue( m_airstrikeToTrigger, out airstrike ) )
		{
			airstrike = Instantiate( m_airstrikeToTrigger );
			if( m_airstrikesSceneObject == null )
			{
				m_airstrikesSceneObject		= new GameObject( "Airstrikes" ).transform;
			}

			airstrike.transform.SetParent( m_airstrikesSceneObject );
			m_airstrikePool.Add( m_airstrikeToTrigger, airstrike );
		}

		airstrike.Activate( m_game.GetCurrentExplorationPlayer().transform.position );

		m_airstrikeIsActive = true;
    }

    public void AirstrikeFinished()
    {
		m_airstrikeIsActive = false;

		// Start the Timer back up again
		m_cooldownTimer.Value = m_cooldownTime;
		EnablePlayerSwitch();
	}

    void EnablePlayerSwitch()
    {
        DragonGlobalAccessor.DragonInputManager.canSwitchPlayer = true;
    }
	
	public float MaxAirstrikeCooldown()
	{
		return m_cooldownTime;
	}
}
}
