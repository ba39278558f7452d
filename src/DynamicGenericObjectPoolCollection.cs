/*
 * Holds the serialized array of pool entries, each a key, a prefab and a starting size, which
 * DynamicGenericObjectPool reads when it builds its stacks.
 */
using System;
using UnityEngine;

namespace Sellaren {

	public abstract class DynamicGenericObjectPoolCollection<ObjectType, KeyType, EntryType> : BaseObject where ObjectType : MonoBehaviour where KeyType : struct, IConvertible where EntryType : GenericPoolObject<ObjectType, KeyType> {
		
		[SerializeField]
		private EntryType[] m_entries;

		protected DynamicGenericObjectPoolCollection () {
		}

		public EntryType[] Entries {
			get { return m_entries; }
			set { m_entries = value; }
		}

		/// <summary>
		/// Linear scan that returns the first entry the predicate accepts, or null; Entries must be
		/// set first.
		/// </summary>
		public EntryType Find (Predicate<EntryType> predicate) {
			for (int i = 0; i < m_entries.Length; i++) {
				if (predicate (m_entries[i])) {
					return m_entries[i];
				}
			}
			return null;
		}
	}
}
