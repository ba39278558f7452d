/*
 * Singleton that owns the indicator pool and the list of active groups. Start registers with the
 * UI manager, destroying the object if another manager has already registered, and then prewarms
 * three inactive indicators. DisplayPickup joins the nearest group within range of the sender, or
 * builds a new one, and hands it each loot entry in the package. Groups take indicators with
 * Unpool, give them back with Repool and remove themselves with KillGroup. HideMenu and ShowMenu
 * set the whole canvas's alpha.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Sellaren.Dragon
{
	public class LootPickupIndicatorManager : Singleton<LootPickupIndicatorManager>
	{
		[SerializeField]
		private LootPickupIndicator m_indicatorPrefab;

		[SerializeField]
		private CanvasGroup m_canvasGroup;

		private Queue<LootPickupIndicator> m_pooled;

		private List<LootPickupIndicatorGroup> m_activeGroups;

		[SerializeField]
		private float m_trackDistance = 1f;

		[SerializeField]
		private float m_radialAngle = 30f;

		/// <summary>
		/// This is a squared distance, so 4 means pickups within 2 units join the same group.
		/// </summary>
		[SerializeField]
		private float m_sqrGroupRange = 4f;

		public bool YieldingForInput
		{
			get;
			set;
		}

		public float TrackDistance
		{
			get
			{
				return this.m_trackDistance;
			}
		}

		public float RadialAngle
		{
			get
			{
				return this.m_radialAngle;
			}
		}

		protected override void Start()
		{
			base.Start();
			if (!DragonGlobalAccessor.DragonGameUIManager.RegisterLootPickupIndicatorManager(this))
			{
				Debug.LogWarning("Multiple LootPickupIndicator managers registered.");
				UnityEngine.Object.Destroy(base.gameObject);
			}
			this.m_pooled = new Queue<LootPickupIndicator>();
			this.m_activeGroups = new List<LootPickupIndicatorGroup>();
			for (int i = 0; i < 3; i++)
			{
				LootPickupIndicator lootPickupIndicator = UnityEngine.Object.Instantiate<LootPickupIndicator>(this.m_indicatorPrefab);
				lootPickupIndicator.transform.SetParent(base.transform, false);
				lootPickupIndicator.SetActiveBaseObject(false);
				this.Repool(lootPickupIndicator);
			}
		}

		public void DisplayPickup(LootPackage package, Vector3 sender, bool suppressGrouping = false)
		{
			int index = -1;
			// suppressGrouping skips the range search and always starts a new group.
			if (suppressGrouping || !this.IsGroupInRange(sender, out index))
			{
				index = this.BuildGroup(sender);
			}
			for (int i = 0; i < package.LootItems.Count; i++)
			{
				this.m_activeGroups[index].AddItem(package, package.LootItems[i]);
			}
		}

		public void KillGroup(LootPickupIndicatorGroup group)
		{
			this.m_activeGroups.Remove(group);
		}

		private int BuildGroup(Vector3 origin)
		{
			this.m_activeGroups.Add(new LootPickupIndicatorGroup(origin));
			// A new group is appended, so its index is the last one in the list.
			return this.m_activeGroups.Count - 1;
		}

		/// <summary>
		/// Of all groups in range, the closest is chosen. For example, groups at squared distances
		/// 3 and 1, both under 4, resolve to the one at 1. The result is -1 and false when none is
		/// in range.
		/// </summary>
		private bool IsGroupInRange(Vector3 origin, out int index)
		{
			float closestSqrDistance = float.MaxValue;
			int closestIndex = -1;
			for (int i = 0; i < this.m_activeGroups.Count; i++)
			{
				float sqrDistance = 0f;
				if (this.m_activeGroups[i].IsWithinRange(origin, this.m_sqrGroupRange, out sqrDistance) && sqrDistance < closestSqrDistance)
				{
					closestIndex = i;
					closestSqrDistance = sqrDistance;
				}
			}
			index = closestIndex;
			return closestIndex != -1;
		}

		public LootPickupIndicator Unpool()
		{
			// The queue is used first. When it is empty, a new instance is made, parented under
			// the manager and left for the caller to activate.
			if (this.m_pooled.Count > 0)
			{
				LootPickupIndicator result = this.m_pooled.Dequeue();
				return result;
			}
			LootPickupIndicator lootPickupIndicator = UnityEngine.Object.Instantiate<LootPickupIndicator>(this.m_indicatorPrefab);
			lootPickupIndicator.transform.SetParent(base.transform, false);
			return lootPickupIndicator;
		}

		public void Repool(LootPickupIndicator indicator)
		{
			this.m_pooled.Enqueue(indicator);
		}

		private void OnIndicatorComplete(LootPickupIndicator indicator)
		{
			indicator.OnComplete -= new LootPickupIndicator.OnCompleteHandler(this.OnIndicatorComplete);
			indicator.gameObject.SetActive(false);
			this.Repool(indicator);
		}

		public void HideMenu()
		{
			this.m_canvasGroup.alpha = 0f;
		}

		public void ShowMenu()
		{
			this.m_canvasGroup.alpha = 1f;
		}
	}
}
