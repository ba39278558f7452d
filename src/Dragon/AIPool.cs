/*
 * Pools spawnable objects keyed by the SpawnableType enum, on top of the shared dynamic generic
 * pool base. Each AIPoolCollection registers itself with the AIPool singleton when it wakes, so
 * the pool instance must already exist by then. Whenever the game reports that a scene change has
 * reached its idle loading screen, the pool calls CleanPool on itself, so pooled instances are
 * cleaned between scenes rather than carried over.
 */
using System;
using UnityEngine;

namespace Sellaren.Dragon
{
	[Serializable]
	public class AIPool : DynamicGenericObjectPool<AIPool, AIPool.SpawnableType, BaseObject, AIPoolCollection, AIPoolObject>
	{
		/// <summary>
		/// Members take implicit values from 0 in declaration order, and Unity serializes enum
		/// fields by their integer value. Inserting, removing or reordering a member therefore
		/// shifts every later value and changes what already-serialized data points at. Adding new
		/// members after the last one leaves existing values untouched.
		/// </summary>
		public enum SpawnableType
		{
			BoarVariantA,
			BoarVariantB,
			BoarVariantC,
			YakVariantA,
			YakVariantB,
			YakVariantC,
			LeechVariantA,
			LeechVariantB,
			LeechVariantC,
			SheepVariantA,
			SheepVariantB,
			SheepVariantC,
			HunterA,
			HunterB,
			HunterC,
			AmbusherA,
			AmbusherB,
			AmbusherC,
			StrikerA,
			StrikerB,
			StrikerC,
			NadderVariantA,
			NadderVariantB,
			NadderVariantC,
			SkrillVariantA,
			SkrillVariantB,
			SkrillVariantC,
			HobgobblerVariantA,
			HobgobblerVariantB,
			HobgobblerVariantC,
			HotBurpleBoss,
			StormcutterBoss,
			CrimsonGoregutterBoss,
			TurretA,
			TurretB,
			TurretC,
			GasGrenadeA,
			GasGrenadeB,
			GasGrenadeC,
			CaltropGrenadeA,
			CaltropGrenadeB,
			CaltropGrenadeC,
			Caltrop,
			NadderCaged,
			Eir_Old,
			SkrillCagedA,
			HobGobblerCaged,
			GoregutterGrenade,
			HobGobblerPoisonPuddle,
			HobGobblerGrenade,
			AssassinA,
			AssassinB,
			AssassinC,
			ChampionA_Ice,
			ChampionB_Ice,
			ChampionC_Ice,
			TerribleTerror,
			TerribleTerrorCaged,
			Toothless,
			Hiccup,
			Astrid,
			Gobber,
			Stormfly,
			DialogueDummy,
			SkrillCagedB,
			SkrillCagedC,
			SkrillCagedD,
			FireGrenadeA,
			FireGrenadeB,
			FireGrenadeC,
			IceGrenadeA,
			IceGrenadeB,
			IceGrenadeC,
			ElectricityGrenadeA,
			ElectricityGrenadeB,
			ElectricityGrenadeC,
			SmokeGrenadeA,
			SmokeGrenadeB,
			SmokeGrenadeC,
			RockGrenadeA,
			RockGrenadeB,
			RockGrenadeC,
			Eir_A1,
			Eir_A2,
			Eir_A3,
			Eir_B1,
			Eir_B2,
			Eir_B3,
			Eir_C1,
			Eir_C2,
			Eir_C3,
			Hotburple_Friendly,
			Skrill_Friendly,
			Hobgobbler_Friendly,
			ChampionA_Fire,
			ChampionB_Fire,
			ChampionC_Fire,
			ChampionA_Electric,
			ChampionB_Electric,
			ChampionC_Electric,
			Ambusher_EggHolder,
			Stormcutter_Dialogue,
			Goregutter_Dialogue,
			Astrid_NotShop,
			Hotburple_Friendly_Sick,
			Ambusher_EggGrabber,
			Hunter_Meldoy,
			Stormcutter_Friendly,
			Baby_Patch_N,
			DialogueReserved9,
			DialogueReserved10,
			Astrid_Hold_The_Door,
			Astrid_Care,
			Villager_Female01,
			Villager_Female02,
			Villager_Male01,
			Villager_Male02,
			Scribbler_Bounding,
			BabyPatch_Bounding,
			FallingPuzzleBoxNormal,
			FallingPuzzleBoxFire,
			FallingPuzzleBoxIce,
			FallingPuzzleBoxElectric,
			Grump,
			Goregutter_Magma_Puddle,
			Final_Eir,
			Villager_Hammer_Wall,
			Villager_Hammer_Floor,
			Villager_Axe_Tree,
			Burning_Sheep,
			Villager_Axe_Floor,
			Villager_Sit,
			Villager_Lean,
			Nadder_Friendly,
			NadderCagedB,
			NadderCagedC,
			HobgobblerAirstrike,
			

			/* BEGIN_AI_ENTRIES */
			HobGobblerFireGrenade,
			TurretGrenade,
			Hiccup_Guide,
			/* END_AI_ENTRIES */
		}
		
		protected override void Awake()
		{
			base.Awake();
			// Removing the handler before adding it keeps exactly one subscription even if Awake
			// runs again for this instance.
			DragonGlobalAccessor.DragonGame.OnGameSceneChangedLoadingScreenIdle -= OnGameSceneChangeLoadingIdle;
			DragonGlobalAccessor.DragonGame.OnGameSceneChangedLoadingScreenIdle += OnGameSceneChangeLoadingIdle;
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			// Unsubscribing here stops the game's event from holding a reference to a destroyed
			// pool and calling into it.
			DragonGlobalAccessor.DragonGame.OnGameSceneChangedLoadingScreenIdle -= OnGameSceneChangeLoadingIdle;
		}
		
		void OnGameSceneChangeLoadingIdle()
		{
			// Runs on every scene change once the loading screen is idle, emptying the pool of
			// instances from the previous scene.
			CleanPool();
		}

	}

	[Serializable]
	public class AIPoolObject : GenericPoolObject<BaseObject, AIPool.SpawnableType> { }
	
	public class AIPoolCollection : DynamicGenericObjectPoolCollection<BaseObject, AIPool.SpawnableType, AIPoolObject>
	{
		protected override void Awake()
		{
			base.Awake();
			// Depends on the AIPool singleton already existing when a collection wakes.
			AIPool.Instance.RegisterCollection(this);
		}
	}
}
