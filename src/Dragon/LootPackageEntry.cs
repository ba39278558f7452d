/*
 * Pairs a LootItem with a quantity; neither can be changed from outside after construction, which
 * is why LootPackage.AddLoot replaces entries instead of editing them.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
    [System.Serializable]
    public class LootPackageEntry
    {
        [SerializeField] private LootSystem.LootItem m_item;
        [SerializeField] private int m_quantity;
        public LootPackageEntry(LootSystem.LootItem item, int quantity)
        {
            m_item = item;
            m_quantity = quantity;
        }

        public LootSystem.LootItem Item { get { return m_item; } private set { m_item = value; } }
        public int Quantity { get { return m_quantity; } private set { m_quantity = value; } }
    } 
}
