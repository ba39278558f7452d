/*
 * Keeps a keyed pool of MonoBehaviour instances built from a collection asset whose entries give a
 * key, a prefab and a starting size. RegisterCollection builds one stack per key and records every
 * created instance in m_instances. GetFromPool pops an instance, or builds an extra one with a
 * warning when the stack is empty. ReturnToPool pushes an instance back, deactivates it and
 * reparents it under the pool. CleanPool destroys the tracked instances and drops all state, so
 * the pool stays invalid until another collection is registered.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace Sellaren {
	public abstract class DynamicGenericObjectPool<PType, KType, T, CType, EType> : Singleton<PType> where PType : BaseObject where KType : struct, IConvertible where T : MonoBehaviour where CType : DynamicGenericObjectPoolCollection<T, KType, EType> where EType : GenericPoolObject<T, KType> {

		private enum PoolState {

			Valid,
			Cleaning,
		}

		private enum ErrorType {

			GetTypeNotRegistered,
			ReturnTypeNotRegistered,
			Unknown,
			PoolShort
		}

		/// <summary>
		/// Values are powers of two so they combine as flags in m_errorVerbosity; with Warning and
		/// Error set (6), a Log message (1) gives 1 &amp; 6 = 0 and is dropped.
		/// </summary>
		private enum ErrorSeverity {
			
			Log = 1,
			Warning = 2,
			Error = 4
		}

		[SerializeField, EnumFlags]
		private ErrorSeverity m_errorVerbosity;
		
		private CType m_collection;
		private Dictionary<KType, Stack<T>> m_pool;
		private List<T> m_instances;
		private PoolState m_poolState = PoolState.Cleaning;

		protected DynamicGenericObjectPool () {
		}

		/// <summary>
		/// False until a collection is registered and again after CleanPool; while false, returns
		/// are ignored and GetFromPool gives null.
		/// </summary>
		public bool Valid { get { return m_poolState != PoolState.Cleaning; } }

		/// <summary>
		/// Only the first collection is taken; later calls are ignored until CleanPool clears it.
		/// </summary>
		public void RegisterCollection (CType collection) {
			if (m_collection == null) {
				m_collection = collection;
				InitializePool ();
			}
		}

		public virtual T GetFromPool (KType type, Vector3 position, bool activate = true) {
			T instance = null;
			if (Valid) {
				if (m_pool.ContainsKey (type)) {
					if (m_pool[type].Count > 0) {
						instance = m_pool[type].Pop ();
					} else {
						// An empty stack is refilled lazily from the entry whose key has the same
						// integer value; the new instance reaches the stack only when returned.
						Error (ErrorType.PoolShort, ErrorSeverity.Warning, type.ToString ());
						instance = GenerateInstance (type);
					}
					if (instance != null) {
						// Position is set after activation, and the instance remains a child of
						// the pool transform.
						instance.gameObject.SetActive (activate);
						instance.transform.position = position;
					}
				} else {
					Error (ErrorType.GetTypeNotRegistered, ErrorSeverity.Error, type.ToString ());
				}
			}
			return instance;
		}

		public virtual void ReturnToPool (KType type, T instance) {
			if (Valid) {
				if (m_pool.ContainsKey (type)) {
					// A null instance is ignored for a registered key.
					if (instance != null) {
						m_pool[type].Push (instance);
						instance.gameObject.SetActive (false);
						instance.transform.SetParent (transform);
					}
				} else {
					Error (ErrorType.ReturnTypeNotRegistered, ErrorSeverity.Error, type.ToString ());
				}
			}
		}

		public void CleanPool () {
			if (Valid) {
				m_poolState = PoolState.Cleaning;
				//We want to destroy the object in the Reverse order due to the CleanUp ensureing all children are clean before their parent is destroyed.
				for (int i = m_instances.Count - 1; i >= 0; i--) {
					// An instance may already have been destroyed elsewhere, so a null slot is
					// only removed from the list.
					if (m_instances[i] != null) {
						Destroy (m_instances[i].gameObject);
					}
					m_instances.RemoveAt (i);
				}
				m_pool = null;
				m_instances = null;
				m_collection = null;
			}
		}

		private void InitializePool () {
			m_pool = new Dictionary<KType, Stack<T>> ();
			m_instances = new List<T> ();
			for (int i = 0; i < m_collection.Entries.Length; i++) {
				AddToPool (m_collection.Entries[i]);
			}
			// The pool becomes valid only after every entry has been added.
			m_poolState = PoolState.Valid;
		}

		private void AddToPool (KType type) {
			EType entry = null;

			// Keys are compared through Convert.ToInt32 because the generic struct type has no ==
			// operator; the first matching entry is used.
			var queryType = Convert.ToInt32 (type);
			var size = m_collection.Entries.Length;
			for (int i = 0; i < size; i++) {
				entry = m_collection.Find (x => {
					return Convert.ToInt32 (x.type) == queryType;
				});
				//we don't need to search another entries if we find one
				if(entry != null)
					break;
			}
			if (entry != null) {
				AddToPool (entry);
			} else {
				Error (ErrorType.Unknown, ErrorSeverity.Error, type.ToString ());
			}
		}

		private void AddToPool (EType entry) {
			KType key = entry.type;
			var stack = new Stack<T> ();
			// A second entry with the same key adds to the existing stack instead of replacing it:
			// with 3 already pooled, the new instances are named #4, #5 and so on.
			if (m_pool.ContainsKey (key)) {
				stack = new Stack<T> (m_pool[key]);
			}

			for (int j = 0; j < entry.startingPoolSize; j++) {
				var instance = GenerateInstance (entry);
				instance.gameObject.name = entry.defaultPrefab.name + " #" + (stack.Count + 1);
				stack.Push (instance);
				m_instances.Add (instance);
			}

			m_pool[key] = stack;
		}

		private T GenerateInstance (KType type) {
			var entry = m_collection.Find (x => Convert.ToInt32 (x.type) == Convert.ToInt32 (type));
			return GenerateInstance (entry);
		}

		private T GenerateInstance (EType entry) {
			// Created inactive under the pool and tracked in m_instances so CleanPool destroys it.
			var instance = Instantiate (entry.defaultPrefab, transform);
			instance.gameObject.SetActive (false);
			instance.gameObject.name = entry.defaultPrefab.name;
			m_instances.Add (instance);
			return instance;
		}

		private void Error (ErrorType type, ErrorSeverity severity, params object[] args) {
			if ((m_errorVerbosity & severity) == 0) return;

			string error = string.Empty;
			switch (type) {
				case ErrorType.GetTypeNotRegistered:
					error = string.Format ("Requested type \"{0}\" was not registered with the pool collection.", args[0]);
					break;
				case ErrorType.ReturnTypeNotRegistered:
					error = string.Format ("An object was returned to the pool with the key \"{0}\" but this key was not registered with the collection.", args[0]);
					break;
				case ErrorType.PoolShort:
					error = string.Format ("The pool ran out of {0} - Creating an additional instance.", args[0]);
					break;
				case ErrorType.Unknown:
					error = string.Format ("An error occurred trying to populate the pool with \"{0}\".", args[0]);
					break;
			}

			switch (severity) {
				case ErrorSeverity.Error:
					Debug.LogError (string.Format ("[{0}] {1}", gameObject.name, error), this);
					break;
				case ErrorSeverity.Warning:
					Debug.LogWarning (string.Format ("[{0}] {1}", gameObject.name, error), this);
					break;
				case ErrorSeverity.Log:
					Debug.Log (string.Format ("[{0}] {1}", gameObject.name, error), this);
					break;
				default:
					break;
			}
		}
	}
}
