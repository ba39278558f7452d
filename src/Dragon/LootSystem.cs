/*
 * Turns loot packages into player progress and on-screen feedback. A package comes from the active
 * scene's destructible library, from an AI key lookup, or directly from the caller.
 * ProcessLootSequence awards each entry through PlayerProgress and swaps any consumable that
 * AddItem refuses for the ore or herb resources in its ItemLibrary cost. It then switches to a
 * previously assigned loot camera, celebrates non-Normal pickups, logs the result and hands the
 * awarded package to the pickup indicator. Item enum values sit in numeric groups, so subtracting
 * a group's first value gives the index that each PlayerProgress call expects.
 */
using System.Collections.Generic;
using Cinemachine;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Sellaren.Dragon
{
public class LootSystem : Singleton<LootSystem>
{
    public enum PickupType
    {
        Normal,
        Special,
        Heart,
        SpecialForce,
        SpecialNoOptions
    }

    /// <summary>
    /// GetResourceType only returns -1, 0, 1 or 2, and it uses those values as tier slots shared by
    /// both groups regardless of their names: Ore1 (0) is tier 1, Herb1 (1) is tier 2 and Ore2 (2)
    /// is tier 3. The aliases below only add second names to existing values.
    /// </summary>
    public enum ResourceType
    {
        NULL = -1,
        Ore1,
        Herb1,
        Ore2,
        Ore3,
        Herb2,
        Herb3,
        Ore = Ore1,
        Ore_Cyan = Ore1,
        Ore_Copper = Ore2,
        Ore_Rainbow = Ore3,
        Herb_Grey = Herb1,
        Herb_Green = Herb2,
        Herb_Purple = Herb3
    }

    public enum ResourceGroupType
    {
        OreType,
        HerbType
    }

    public enum AILootLibrary
    {
        None = 0,
        AmbusherA,
        AmbusherB,
        AmbusherC,
        AssassinA,
        AssassinB,
        AssassinC,
        ChampionA,
        ChampionB,
        ChampionC,
        HunterA,
        HunterB,
        HunterC,
        StrikerA,
        StrikerB,
        StrikerC,

        //BOSSES        
        Goregutter,
        Hobgobbler,
        Hotburple,
        Leech,
        Nadder,
        Skrill,
        Stormcutter
    }

    /// <summary>
    /// Values are set by hand, not by declaration order. Each award group covers a contiguous
    /// range, for example consumables 5-13, weapons 14-22 and shields 38-40, and the range's first
    /// value is the offset passed to Normalize, so renumbering an item shifts what it unlocks.
    /// Implicit values continue from the previous member: Ore3 becomes 46, Herb3 becomes 48 and
    /// NoItem becomes 44. The last four names are aliases of existing items.
    /// </summary>
    public enum LootItem
    {
        Ore1 = 0,
        Ore2 = 45,
        Ore3,
        Herb1 = 1,
        Herb2 = 47,
        Herb3,
        SeashockerFin = 2,
        EruptodonBackBlade = 3,
        SnowWraithTusk = 4,
        SmallHeal = 5,
        MediumHeal = 6,
        BigHeal = 7,
        Beetroot = 8,
        Porridge = 9,
        Yaknog = 10,
        VenomStrykeVial = 11,
        SmotherSmokeCapsule = 12,
        TyphoomerBomb = 13,
        AxeLevel_1 = 14,
        AxeLevel_2 = 15,
        AxeLevel_3 = 16,
        HammerLevel_1 = 17,
        HammerLevel_2 = 18,
        HammerLevel_3 = 19,
        SwordLevel_1 = 20,
        SwordLevel_2 = 21,
        SwordLevel_3 = 22,
        WoodenBuckler = 38,
        IronParma = 39,
        KiteScale = 40,
        ScholarTunic = 23,
        LeatherCuirass = 24,
        MetalCuirass = 25,
        PatchScaleCuirass = 26,
        ScholarHood = 27,
        VikingHelmet = 28,
        WingedHelmet = 29,
        PatchGreatHelm = 30,
        NoDragonArmour = 31, //Default dragon armour - does nothing
        IronWingArmour = 32,
        ScreamingDeathArmour = 33,
        RazorWhipArmour = 34,
        TrainingSaddle = 35,
        ScreamingDeathSaddle = 36,
        RazorWhipSaddle = 37,
        IceElement = 41,
        ElectricElement = 42,
        FireElement = 43,
        NoItem,
        Heart = 49,
        DustItem = SmallHeal,
        AirItem = Yaknog,
        Leggings = ScholarTunic,
        Robes = PatchScaleCuirass
    }

    public enum AwardType
    {
        Ore,
        Herbs,
        Weapon,
        Shield,
        HumanArmour,
        Headgear,
        DragonArmour,
        Saddle,
        Consumable,
        SpecialWeaponItem,
        Buff
    }

    /// <summary>
    /// The same blend is used for the move to the loot camera and for the return to the player
    /// camera.
    /// </summary>
    [SerializeField] private CinemachineBlendDefinition m_definition;

    [Header("Havenholme")]
    [SerializeField] private LootLibrary m_HavenholmeDungeonDestructibleLibrary;
    [SerializeField] private LootLibrary m_HavenholmeDefaultDestructibleLibrary;

    [Header("Valka's Mountain")]
    [SerializeField] private LootLibrary m_ValkasDungeonDestructibleLibrary;
    [SerializeField] private LootLibrary m_ValkasDefaultDestructibleLibrary;

    [Header("Blood Briar")]
    [SerializeField] private LootLibrary m_BloodbriarDungeonDestructibleLibrary;
    [SerializeField] private LootLibrary m_BloodbriarDefaultDestructibleLibrary;

    [Header("Default")]
    [SerializeField] private LootLibrary m_defaultDestructibleLibrary;

    [Header("AI")]
    [SerializeField] private List<AILootPackage> m_aiLootLibraries;
    
    [Header("Audio")]
    [SerializeField] private PostFabricEvent m_sndDefaultPickup;

    /// <summary>
    /// One-shot state: AssignLootCamera sets it and TransitionToLootCamera clears it, so each
    /// assignment produces at most one transition.
    /// </summary>
    private CinemachineVirtualCamera m_lootCamera;

    #region Setup - Loot Events
    /// <summary>
    /// Destructible entry point: GetCurrentLibrary picks a library from the active scene and this
    /// call forwards to the library overload.
    /// </summary>
    public void ProcessLootSequence(LootSystem.PickupType pickupType, Transform sender)
    {
        LootLibrary currentLibrary = GetCurrentLibrary();

        ProcessLootSequence(currentLibrary, pickupType, sender);

    }

    public void ProcessLootSequence(LootLibrary library, LootSystem.PickupType pickupType, Transform sender)
    {
        
        // A null library, such as an unassigned inspector slot, ends the sequence with nothing
        // awarded.
        if (library != null)
        {
            LootPackage package = library.GetLoot();
            
            ProcessLootSequence(package, sender);
        }
    }

    /// <summary>
    /// Every overload ends here. An empty package does nothing: nothing is awarded, the camera does
    /// not move and any stored loot camera is kept. suppressGrouping is only passed on to the
    /// indicator manager.
    /// </summary>
    public void ProcessLootSequence(LootPackage package, Transform sender, bool suppressGrouping = false)
    {
        if (package.LootItems.Count > 0)
        {
            // Awarding comes first and can change the contents, so every step after it works on
            // the awarded package, not the input.
            LootPackage awrdedPackage = AwardPackage(package);

            // Uses the camera stored by an earlier AssignLootCamera call; if none was stored, the
            // view stays as it is.
            TransitionToLootCamera();

            if (awrdedPackage.PickupType != PickupType.Normal)
            {
                DragonGlobalAccessor.DragonGame.CelebrateEvent();
            }

            string debugList = string.Empty;

            // Builds one line per entry as "quantity x item", with newlines only between entries,
            // for example "2 x Herb1\n1 x Herb3".
            for (int i = 0; i < awrdedPackage.LootItems.Count; i++)
            {
                debugList += string.Format("{0} x {1}", awrdedPackage.LootItems[i].Quantity, awrdedPackage.LootItems[i].Item.ToString());
                debugList += i < awrdedPackage.LootItems.Count - 1 ? "\n" : string.Empty;
            }

            Debug.Log(debugList);

            // Shows the awarded package at the sender's world position, so the indicator lists
            // substituted ingredients rather than the refused item.
            Singleton<LootPickupIndicatorManager>.Instance.DisplayPickup(awrdedPackage, sender.position, suppressGrouping);
        }
    }

    public void ProcessLootSequence(AILootLibrary key, Transform sender)
    {
        LootLibrary library = GetLibraryFromKey(key);

        if (library != null)
        {
            LootPackage package = library.GetLoot();

            ProcessLootSequence(package, sender);
        }
    }

    /// <summary>
    /// Only non-Normal pickup types store the camera; for Normal the call does nothing and keeps
    /// any camera already stored. It must run before ProcessLootSequence for that call's transition
    /// to use the camera.
    /// </summary>
    public void AssignLootCamera(LootPackage package, CinemachineVirtualCamera camera)
    {
        if (package.PickupType == PickupType.Special || package.PickupType == PickupType.SpecialForce || package.PickupType == PickupType.SpecialNoOptions || package.PickupType == PickupType.Heart)
        {
            m_lootCamera = camera;
        }
    }

    public void TransitionToLootCamera()
    {
        if (m_lootCamera != null)
        {
            DragonCameraEvents.TransitionToCamera(m_lootCamera, m_definition, true);
            // Clearing the reference stops a later package that has no camera of its own from
            // switching back to this one.
            m_lootCamera = null;
        }
    }

    public void TransitionToPlayerCamera()
    {
        DragonCameraEvents.TransitionToPlayerCamera(m_definition);
    }

    public void PlayLootCollectionSound()
    {
        if (m_sndDefaultPickup != null)
        {
            m_sndDefaultPickup.PlayEvent();
        }
    }

    #endregion

    #region Setup - Loot Distribution

    /// <summary>
    /// Each area's dungeon scene gets that area's dungeon library, and its exploration and boss
    /// scenes share the area's default library. Any other scene falls back to
    /// m_defaultDestructibleLibrary. The result is null if the chosen field is unassigned.
    /// </summary>
    public LootLibrary GetCurrentLibrary()
    {
        LootLibrary library = null;

        switch (SceneLoader.GetSceneFromSceneName(SceneManager.GetActiveScene().name))
        {
            case SceneLoader.Scene.Havenholm_Dungeon:
                library = m_HavenholmeDungeonDestructibleLibrary;
                break;

            case SceneLoader.Scene.Havenholm_Exploration:
            case SceneLoader.Scene.Havenholm_Boss:
                library = m_HavenholmeDefaultDestructibleLibrary;
                break;

            case SceneLoader.Scene.ValkasMountain_Dungeon:
                library = m_ValkasDungeonDestructibleLibrary;
                break;

            case SceneLoader.Scene.ValkasMountain_Exploration:
            case SceneLoader.Scene.ValkasMountain_Boss:
                library = m_ValkasDefaultDestructibleLibrary;
                break;

            case SceneLoader.Scene.BloodBriar_Dungeon:
                library = m_BloodbriarDungeonDestructibleLibrary;
                break;

            case SceneLoader.Scene.BloodBriar_Exploration:
            case SceneLoader.Scene.BloodBriar_Boss:
                library = m_BloodbriarDefaultDestructibleLibrary;
                break;

            default:
                library = m_defaultDestructibleLibrary;
                break;

        }

        return library;

    }

    /// <summary>
    /// Builds a new package with the input's pickup type and events. If AwardItem returns false,
    /// which only the consumable branch can cause, the item's recipe cost is awarded instead.
    /// Example: a refused herb-group consumable with cost {2, 0, 1} yields Herb1 x2 and Herb3 x1.
    /// </summary>
    private LootPackage AwardPackage(LootPackage package)
    {
        LootPackage awardedPackage = new LootPackage(package.PickupType);
        ItemLibrary itemLibrary = DragonGlobalAccessor.DragonGame.ItemLibrary;

        for (int i = 0; i < package.LootItems.Count; i++)
        {
            bool awarded = AwardItem(package.LootItems[i]);

            if (awarded)
            {
                // AddLoot merges repeats of the same item into one entry with the summed quantity.
                awardedPackage.AddLoot(package.LootItems[i]);
            }
            else
            {
                ItemLibraryEntry entry = itemLibrary.GetItem(package.LootItems[i].Item);
                List<LootPackageEntry> ingredients = GetIngredients(entry);

                for (int j = 0; j < ingredients.Count; j++)
                {
                    // GetIngredients keeps zero-quantity slots; this check skips them, so they are
                    // neither awarded nor listed.
                    if (ingredients[j].Quantity > 0)
                    {
                        // The result is not checked because ingredients are always ore or herbs,
                        // and AwardItem returns true for both.
                        AwardItem(ingredients[j]);
                        awardedPackage.AddLoot(ingredients[j]);
                    }
                }
            }
        }

        // The awarded package shares the input's event lists by reference.
        awardedPackage.AssignEvents(package.OnEquippedEvents, package.OnDeclinedEvents);

        return awardedPackage;
    }

    /// <summary>
    /// Reads cost slots 0 to 2, which hold tier 1 to 3 amounts, and turns each non-negative slot
    /// into an ore or herb entry of that tier, chosen by the item's ResourceType; a negative slot
    /// adds nothing. Cost needs at least three elements or indexing throws. Example: an ore-type
    /// item with cost {-1, 4, 0} gives Ore2 x4 and Ore3 x0.
    /// </summary>
    private List<LootPackageEntry> GetIngredients(ItemLibraryEntry entry)
    {
        List<LootPackageEntry> ingredients = new List<LootPackageEntry>();
        int[] cost = entry.Cost;

        if (cost[(int)ResourceType.Ore1] >= 0) { ingredients.Add(new LootPackageEntry((LootItem)(entry.ResourceType == ResourceGroupType.HerbType ? (int)LootItem.Herb1 : (int)LootItem.Ore1), cost[(int)ResourceType.Ore1])); };
        if (cost[(int)ResourceType.Herb1] >= 0) { ingredients.Add(new LootPackageEntry((LootItem)(entry.ResourceType == ResourceGroupType.HerbType ? (int)LootItem.Herb2 : (int)LootItem.Ore2), cost[(int)ResourceType.Herb1])); };
        if (cost[(int)ResourceType.Ore2] >= 0) { ingredients.Add(new LootPackageEntry((LootItem)(entry.ResourceType == ResourceGroupType.HerbType ? (int)LootItem.Herb3 : (int)LootItem.Ore3), cost[(int)ResourceType.Ore2])); };

        return ingredients;

    }

    /// <summary>
    /// Returns true unless the consumable branch reports failure. Items with no case, and the
    /// removed awards below, change nothing but still return true, so AwardPackage lists them as
    /// awarded.
    /// </summary>
    private bool AwardItem(LootPackageEntry entry)
    {
        bool awarded = true;

        switch (entry.Item)
        {
            case LootItem.Ore1:
            case LootItem.Ore2:
            case LootItem.Ore3:
                // The raw enum value is passed on; the ore and herb branches convert it back to
                // LootItem to find its tier slot.
                AwardItem(AwardType.Ore, (int)entry.Item, entry.Quantity);
                break;

            case LootItem.Herb1:
            case LootItem.Herb2:
            case LootItem.Herb3:
                AwardItem(AwardType.Herbs, (int)entry.Item, entry.Quantity);
                break;

            case LootItem.SmallHeal:
            case LootItem.MediumHeal:
            case LootItem.BigHeal:
            case LootItem.Beetroot:
            case LootItem.Porridge:
            case LootItem.Yaknog:
            case LootItem.VenomStrykeVial:
            case LootItem.SmotherSmokeCapsule:
            case LootItem.TyphoomerBomb:
                awarded = AwardItem(AwardType.Consumable, (int)entry.Item, entry.Quantity);
                break;

            case LootItem.AxeLevel_1:
            case LootItem.AxeLevel_2:
            case LootItem.AxeLevel_3:
            case LootItem.HammerLevel_1:
            case LootItem.HammerLevel_2:
            case LootItem.HammerLevel_3:
            case LootItem.SwordLevel_1:
            case LootItem.SwordLevel_2:
            case LootItem.SwordLevel_3:
                AwardItem(AwardType.Weapon, (int)entry.Item, entry.Quantity);
                break;

            case LootItem.WoodenBuckler:
            case LootItem.IronParma:
            case LootItem.KiteScale:
                AwardItem(AwardType.Shield, (int)entry.Item, entry.Quantity);
                break;

            case LootItem.ScholarTunic:
            case LootItem.LeatherCuirass:
            case LootItem.MetalCuirass:
            case LootItem.PatchScaleCuirass:
                AwardItem(AwardType.HumanArmour, (int)entry.Item, entry.Quantity);
                break;

            case LootItem.ScholarHood:
            case LootItem.VikingHelmet:
            case LootItem.WingedHelmet:
            case LootItem.PatchGreatHelm:
                AwardItem(AwardType.Headgear, (int)entry.Item, entry.Quantity);
                break;

            case LootItem.IronWingArmour:
            case LootItem.ScreamingDeathArmour:
            case LootItem.RazorWhipArmour:
                AwardItem(AwardType.DragonArmour, (int)entry.Item, entry.Quantity);
                break;

            case LootItem.TrainingSaddle:
            case LootItem.ScreamingDeathSaddle:
            case LootItem.RazorWhipSaddle:
                AwardItem(AwardType.Saddle, (int)entry.Item, entry.Quantity);
                break;

            case LootItem.SeashockerFin:
            case LootItem.EruptodonBackBlade:
            case LootItem.SnowWraithTusk:
                AwardItem(AwardType.SpecialWeaponItem, (int)entry.Item, entry.Quantity);
                break;

            case LootItem.Heart:
                AwardItem(AwardType.Buff, (int)entry.Item, entry.Quantity);
                break;

            //REMOVED AWARDS
            case LootItem.NoDragonArmour: //Default dragon armour - does nothing
            case LootItem.IceElement:
            case LootItem.ElectricElement:
            case LootItem.FireElement:
                break;
        }

        return awarded;
    }

    /// <summary>
    /// The index is the raw LootItem value, and each branch normalizes it against its group's first
    /// value.
    /// </summary>
    private bool AwardItem(AwardType awardType, int index, int quantity)
    {
        bool awarded = true;
        switch (awardType)
        {
            case AwardType.Ore:
                DragonGlobalAccessor.PlayerProgress.AddResource(LootSystem.ResourceGroupType.OreType, GetResourceType((LootItem)index), quantity);
                break;

            case AwardType.Herbs:
                DragonGlobalAccessor.PlayerProgress.AddResource(LootSystem.ResourceGroupType.HerbType, GetResourceType((LootItem)index), quantity);
                break;

            case AwardType.Weapon:
                // Weapons come in blocks of three per weapon type, so normalized / 3 gives the
                // type and normalized % 3 + 1 gives the level. Example: HammerLevel_2 = 18
                // normalizes to 4, which is type 1 at level 2.
                ItemType normalizedIndex = (ItemType)Normalize(index, 14);

                DragonGlobalAccessor.PlayerProgress.SetWeaponLevel((PlayerWeaponType)((int)normalizedIndex / 3), (int)normalizedIndex % 3 + 1);

                break;

            case AwardType.Shield:
                // WoodenBuckler (38) through KiteScale (40) become shield indices 0 to 2.
                normalizedIndex = (ItemType)Normalize(index, 38);

                DragonGlobalAccessor.PlayerProgress.UnlockEquipment(EquipmentType.Shield, (int)normalizedIndex);

                break;

            case AwardType.HumanArmour:
                // ScholarTunic (23) through PatchScaleCuirass (26) become armour indices 0 to 3.
                normalizedIndex = (ItemType)Normalize(index, 23);

                DragonGlobalAccessor.PlayerProgress.UnlockEquipment(EquipmentType.Armour, (int)normalizedIndex);

                break;

            case AwardType.Headgear:
                // ScholarHood (27) through PatchGreatHelm (30) become headgear indices 0 to 3.
                normalizedIndex = (ItemType)Normalize(index, 27);
                DragonGlobalAccessor.PlayerProgress.UnlockEquipment(EquipmentType.Headgear, (int)normalizedIndex);
                break;

            case AwardType.DragonArmour:
                // The group starts at IronWingArmour (32), which becomes 0; NoDragonArmour (31)
                // never reaches this branch.
                normalizedIndex = (ItemType)Normalize(index, 32);

                DragonGlobalAccessor.PlayerProgress.UnlockEquipment(EquipmentType.DragonArmour, (int)normalizedIndex);

                break;

            case AwardType.Consumable:
                // Consumables 5-13 become ItemType 0-8, so Porridge (9) becomes 4. The result of
                // AddItem is the only failure that AwardPackage acts on.
                normalizedIndex = (ItemType)Normalize(index, 5);
                awarded = DragonGlobalAccessor.PlayerProgress.AddItem(normalizedIndex, quantity, false);
                break;

            case AwardType.SpecialWeaponItem:
                // SeashockerFin (2) through SnowWraithTusk (4) become PlayerWeaponType 0 to 2.
                normalizedIndex = (ItemType)Normalize(index, 2);
                DragonGlobalAccessor.PlayerProgress.AcquireSpecialWeaponCraftable((PlayerWeaponType)normalizedIndex);
                break;

            case AwardType.Buff:
                // The index is ignored; quantity is the number of hearts unlocked.
                DragonGlobalAccessor.PlayerProgress.UnlockHearts(quantity);
                break;
        }

        return awarded;
    }

    private int Normalize(int value, int groupStart)
    {
        return value - groupStart;
    }

    #endregion

    #region Helpers
    /// <summary>
    /// None and a missing key both give null, which makes the AI overload do nothing.
    /// </summary>
    private LootLibrary GetLibraryFromKey(AILootLibrary key)
    {
        if (key == AILootLibrary.None)
            return null;

        AILootPackage package = m_aiLootLibraries.Find(x => x.key == key);
        return package != null ? package.library : null;
    }

    /// <summary>
    /// Maps tier 1, 2 and 3 of either group to 0, 1 and 2. Any other item gives -1, the value of
    /// ResourceType.NULL.
    /// </summary>
    private int GetResourceType(LootItem item)
    {
        int type = -1;

        switch (item)
        {
            case LootItem.Ore1:
            case LootItem.Herb1:
                type = (int)ResourceType.Ore1;
                break;

            case LootItem.Ore2:
            case LootItem.Herb2:
                type = (int)ResourceType.Herb1;
                break;

            case LootItem.Ore3:
            case LootItem.Herb3:
                type = (int)ResourceType.Ore2;
                break;
        }

        return type;
    }
    #endregion
}
}
