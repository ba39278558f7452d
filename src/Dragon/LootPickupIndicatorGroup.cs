/*
 * Cluster of popups that share one world origin. The constructor builds a table of angular slots
 * from the manager's RadialAngle. AddItem sends quantity to an active popup for the same item that
 * still accepts it, or otherwise places a pooled indicator in a free slot. When an indicator
 * completes, the group returns it to the pool, frees its slot and drops empty item lists. Once
 * nothing is active, the group asks the manager to remove it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Sellaren.Dragon
{
	public class LootPickupIndicatorGroup
	{
		private Vector3 m_origin;

		private Dictionary<LootSystem.LootItem, List<LootPickupIndicator>> m_activeItems;

		/// <summary>
		/// The key is the slot angle and the value is true while the slot is free.
		/// </summary>
		public Dictionary<float, bool> m_indicatorOffsets;

		public LootPickupIndicatorGroup(Vector3 origin)
		{
			this.m_origin = origin;
			this.m_activeItems = new Dictionary<LootSystem.LootItem, List<LootPickupIndicator>>();
			this.m_indicatorOffsets = new Dictionary<float, bool>();
			// With RadialAngle 30 this makes floor(360 / 30) = 12 slots. Indexes 0 to 4 give 0,
			// 30, -30, 60 and -60, and index 11 gives 180, so in insertion order the slots
			// alternate on either side of 0.
			for (int i = 0; i < Mathf.Floor(360f / Singleton<LootPickupIndicatorManager>.Instance.RadialAngle); i++)
			{
				float key = Singleton<LootPickupIndicatorManager>.Instance.RadialAngle * Mathf.Ceil((float)i / 2f) * (float)((i % 2 != 0) ? 1 : -1);
				this.m_indicatorOffsets.Add(key, true);
			}
		}

		public void AddItem(LootPackage package, LootPackageEntry entry)
		{
			if (!this.m_activeItems.ContainsKey(entry.Item))
			{
				float angle;
				// If no slot is free, GetAngle logs an error and the entry is not shown.
				if (this.GetAngle(out angle))
				{
					LootPickupIndicator indicator = Singleton<LootPickupIndicatorManager>.Instance.Unpool();
					indicator.gameObject.SetActive(true);
					indicator.OnComplete += new LootPickupIndicator.OnCompleteHandler(this.OnIndicatorComplete);
					indicator.Display(package, package.PickupType, entry, this.m_origin, angle);
					this.m_activeItems.Add(entry.Item, new List<LootPickupIndicator>
					{
						indicator
					});
				}
			}
			else
			{
				// Quantity goes to the first popup for this item that still accepts it. Only when
				// every one has been blocked does the item get another popup in a new slot.
				for (int i = 0; i < this.m_activeItems[entry.Item].Count; i++)
				{
					if (this.m_activeItems[entry.Item][i].CanAcceptAdditionalQuantity)
					{
						this.m_activeItems[entry.Item][i].AddQuantity(entry.Quantity);
						return;
					}
				}
				float angle2;
				if (this.GetAngle(out angle2))
				{
					LootPickupIndicator indicator2 = Singleton<LootPickupIndicatorManager>.Instance.Unpool();
					indicator2.gameObject.SetActive(true);
					indicator2.OnComplete += new LootPickupIndicator.OnCompleteHandler(this.OnIndicatorComplete);
					indicator2.Display(package, package.PickupType, entry, this.m_origin, angle2);
					this.m_activeItems[entry.Item].Add(indicator2);
				}
			}
		}

		private bool GetAngle(out float angle)
		{
			// Free slots are searched in the order of the dictionary's keys, and the first one
			// found is marked taken.
			List<float> list = new List<float>(this.m_indicatorOffsets.Keys);
			for (int i = 0; i < this.m_indicatorOffsets.Count; i++)
			{
				if (this.m_indicatorOffsets[list[i]])
				{
					angle = list[i];
					this.m_indicatorOffsets[list[i]] = false;
					return true;
				}
			}
			Debug.LogError("Indicator ran out of positions. Too many visible indicators in the group.");
			angle = 0f;
			return false;
		}

		public bool IsDisplayingItem(LootSystem.LootItem item)
		{
			return this.m_activeItems.ContainsKey(item);
		}

		public bool IsWithinRange(Vector3 origin, float sqrRadius, out float sqrDistance)
		{
			sqrDistance = (origin - this.m_origin).sqrMagnitude;
			return sqrDistance < sqrRadius;
		}

		private void OnIndicatorComplete(LootPickupIndicator indicator)
		{
			indicator.OnComplete -= new LootPickupIndicator.OnCompleteHandler(this.OnIndicatorComplete);
			indicator.gameObject.SetActive(false);
			Singleton<LootPickupIndicatorManager>.Instance.Repool(indicator);
			// The keys are copied first, because empty entries are removed from the dictionary
			// inside the loop.
			List<LootSystem.LootItem> list = new List<LootSystem.LootItem>(this.m_activeItems.Keys);
			for (int i = 0; i < list.Count; i++)
			{
				for (int j = 0; j < this.m_activeItems[list[i]].Count; j++)
				{
					if (this.m_activeItems[list[i]][j] == indicator)
					{
						// The slot is freed by the indicator's Angle, which must match one of the
						// keys exactly.
						this.m_indicatorOffsets[indicator.Angle] = true;
						this.m_activeItems[list[i]].Remove(indicator);
						break;
					}
				}
				if (this.m_activeItems[list[i]].Count == 0)
				{
					this.m_activeItems.Remove(list[i]);
				}
			}
			if (this.m_activeItems.Count == 0)
			{
				// Once the last indicator has finished, the manager drops this group, so a later
				// pickup nearby builds a new one.
				Singleton<LootPickupIndicatorManager>.Instance.KillGroup(this);
			}
		}
	}
}
