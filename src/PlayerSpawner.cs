/*
 * Spawns the player through the game: Awake registers this spawner and OnDestroy unregisters it,
 * while AllowPlayerSpawn after a delay, or a trigger at once, calls Spawn, which plays the spawn
 * effects and raises OnSpawn only when the game returns a player.
 */
using System.Collections;
using UnityEngine;

namespace Sellaren
{

	public class PlayerSpawner : Spawner
	{
		public delegate void SpawnHandler(Pawn pawn);
		public event SpawnHandler OnSpawn;

		public float delay = 1;
		[SerializeField]
		private float m_spawnBeamVFXHeightOffset = 20f;

		protected override void Awake()
		{
			base.Awake();
			  GlobalAccessor.Game.RegisterSpawner(this);
		}

		/// <summary>
		/// A negative delay starts no countdown, so the player is not spawned from here.
		/// </summary>
		public void AllowPlayerSpawn()
		{
			// Spawn the player at a specific delay
			if (delay >= 0)
				StartCoroutine(StartSpawnCountdown(delay));
		}

		IEnumerator StartSpawnCountdown(float delay)
		{
			yield return new WaitForSeconds(delay);
			Spawn();
		}

		public override void Trigger(Collider collider, GameObject sender)
		{
			Spawn();
		}

		public void Spawn()
		{
			PlayerPawn player = GlobalAccessor.Game.SpawnPlayer(this);
			if(player != null)
			{
				ActivateVFX(player.transform.position);

				if (OnSpawn != null)
				{
					OnSpawn(player);
				}
			}
		}

		protected override void CreateSpawnBeamVFX(Vector3 spawnPosition)
		{
			// Lifts the beam effect by the offset, 20 units by default, above the given position.
			base.CreateSpawnBeamVFX(spawnPosition + Vector3.up * m_spawnBeamVFXHeightOffset);
		}

		protected override void OnDestroy()
		{
			GlobalAccessor.Game.UnregisterSpawner(this);
			base.OnDestroy();
		}
	}
}
