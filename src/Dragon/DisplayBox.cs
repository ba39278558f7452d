/*
 * Fills a description panel with a translated title and description and, for library items, with
 * icons chosen by the item's image type. The sprites come from a DescriptionBoxImages library.
 * Either the image list or the single image is made visible for a given item. All images are
 * hidden on Awake, when plain text is set, and for items of type NONE.
 */
using UnityEngine;
using TMPro;

namespace Sellaren.Dragon
{
    public class DisplayBox : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI m_title;
        [SerializeField]
        private TextMeshProUGUI m_description;
        [SerializeField]
        private UnityEngine.UI.Image[] m_imageList;
        [SerializeField]
        private UnityEngine.UI.Image m_singleImage;
        [SerializeField]
        private DescriptionBoxImages m_imageLibrary;

        void Awake()
        {
            HideAllImages();
        }

        /// <summary>
        /// shopDescription picks between the shop and inventory description IDs; the name and the
        /// description are both looked up in the Items localization table.
        /// </summary>
        public void SetText(ItemLibraryEntry item, bool shopDescription = true)
        {
            m_title.text = TextUtils.Translate(item.NameTID, LocalizationType.Items);
            m_description.text = TextUtils.Translate(shopDescription ? item.ShopDescriptionTID : item.InventoryDescriptionTID, LocalizationType.Items);

            // The sprites are fetched before the type is checked. The list cases index them by
            // slot, so the returned array needs at least as many entries as m_imageList; ELEMENT
            // reads only the first entry.
            Sprite[] images = m_imageLibrary.GetImages(item.ItemImageType, item.ItemImageValue);
            switch(item.ItemImageType)
            {
                case DescriptionImageType.ATTACK:
                    ShowImageList();
                    for(int i = 0; i < m_imageList.Length; i++)
                    {
                        m_imageList[i].sprite = images[i];
                    }
                    break;
                case DescriptionImageType.ELEMENT:
                    ShowSingleImage();
                    m_singleImage.sprite = images[0];
                    break;
                case DescriptionImageType.HEARTS:
                    ShowImageList();
                    for(int i = 0; i < m_imageList.Length; i++)
                    {
                        m_imageList[i].sprite = images[i];
                    }
                    break;
                // A type with no case here leaves image visibility as it was before the call.
                case DescriptionImageType.NONE:
                    HideAllImages();
                    break;
            }
        }

        /// <summary>
        /// Both strings are treated as localization IDs in the caller's table, and any images from
        /// a previous item are hidden.
        /// </summary>
        public void SetText(string name, string description, Sellaren.LocalizationType locType)
        {
            m_title.text = TextUtils.Translate(name, locType);
            m_description.text = TextUtils.Translate(description, locType);
            HideAllImages();
        }

        void ShowImageList()
        {
            for(int i = 0; i < m_imageList.Length; i++)
            {
                m_imageList[i].gameObject.SetActive(true);
            }
            m_singleImage.gameObject.SetActive(false);
        }

        void ShowSingleImage()
        {
            for(int i = 0; i < m_imageList.Length; i++)
            {
                m_imageList[i].gameObject.SetActive(false);
            }
            m_singleImage.gameObject.SetActive(true);
        }

        /// <summary>
        /// Unassigned list slots and an unassigned single image are skipped here, so Awake can hide
        /// images even when some references are empty in the inspector.
        /// </summary>
        void HideAllImages()
        {
            for(int i = 0; i < m_imageList.Length; i++)
            {
                if (m_imageList[i] != null && m_imageList[i].gameObject != null)
                {
                    m_imageList[i].gameObject.SetActive(false);
                }
            }
            if(m_singleImage != null && m_singleImage.gameObject != null)
            {
                m_singleImage.gameObject.SetActive(false);
            }
        }
    }
}
