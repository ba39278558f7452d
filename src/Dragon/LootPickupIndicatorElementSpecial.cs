/*
 * Popup for equipment pickups that waits for the player to choose. Display begins dialogue input,
 * fills in the sprite and the localized name, and sets the manager's YieldingForInput. While layer
 * 0 of the animator is in the "collectionpopup_idle" state, Update reads the equip-now press, or
 * the equip-later press when allowed. Equip-now puts the item on through the inventory asset and
 * fires the package's OnEquippedEvents. Equip-later records the unlock in player progress and
 * fires OnDeclinedEvents. Both paths end in FinalizePickup, which sets Hide, reactivates the
 * game-state input maps and clears YieldingForInput.
 */
using Fabric;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Sellaren.Dragon
{
	public class LootPickupIndicatorElementSpecial : LootPickupIndicatorElement
	{
		[Header("Special Pickup")]
		[SerializeField]
		protected Image m_image;

		[SerializeField]
		protected TextMeshProUGUI m_title;

		[SerializeField]
		protected PlayerInventoryAsset m_inventory;

		/// <summary>
		/// When false, only the equip-now press is read, so the player cannot decline the item.
		/// </summary>
		[SerializeField]
		protected bool m_allowLater;

		protected LootSystem.LootItem m_lootItem;

		[SerializeField]
		private PostFabricEvent m_sndPickupEquipNow;

		[SerializeField]
		private PostFabricEvent m_sndPickupEquipLater;

		public override Vector2 GetOffset()
		{
			return Vector3.up;
		}

		public override void Display(LootPackage package, LootPackageEntry entry)
		{
			base.Display(package, entry);
			DragonGlobalAccessor.DragonInputManager.BeginDialouge();
			ItemLibraryEntry item = DragonGlobalAccessor.DragonGame.ItemLibrary.GetItem(entry.Item);
			this.m_lootItem = entry.Item;
			this.m_image.sprite = item.Sprite;
			this.m_title.text = item.NameTID.Localize(LocalizationType.Items);
			Singleton<LootPickupIndicatorManager>.Instance.YieldingForInput = true;
		}

		protected override void HandleAnimationEvent(string eventID)
		{
			if (eventID != null)
			{
				if (eventID == "Camera Return")
				{
					Singleton<LootSystem>.Instance.TransitionToPlayerCamera();
					return;
				}
			}
			base.HandleAnimationEvent(eventID);
		}

		private void Update()
		{
			// Input is read only in the idle state, so presses made during the show or hide
			// animation are ignored.
			if (this.m_animator.GetCurrentAnimatorStateInfo(0).shortNameHash == Animator.StringToHash("collectionpopup_idle"))
			{
				if (DragonGlobalAccessor.DragonInputManager.equipNowWasPressed)
				{
					this.EquipItem();
					this.FireEvents(this.m_package.OnEquippedEvents);
					this.FinalizePickup();
					if (this.m_sndPickupEquipNow != null)
					{
						this.m_sndPickupEquipNow.PlayEvent();
					}
				}
				else if (this.m_allowLater && DragonGlobalAccessor.DragonInputManager.equipLaterWasPressed)
				{
					this.UpdatePlayerProgress();
					this.FireEvents(this.m_package.OnDeclinedEvents);
					this.FinalizePickup();
					if (this.m_sndPickupEquipLater != null)
					{
						this.m_sndPickupEquipLater.PlayEvent();
					}
				}
			}
		}

		private void FireEvents(List<TimedEvent.TimedTrigger> events)
		{
			// A null list means the package has no events for this choice, so the call is skipped.
			if (events != null)
			{
				Singleton<EventManager>.Instance.CallTimedTriggers(events, null, null);
			}
		}

		/// <summary>
		/// Protected so that a subclass can end the pickup without input, for example from a timer.
		/// </summary>
		protected void FinalizePickup()
		{
			this.m_animator.SetBool(this.m_animHideID, true);
			DragonGlobalAccessor.DragonInputManager.SetGameStateMapsActive(DragonGlobalAccessor.DragonGame.GameState, true);
			Singleton<LootPickupIndicatorManager>.Instance.YieldingForInput = false;
		}

		private void EquipItem()
		{
			// Each case turns the loot item into an equipment index by subtracting the enum value
			// that starts its group. Items outside these groups change nothing.
			switch (this.m_lootItem)
			{
			case LootSystem.LootItem.AxeLevel_1:
			case LootSystem.LootItem.AxeLevel_2:
			case LootSystem.LootItem.AxeLevel_3:
			case LootSystem.LootItem.HammerLevel_1:
			case LootSystem.LootItem.HammerLevel_2:
			case LootSystem.LootItem.HammerLevel_3:
			case LootSystem.LootItem.SwordLevel_1:
			case LootSystem.LootItem.SwordLevel_2:
			case LootSystem.LootItem.SwordLevel_3:
			{
				// All nine weapon items are offset from 14 and divided by 3, so each block of
				// three levels gives one weapon index. For example, value 18 gives (18 - 14) / 3 =
				// 1, the same block that UpdatePlayerProgress starts at 17.
				PlayerWeaponType type = (PlayerWeaponType)(this.Normalize((int)this.m_lootItem, 14) / 3);
				this.m_inventory.ChangeWeapon(type);
				break;
			}
			case LootSystem.LootItem.ScholarTunic:
			case LootSystem.LootItem.LeatherCuirass:
			case LootSystem.LootItem.MetalCuirass:
			case LootSystem.LootItem.PatchScaleCuirass:
				this.m_inventory.ChangeArmour((ArmourType)this.Normalize((int)this.m_lootItem, 23));
				break;
			case LootSystem.LootItem.VikingHelmet:
			case LootSystem.LootItem.WingedHelmet:
				this.m_inventory.ChangeHeadgear((HeadgearType)this.Normalize((int)this.m_lootItem, 27));
				break;
			// These six items make no inventory change here, although UpdatePlayerProgress also
			// ignores them.
			case LootSystem.LootItem.IronWingArmour:
			case LootSystem.LootItem.ScreamingDeathArmour:
			case LootSystem.LootItem.RazorWhipArmour:
				break;
			case LootSystem.LootItem.TrainingSaddle:
			case LootSystem.LootItem.ScreamingDeathSaddle:
			case LootSystem.LootItem.RazorWhipSaddle:
				break;
			case LootSystem.LootItem.WoodenBuckler:
			case LootSystem.LootItem.IronParma:
			case LootSystem.LootItem.KiteScale:
				this.m_inventory.ChangeShield((ShieldType)this.Normalize((int)this.m_lootItem, 38));
				break;
			default:
				return;
			}
		}

		/// <summary>
		/// The weapon level is the item's position in its group plus one, so the third item of a
		/// group sets level 3. Armour, headgear and shields are unlocked by their offset index
		/// instead.
		/// </summary>
		private void UpdatePlayerProgress()
		{
			PlayerProgress playerProgress = DragonGlobalAccessor.PlayerProgress;
			switch (this.m_lootItem)
			{
			case LootSystem.LootItem.AxeLevel_1:
			case LootSystem.LootItem.AxeLevel_2:
			case LootSystem.LootItem.AxeLevel_3:
				playerProgress.SetWeaponLevel(PlayerWeaponType.Axe, this.Normalize((int)this.m_lootItem, 14) + 1);
				break;
			case LootSystem.LootItem.HammerLevel_1:
			case LootSystem.LootItem.HammerLevel_2:
			case LootSystem.LootItem.HammerLevel_3:
				playerProgress.SetWeaponLevel(PlayerWeaponType.Hammer, this.Normalize((int)this.m_lootItem, 17) + 1);
				// Only the first hammer and sword levels add the weapon to the inventory. Axe
				// items never do.
				if (this.m_lootItem == LootSystem.LootItem.HammerLevel_1)
				{
					this.m_inventory.AddNewWeapon(PlayerWeaponType.Hammer);
				}
				break;
			case LootSystem.LootItem.SwordLevel_1:
			case LootSystem.LootItem.SwordLevel_2:
			case LootSystem.LootItem.SwordLevel_3:
				playerProgress.SetWeaponLevel(PlayerWeaponType.Sword, this.Normalize((int)this.m_lootItem, 20) + 1);
				if (this.m_lootItem == LootSystem.LootItem.SwordLevel_1)
				{
					this.m_inventory.AddNewWeapon(PlayerWeaponType.Sword);
				}
				break;
			case LootSystem.LootItem.ScholarTunic:
			case LootSystem.LootItem.LeatherCuirass:
			case LootSystem.LootItem.MetalCuirass:
			case LootSystem.LootItem.PatchScaleCuirass:
				playerProgress.UnlockEquipment(EquipmentType.Armour, this.Normalize((int)this.m_lootItem, 23));
				break;
			case LootSystem.LootItem.VikingHelmet:
			case LootSystem.LootItem.WingedHelmet:
				playerProgress.UnlockEquipment(EquipmentType.Headgear, this.Normalize((int)this.m_lootItem, 27));
				break;
			case LootSystem.LootItem.WoodenBuckler:
			case LootSystem.LootItem.IronParma:
			case LootSystem.LootItem.KiteScale:
				playerProgress.UnlockEquipment(EquipmentType.Shield, this.Normalize((int)this.m_lootItem, 38));
				break;
			default:
				return;
			}
		}

		/// <summary>
		/// This is plain subtraction, so it relies on each group's enum values being consecutive
		/// from groupStart. Reordering the enum shifts every mapping in both switches.
		/// </summary>
		private int Normalize(int value, int groupStart)
		{
			return value - groupStart;
		}
	}
}
