/*
 * Drops icicles in a boss room on a timer, choosing at random from a fixed pool of inactive ones.
 * Each Trigger adds the current on-field limit to a pending count. Update works that count off one
 * drop per interval, but only while fewer icicles than the limit are alive. Enabling or disabling
 * the system marks every icicle Dead and resets it; enabling also restores the start limit and
 * clears the pending count.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;
using Sellaren.Dragon;

namespace Sellaren.Dragon
{
	public class IcicleSystem : BossRoomInteraction
	{
		[SerializeField]
		private Icicle[] Icicles;

		[SerializeField]
		private int m_iciclesOnField = 5;

		[SerializeField]
		private int m_startIciclesOnFieldCount = 5;

		[SerializeField]
		private float m_timebetweenIcicleSpawn = 2f;

		private float m_timePassed;

		private static IcicleSystem _instance;

		private int IcicleToSpawn;

		public static IcicleSystem Instance
		{
			get
			{
				if (IcicleSystem._instance == null)
				{
					IcicleSystem._instance = UnityEngine.Object.FindObjectOfType<IcicleSystem>();
				}
				return IcicleSystem._instance;
			}
		}

		public int IciclesOnField
		{
			get
			{
				return this.m_iciclesOnField;
			}
			set
			{
				this.m_iciclesOnField = value;
			}
		}

		public override void Trigger()
		{
			// Adds rather than sets, so triggers stack: with a limit of 5, two triggers queue 10
			// drops.
			this.IcicleToSpawn += this.m_iciclesOnField;
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			this.IcicleToSpawn = 0;
			this.m_iciclesOnField = this.m_startIciclesOnFieldCount;
			for (int i = 0; i < this.Icicles.Length; i++)
			{
				this.Icicles[i].CurrentIcicleState = Icicle.IcicleLife.Dead;
				this.Icicles[i].Reset();
			}
		}

		protected override void Disable()
		{
			base.Disable();
			for (int i = 0; i < this.Icicles.Length; i++)
			{
				this.Icicles[i].CurrentIcicleState = Icicle.IcicleLife.Dead;
				this.Icicles[i].Reset();
			}
		}

		private void Update()
		{
			this.m_timePassed += Time.deltaTime;
			if (this.IcicleToSpawn > 0 && this.m_timePassed >= this.m_timebetweenIcicleSpawn)
			{
				int aliveCount = 0;
				for (int i = 0; i < this.Icicles.Length; i++)
				{
					if (this.Icicles[i].CurrentIcicleState != Icicle.IcicleLife.Dead)
					{
						aliveCount++;
					}
				}
				// The length check guarantees at least one Dead icicle, which DropNewIcicle's
				// retry loop needs in order to finish.
				if (aliveCount < this.IciclesOnField && aliveCount < this.Icicles.Length)
				{
					this.DropNewIcicle();
					this.IcicleToSpawn--;
				}
				else
				{
					// A full field cancels all pending drops instead of waiting for a slot.
					this.IcicleToSpawn = 0;
				}
				// Restarts whether or not an icicle dropped.
				this.m_timePassed = 0f;
			}
		}

		public void DropNewIcicle()
		{
			bool dropped = false;
			int index = 0;
			// Tries random indices until it hits a Dead icicle, so it only ends if one exists.
			while (!dropped)
			{
				index = global::UnityEngine.Random.Range(0, this.Icicles.Length);
				if (this.Icicles[index].CurrentIcicleState == Icicle.IcicleLife.Dead)
				{
					dropped = true;
					this.Icicles[index].Fall();
				}
			}
		}
	}
}
