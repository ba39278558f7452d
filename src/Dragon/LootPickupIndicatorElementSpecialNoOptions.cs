/*
 * Special popup that needs no input. After the base Display, a timer calls FinalizePickup once
 * m_displayDuration seconds have passed, 2 by default.
 */
using System;
using UnityEngine;

namespace Sellaren.Dragon
{
	public class LootPickupIndicatorElementSpecialNoOptions : LootPickupIndicatorElementSpecial
	{
		private GenericTimer m_timer;

		[SerializeField]
		private float m_displayDuration = 2f;

		public override void Display(LootPackage package, LootPackageEntry entry)
		{
			base.Display(package, entry);
			// Each Display creates a fresh timer rather than reusing the last one.
			this.m_timer = new GenericTimer();
			this.m_timer.Start(this.m_displayDuration, new Action(this.FinalizePickup), new object[0]);
		}
	}
}
