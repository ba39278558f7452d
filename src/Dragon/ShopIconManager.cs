/*
 * Keeps one screen-space icon positioned over a world object. An instance registers with the game
 * UI manager as either the shop-icon or the revive-icon manager, and a second instance of the same
 * kind destroys itself. ShowIcon sets the target and shows the image. HideIcon only hides the
 * image and keeps the target.
 */
using UnityEngine;
using TMPro;

namespace Sellaren.Dragon
{
    public class ShopIconManager : BaseObject
    {
        [SerializeField]
        private GameObject m_image;

        [SerializeField]
        private Vector3 m_buttonOffset;

        private Transform m_transformToFollow;

        [SerializeField] private bool m_isReviveIcon;

        protected override void Awake()
        {
            base.Awake();

            // m_isReviveIcon selects which registration slot this instance claims.
            if(m_isReviveIcon)
            {
                if (!DragonGlobalAccessor.DragonGameUIManager.RegisterReviveIconManager(this))
                {
                    Debug.LogWarning("Multiple Revive Icon managers registered.");
                    Destroy(gameObject);
                }
            }
            else
            {
                if (!DragonGlobalAccessor.DragonGameUIManager.RegisterShopIconManager(this))
                {
                    Debug.LogWarning("Multiple Shop Icon managers registered.");
                    Destroy(gameObject);
                }
            }

            m_image.SetActive(false);
        }

        private void Update()
        {
            if (m_transformToFollow != null)
            {
                // The offset is added in world space before projecting, so it is measured in world
                // units, not pixels.
                m_image.transform.position = Camera.main.WorldToScreenPoint(m_transformToFollow.position + m_buttonOffset);
            }
        }

        public void ShowIcon(Transform ToFollow)
        {
            m_transformToFollow = ToFollow;
            m_image.SetActive(true);
        }

        public void HideIcon()
        {
            m_image.SetActive(false);
        }
    }
}
