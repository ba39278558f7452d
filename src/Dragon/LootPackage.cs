/*
 * Holds one pickup's item entries, its pickup type and two lists of timed triggers for the
 * equipped and declined outcomes. AddLoot merges an item that is already present instead of adding
 * a second entry. The properties return the live internal lists, so callers that edit them change
 * the package itself.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Sellaren.Dragon
{
    [System.Serializable]
    public class LootPackage
    {
        #region Serialized Fields
        [SerializeField] private LootSystem.PickupType m_pickupType;
        [SerializeField] private List<LootPackageEntry> m_entries;
        /// <summary>
        /// These start empty so a package built in code has non-null event lists until AssignEvents
        /// replaces them.
        /// </summary>
        [SerializeField, HideInInspector] protected List<TimedEvent.TimedTrigger> m_onEquippedEvents = new List<TimedEvent.TimedTrigger>();
        [SerializeField, HideInInspector] protected List<TimedEvent.TimedTrigger> m_onDeclinedEvents = new List<TimedEvent.TimedTrigger>();
        #endregion

        public LootPackage(LootSystem.PickupType pickupType)
        {
            m_pickupType = pickupType;
            m_entries = new List<LootPackageEntry>();
        }


        #region Properties
        public LootSystem.PickupType PickupType { get { return m_pickupType; } private set { m_pickupType = value; } }
        public List<LootPackageEntry> LootItems { get { return m_entries; } }
        public List<TimedEvent.TimedTrigger> OnEquippedEvents { get { return m_onEquippedEvents; } }
        public List<TimedEvent.TimedTrigger> OnDeclinedEvents { get { return m_onDeclinedEvents; } }
        #endregion

        #region Public Functions
        /// <summary>
        /// Matches on Item only. A new item stores the given entry object itself. An existing item
        /// is replaced in its original position by a fresh entry holding the summed quantity,
        /// because Quantity cannot be set from outside the entry. Example: adding 2 x Ore1 and then
        /// 3 x Ore1 leaves a single 5 x Ore1 entry.
        /// </summary>
        public void AddLoot(LootPackageEntry entry)
        {
            LootPackageEntry containedEntry = m_entries.Find(x => x.Item == entry.Item);

            if (containedEntry == null)
            {
                m_entries.Add(entry);
            }
            else
            {
                int index = m_entries.IndexOf(containedEntry);

                m_entries[index] = new LootPackageEntry(entry.Item, entry.Quantity + containedEntry.Quantity);
            }
        }

        public void AddLoot(LootSystem.LootItem item, int quantity)
        {
            AddLoot(new LootPackageEntry(item, quantity));
        }

        /// <summary>
        /// Stores the given list references without copying them, so later changes to those lists
        /// are seen by this package.
        /// </summary>
        public void AssignEvents(List<TimedEvent.TimedTrigger> onEquippedEvents, List<TimedEvent.TimedTrigger> onDeclinedEvents)
        {
            m_onEquippedEvents = onEquippedEvents;
            m_onDeclinedEvents = onDeclinedEvents;
        }
        #endregion
    } 
}
