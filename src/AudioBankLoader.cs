/*
 * Keeps one instance of each bank prefab under this loader's transform for as long as any caller
 * holds it. LoadBank creates the object on the first request and raises a per-item counter;
 * UnloadBank lowers it and destroys the object when the last holder leaves. Every successful
 * LoadBank therefore needs one matching UnloadBank.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Sellaren
{
    /// <summary>
    /// Creates audio bank objects on demand and counts their users; a bank is removed when its
    /// last user unloads it.
    /// </summary>
    public class AudioBankLoader : Singleton<AudioBankLoader>
    {
        private Dictionary<AudioBankLoaderItem, GameObject> m_loadedBanks = new Dictionary<AudioBankLoaderItem, GameObject>();
        /// <summary>
        /// Keyed by the item instance itself; every item counted here also has its created object
        /// in m_loadedBanks.
        /// </summary>
        private Dictionary<AudioBankLoaderItem, int> m_useCount = new Dictionary<AudioBankLoaderItem, int>();

        public void LoadBank(AudioBankLoaderItem item, Action<AudioBankLoaderItem> onLoaded, Action<AudioBankLoaderItem> onFailed)
        {
            if (item == null || item.bank == null)
            {
                Debug.LogError("Audio bank " + (item != null ? item.objectIdentifier : "null") + " has no bank to load");
                if (onFailed != null)
                {
                    // The failure callback is handed the item as given, so it may receive null.
                    onFailed(item);
                }
                return;
            }

            int count;
            // A missing entry leaves count at 0, which marks the first load.
            m_useCount.TryGetValue(item, out count);
            if (count == 0)
            {
                GameObject bank = Instantiate(item.bank);
                bank.transform.SetParent(transform);
                m_loadedBanks[item] = bank;
            }
            m_useCount[item] = count + 1;

            if (onLoaded != null)
            {
                onLoaded(item);
            }
        }

        public void UnloadBank(AudioBankLoaderItem item)
        {
            int count;
            if (item == null || !m_useCount.TryGetValue(item, out count))
            {
                return;
            }

            // Example: two loads give a count of 2; the first unload drops it to 1 and keeps the
            // object alive.
            if (count > 1)
            {
                m_useCount[item] = count - 1;
                return;
            }

            m_useCount.Remove(item);
            Destroy(m_loadedBanks[item]);
            m_loadedBanks.Remove(item);
        }
    }
}
