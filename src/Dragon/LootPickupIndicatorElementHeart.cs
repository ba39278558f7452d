/*
 * Heart pickup popup. Display sets Hide together with Show, so the popup plays straight through,
 * and it plays its own pickup sound if one is assigned. The "Camera Return" animation event hands
 * the camera back to the player.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
	public class LootPickupIndicatorElementHeart : LootPickupIndicatorElement
	{
		[SerializeField]
		private PostFabricEvent m_sndHeartPickup;

		public override Vector2 GetOffset()
		{
			return Vector3.up;
		}

		public override void Display(LootPackage package, LootPackageEntry entry)
		{
			base.Display(package, entry);
			this.m_animator.SetBool(this.m_animHideID, true);
			Debug.Log("SND HEART Collected");
			if (this.m_sndHeartPickup != null)
			{
				this.m_sndHeartPickup.PlayEvent();
			}
		}

		protected override void HandleAnimationEvent(string eventID)
		{
			if (eventID != null)
			{
				if (eventID == "Camera Return")
				{
					Singleton<LootSystem>.Instance.TransitionToPlayerCamera();
					// This event is consumed here and is not passed to the base handler.
					return;
				}
			}
			base.HandleAnimationEvent(eventID);
		}
	}
}
