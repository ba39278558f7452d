/*
 * When triggered, kills or despawns the Pawn that owns the colliding object, depending on the
 * serialized flag.
 */
using UnityEngine;
using System;

namespace Sellaren
{
	/// <summary>
	/// Dies or Despawns objects when they collide with it
	/// </summary>
	[RequireComponent( typeof( EventTrigger ) )]
	public class DeathBoxEvent : TriggerEvent
	{
		[SerializeField]
		[Tooltip( "Despawn instead of dying" )]
		private bool m_deSpawn;

		[SerializeField]
		[MinMaxLimit(0, 5)]
		private MinMax m_deSpawnDelay = new MinMax(0f, 2f);

		public override void Trigger( Collider collider, GameObject sender )
		{
			// GetComponentInParent checks the collider's own object and then its ancestors, so
			// colliders on child objects of a Pawn also count.
			Pawn pawnPlayer = collider.gameObject.GetComponentInParent<Pawn>();

			if ( m_deSpawn )
			{
				if ( pawnPlayer != null && !pawnPlayer.isDeSpawning )
				{
					// Pawns already despawning are skipped; otherwise the delay is drawn at random
					// between the serialized min and max.
					StartCoroutine( pawnPlayer.DelayedDeSpawn( UnityEngine.Random.Range( m_deSpawnDelay.min, m_deSpawnDelay.max) ) );
				}
			}
			else
			{
				if ( pawnPlayer != null )
				{
					pawnPlayer.Hurt( 1000.0f, true, null );
				}
			}
		}
	}
}
