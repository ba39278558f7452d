namespace Sellaren.Dragon
{
	public interface ISpawnable
	{
		event AISpawner.OnCanRespawnHandler OnCanRespawn;

		void OnSpawn(SpawnProfileEntry profileEntry);

		void OnDespawn();

		BaseObject GetBaseObject();

		void Affiliate(Region region);
	}
}
