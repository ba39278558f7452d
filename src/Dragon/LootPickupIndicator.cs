/*
 * Shows a loot-pickup indicator that follows a world position on screen. Display stores the target
 * and angle, activates the one element matching the pickup type and deactivates the other four,
 * subscribes to that element's completion and forwards the package and entry to it. When the
 * element completes, the handler unsubscribes and raises this indicator's own OnComplete. Each
 * frame, the indicator is placed at the target's screen position plus an offset rotated by Angle.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
	public class LootPickupIndicator : BaseObject
	{
		[SerializeField]
		private LootPickupIndicatorElement m_normalIndicator;
		[SerializeField]
		private LootPickupIndicatorElement m_specialIndicator;
		[SerializeField]
		private LootPickupIndicatorElement m_specialForceIndicator;
		[SerializeField]
		private LootPickupIndicatorElement m_heartIndicator;
		[SerializeField]
		private LootPickupIndicatorElement m_specialNooptIndicator;

		/// <summary>
		/// Set by Display. AddQuantity and CanAcceptAdditionalQuantity read it, so Display must be
		/// called first.
		/// </summary>
		private LootPickupIndicatorElement m_activeIndicator;

		/// <summary>
		/// World position to track, captured by value when Display is called.
		/// </summary>
		private Vector3 m_trackTransform;

		/// <summary>
		/// Rotation in degrees around the screen's Z axis, used to place the indicator around the
		/// target.
		/// </summary>
		public float Angle { get; private set; }

		public void Display(LootPackage package, LootSystem.PickupType pickupType, LootPackageEntry entry, Vector3 sender, float angle)
		{
			m_trackTransform = sender;
			Angle = angle;

			// A pickup type with no case here leaves the previously active element, or null on
			// first use, and the other elements keep their old active state.
			switch(pickupType)
			{
				case (LootSystem.PickupType.Normal):
					m_activeIndicator = m_normalIndicator;
					m_normalIndicator.gameObject.SetActive(true);
					m_specialIndicator.gameObject.SetActive(false);
					m_specialForceIndicator.gameObject.SetActive(false);
					m_heartIndicator.gameObject.SetActive(false);
					m_specialNooptIndicator.gameObject.SetActive(false);
					break;
				case (LootSystem.PickupType.Special):
					m_activeIndicator = m_specialIndicator;
					m_normalIndicator.gameObject.SetActive(false);
					m_specialIndicator.gameObject.SetActive(true);
					m_specialForceIndicator.gameObject.SetActive(false);
					m_heartIndicator.gameObject.SetActive(false);
					m_specialNooptIndicator.gameObject.SetActive(false);
					break;
				case (LootSystem.PickupType.SpecialForce):
					m_activeIndicator = m_specialForceIndicator;
					m_normalIndicator.gameObject.SetActive(false);
					m_specialIndicator.gameObject.SetActive(false);
					m_specialForceIndicator.gameObject.SetActive(true);
					m_heartIndicator.gameObject.SetActive(false);
					m_specialNooptIndicator.gameObject.SetActive(false);
					break;
				case (LootSystem.PickupType.Heart):
					m_activeIndicator = m_heartIndicator;
					m_normalIndicator.gameObject.SetActive(false);
					m_specialIndicator.gameObject.SetActive(false);
					m_specialForceIndicator.gameObject.SetActive(false);
					m_heartIndicator.gameObject.SetActive(true);
					m_specialNooptIndicator.gameObject.SetActive(false);
					break;
				case (LootSystem.PickupType.SpecialNoOptions):
					m_activeIndicator = m_specialNooptIndicator;
					m_normalIndicator.gameObject.SetActive(false);
					m_specialIndicator.gameObject.SetActive(false);
					m_specialForceIndicator.gameObject.SetActive(false);
					m_heartIndicator.gameObject.SetActive(false);
					m_specialNooptIndicator.gameObject.SetActive(true);
					break;
			}
            
            // The subscription is removed in OnIndicatorComplete, so each Display adds one handler
            // that lasts until that element completes.
            m_activeIndicator.OnComplete += OnIndicatorComplete;
			m_activeIndicator.Display(package, entry);
		}

        public void OnIndicatorComplete(LootPickupIndicatorElement element)
        {
            element.OnComplete -= OnIndicatorComplete;

            if(OnComplete != null)
            {
                OnComplete(this);
            }
        }

		public delegate void OnCompleteHandler(LootPickupIndicator indicator);
		public event OnCompleteHandler OnComplete;

		public void AddQuantity(int quantity)
		{
			m_activeIndicator.AddQuantity(quantity);
		}

		public bool CanAcceptAdditionalQuantity
        {
			get
            {
				return m_activeIndicator.CanAcceptAdditionalQuantity;
			}
		}

        private void Update()
        {
            TrackTarget();
        }

        private void TrackTarget()
        {
            // Example: with Angle 90 and a TrackDistance of 50, rotating up by 90° around Z gives
            // (-50, 0, 0), which places the indicator 50 pixels left of the target.
            Vector3 offset = Quaternion.Euler(0, 0, Angle) * (Vector3.up * Singleton<LootPickupIndicatorManager>.Instance.TrackDistance);
            // Uses the main camera's projection, so the indicator follows camera movement as well
            // as the tracked point.
            Vector3 screenLocation = Camera.main.WorldToScreenPoint(m_trackTransform) + offset;

            transform.position = screenLocation;
        }
}
}
