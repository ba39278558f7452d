/*
 * Holds serialized references to a shop item's name and description text fields.
 */
using TMPro;
using UnityEngine;

namespace Sellaren.Dragon
{
    public class ShopDesctiptionPannel : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI m_itemNameText;
        [SerializeField] private TextMeshProUGUI m_itemDescriptionText;
    }
}
