/*
 * Base behaviour for one loot pickup popup. Display stores the package, reopens the element for
 * extra quantity and sets the animator's Show flag, and animation events drive the rest.
 * "BlockAdditionalQuantity" closes it to more quantity, "Sound" plays the shared collection sound,
 * and "Hide" clears both flags and raises OnComplete so the owner can recycle the element. The
 * subclasses in this set override Display and GetOffset, and the normal pickup also overrides
 * AddQuantity.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Sellaren.Dragon
{
	public class LootPickupIndicatorElement : BaseObject
	{
		public delegate void OnCompleteHandler(LootPickupIndicatorElement element);

		protected int m_animShowID = Animator.StringToHash("Show");

		protected int m_animHideID = Animator.StringToHash("Hide");

		protected Animator m_animator;

		protected LootPackage m_package;

		private bool m_canAcceptAdditionQuantity = true;

		public bool CanAcceptAdditionalQuantity
		{
			get
			{
				return this.m_canAcceptAdditionQuantity;
			}
		}

		public event LootPickupIndicatorElement.OnCompleteHandler OnComplete;

		public virtual Vector2 GetOffset()
		{
			// Vector3.zero converts implicitly to Vector2 here, so the base element has no offset.
			return Vector3.zero;
		}

		protected override void Awake()
		{
			base.Awake();
			this.m_animator = base.GetComponent<Animator>();
		}

		public virtual void Display(LootPackage package, LootPackageEntry entry)
		{
			this.m_package = package;
			// A reused element must start open to extra quantity, because an earlier
			// "BlockAdditionalQuantity" event may have closed it.
			this.m_canAcceptAdditionQuantity = true;
			this.m_animator.SetBool(this.m_animShowID, true);
		}

		protected virtual void HandleAnimationEvent(string eventID)
		{
			string text = eventID;
			if (text != null)
			{
				if (!(text == "Hide"))
				{
					if (!(text == "Sound"))
					{
						if (text == "BlockAdditionalQuantity")
						{
							this.m_canAcceptAdditionQuantity = false;
						}
					}
					else
					{
						Singleton<LootSystem>.Instance.PlayLootCollectionSound();
					}
				}
				else
				{
					// Both flags are cleared before OnComplete is raised, so an element taken from
					// a pool again starts in neither state.
					this.m_animator.SetBool(this.m_animShowID, false);
					this.m_animator.SetBool(this.m_animHideID, false);
					if (this.OnComplete != null)
					{
						this.OnComplete(this);
					}
				}
			}
		}

		public virtual void AddQuantity(int quantity)
		{
			// Only an override can accept quantity, so calling this on a subclass that does not
			// override it throws.
			throw new NotImplementedException("This call shouldn't be executed on the base class.");
		}
	}
}
