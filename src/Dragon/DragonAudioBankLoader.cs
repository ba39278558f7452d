/*
 * Loads audio banks into the scene and hands out voice-over identifiers in a shuffled cycle. A
 * single DragonAudioBankLoader registers itself as the static instance. LoadBanks instantiates
 * each entry's SFX and VO bank prefabs under one lazily created "Audio Banks" object. It then
 * records a VOBankEntry for that AudioBankEntry, and GetVOIdentifier reads from that record.
 * LoadBanks must run for an entry before GetVOIdentifier is asked for it. All caches are emptied
 * whenever a scene unloads.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Sellaren.Dragon
{
	[System.Serializable]
	public class VOBank
	{
		public string voIdentifier;
		public GameObject bank;
	}

	[CreateAssetMenu(menuName = "Dragon/Audio/Audio Bank Entry")]
	public class AudioBankEntry : CXScriptableObject
	{
		public List<GameObject> sfxBanks;
		public List<VOBank> voBanks;
	}

	public class DragonAudioBankLoader : MonoBehaviour
	{
		private static DragonAudioBankLoader instance;
		private Transform m_audioBanksSceneObject;
		/// <summary>
		/// Maps each loaded AudioBankEntry to its shuffled VO cycle, and also marks which entries
		/// LoadBanks has already handled.
		/// </summary>
		private Dictionary<AudioBankEntry, VOBankEntry> m_voBanks = new Dictionary<AudioBankEntry, VOBankEntry>();
		/// <summary>
		/// Holds prefab references, not the spawned instances, so duplicate checks compare against
		/// the asset lists.
		/// </summary>
		private HashSet<GameObject> m_currentSFXBanks = new HashSet<GameObject>();
		private HashSet<GameObject> m_currentVOBanks = new HashSet<GameObject>();

		public static DragonAudioBankLoader Instance
		{
			get
			{
				return instance;
			}
		}

		public static bool HasInstance
		{
			get
			{
				return (instance != null);
			}
		}

		/// <summary>
		/// Keeps a single instance. A second loader logs an error and destroys its own GameObject
		/// before it registers anything.
		/// </summary>
		private void Awake()
		{
			if(instance != null)
			{
				Debug.LogError(this + " is a DragonAudioBankLoader. " + instance + " already exists as a DragonAudioBankLoader. Please delete one of them.", this);
				Object.Destroy(gameObject);
				return;
			}

			instance = this;
            // Only the surviving instance subscribes, so the caches are cleared once per unloaded
            // scene.
            SceneManager.sceneUnloaded += OnSceneUnloaded;
        }

        /// <summary>
        /// Forgets the loaded banks and entries. A later LoadBanks call for the same entry
        /// therefore instantiates its prefabs again.
        /// </summary>
        private void OnSceneUnloaded(Scene arg0)
        {
			m_voBanks.Clear();
			m_currentSFXBanks.Clear();
			m_currentVOBanks.Clear();
        }

        public void LoadBanks(AudioBankEntry audioBank)
		{
			// Each AudioBankEntry is handled once per scene. A repeat call finds it in m_voBanks
			// and does nothing.
			if(!m_voBanks.TryGetValue(audioBank, out VOBankEntry entry))
			{
				if(m_audioBanksSceneObject == null)
				{
					m_audioBanksSceneObject = new GameObject("Audio Banks").transform;
				}

				for(int i = 0; i < audioBank.sfxBanks.Count; i++)
				{
					// The prefab sets are shared by all entries. A prefab listed by two entries is
					// therefore instantiated only once.
					if(!m_currentSFXBanks.Contains(audioBank.sfxBanks[i]))
					{
						GameObject bank = Instantiate(audioBank.sfxBanks[i]);
						bank.transform.SetParent(m_audioBanksSceneObject);
						m_currentSFXBanks.Add(audioBank.sfxBanks[i]);
					}
				}

				for (int i = 0; i < audioBank.voBanks.Count; i++)
				{
					if(!m_currentVOBanks.Contains(audioBank.voBanks[i].bank))
					{
						GameObject bank = Instantiate(audioBank.voBanks[i].bank);
						bank.transform.SetParent(m_audioBanksSceneObject);
						m_currentVOBanks.Add(audioBank.voBanks[i].bank);
					}
				}

				// This is only reached when TryGetValue failed, so Add cannot hit a duplicate key.
				m_voBanks.Add(audioBank, new VOBankEntry(audioBank.voBanks));
			}
		}

		public string GetVOIdentifier(AudioBankEntry bankEntry)
		{
			// An entry that was never loaded logs an error and returns an empty string rather than
			// throwing.
			if(m_voBanks.TryGetValue(bankEntry, out VOBankEntry entry))
			{
				return entry.GetNextVOIdentifier();
			}

			Debug.LogError("Cannot find vo bank with entry " + bankEntry);
			return string.Empty;
		}

		private class VOBankEntry
		{
			public List<VOBank> voBanks;

			private int nextIndex;
			private int[] randomIndexes;

			/// <summary>
			/// Starts from the order 0..n-1 and shuffles it once. That order then stays fixed for
			/// the life of this entry.
			/// </summary>
			public VOBankEntry(List<VOBank> banks)
			{
				voBanks = banks;
				nextIndex = 0;

				randomIndexes = new int[voBanks.Count];
				for (int i = 0; i < voBanks.Count; i++)
				{
					randomIndexes[i] = i;
				}

				Initialise();
			}

			public string GetNextVOIdentifier()
			{
				// Guards the empty list, where randomIndexes has length zero and indexing it would
				// fail.
				if(voBanks.Count == 0)
				{
					return string.Empty;
				}

				string ret = voBanks[randomIndexes[nextIndex]].voIdentifier;

				// Wraps to the start after the last slot, so identifiers repeat in the same
				// shuffled cycle. With three banks shuffled to [2,0,1], calls return banks 2, 0,
				// 1, 2, 0 and so on.
				nextIndex++;
				if (nextIndex >= randomIndexes.Length)
				{
					nextIndex = 0;
				}

				return ret;
			}

			private void Initialise()
			{
				int count = voBanks.Count;
				// for each spot in the array, pick
				// a random item to swap into that spot.
				for (int i = 0; i < count - 1; ++i)
				{
					int temp = randomIndexes[i];
					// The integer overload of Random.Range excludes its upper bound, so random
					// falls in [i, length-1]. A slot may keep its own value, and the last slot is
					// skipped because no later slot is left to swap with.
					int random = UnityEngine.Random.Range(i, randomIndexes.Length);
					randomIndexes[i] = randomIndexes[random];
					randomIndexes[random] = temp;
				}
			}
		}
	}
}
