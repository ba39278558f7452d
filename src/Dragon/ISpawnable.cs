/*
 * Contract for objects a spawner places, with hooks around spawning and despawning, region
 * affiliation and a respawn event.
 */
namespace Sellaren.Dragon
{
	public interface ISpawnable
	{
		event AISpawner.OnCanRespawnHandler OnCanRespawn;

		void OnBeforeSpawn(SpawnProfileEntry profileEntry);

		void OnSpawn(SpawnProfileEntry profileEntry);

		void OnDespawn();

		BaseObject GetBaseObject();

		void Affiliate(Region region);
	}
}
