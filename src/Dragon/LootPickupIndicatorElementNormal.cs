/*
 * Popup for stackable items that shows the item's sprite and a running count. AddQuantity raises
 * the target total while the base still accepts quantity. Update starts one coroutine that steps
 * the displayed count toward the total and holds the Hide flag off while it runs. Once the count
 * has caught up and the coroutine has ended, Update sets Hide.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Sellaren.Dragon
{
	public class LootPickupIndicatorElementNormal : LootPickupIndicatorElement
	{
		[Header("Normal Pickup")]
		[SerializeField]
		private Image m_image;

		[SerializeField]
		private TextMeshProUGUI m_quantity;

		[SerializeField]
		private Animator m_quantityAnimator;

		private int m_animBulgeHash = Animator.StringToHash("Bulge");

		private int m_quantityDisplayed;

		private int m_quantityTotal;

		private IEnumerator m_quantityUpdateCoroutine;

		public override Vector2 GetOffset()
		{
			return Vector3.up;
		}

		public override void Display(LootPackage package, LootPackageEntry entry)
		{
			base.Display(package, entry);
			this.m_quantityTotal = 0;
			this.m_image.sprite = DragonGlobalAccessor.DragonGame.ItemLibrary.GetItem(entry.Item).Sprite;
			this.m_quantityTotal = entry.Quantity;
			// The first entry's quantity appears at once, with no counting.
			this.m_quantityDisplayed = this.m_quantityTotal;
			this.UpdateQuantityText();
		}

		public override void AddQuantity(int quantity)
		{
			if (base.CanAcceptAdditionalQuantity)
			{
				this.m_quantityTotal += quantity;
			}
		}

		private void Update()
		{
			// The coroutine field doubles as the running flag, so only one counting coroutine runs
			// at a time.
			if (this.m_quantityDisplayed < this.m_quantityTotal && this.m_quantityUpdateCoroutine == null)
			{
				this.m_quantityUpdateCoroutine = this.IncrementQuantity();
				base.StartCoroutine(this.m_quantityUpdateCoroutine);
				this.m_animator.SetBool(this.m_animHideID, false);
			}
			// Hide stays set only while no counting is under way, so quantity that arrives before
			// the hide plays keeps the popup up.
			if (this.m_quantityUpdateCoroutine == null)
			{
				this.m_animator.SetBool(this.m_animHideID, true);
			}
		}

		private void UpdateQuantityText()
		{
			this.m_quantity.text = this.m_quantityDisplayed.ToString();
			this.m_quantityAnimator.SetTrigger(this.m_animBulgeHash);
		}

		private IEnumerator IncrementQuantity()
		{
			while (this.m_quantityDisplayed < this.m_quantityTotal)
			{
				// Each step adds a tenth of the current total, rounded up, and is clamped to the
				// total. For example, with a total of 25 the step is ceil(2.5) = 3, so a display
				// at 20 goes to 23 and then to 25. Because the step reads the total on every pass,
				// added quantity also enlarges the step.
				this.m_quantityDisplayed = (int)Mathf.Clamp((float)this.m_quantityDisplayed + Mathf.Ceil((float)this.m_quantityTotal * 0.1f), 0f, (float)this.m_quantityTotal);
				this.UpdateQuantityText();
				// The loop waits 0.15 seconds per step, and each step also triggers the bulge
				// animation through UpdateQuantityText.
				yield return new WaitForSeconds(0.15f);
			}
			this.m_quantityUpdateCoroutine = null;
			yield break;
		}
	}
}
