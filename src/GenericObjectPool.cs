/*
 * Builds, in the singleton's Awake, one stack of inactive prefab instances per loaded entry, keyed
 * by the integer value of the entry's type. GetFromPool pops an instance, or creates one when the
 * stack is empty, then places it and optionally activates it. ReturnToPool deactivates the
 * instance, pushes it back and reparents it. GetDesiredParentTransform chooses where pooled
 * objects live and can be overridden.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

namespace Sellaren
{
	public abstract class GenericObjectPool<T, TType, PType> : Singleton<PType> 
		where T :			MonoBehaviour
		where TType :		struct, IConvertible
		where PType :		BaseObject
	{

		protected GenericPoolObject<T, TType>[]		m_objectPoolArray;

		private Dictionary< int, Stack<T> >		 	m_pool = new Dictionary<int, Stack<T>>();


		//---------------------------------------------------------------------
		//-- Methods (protected)
		//---------------------------------------------------------------------
		protected override void Awake()
		{
			base.Awake();

			// A duplicate that is not the active singleton builds no pool.
			if (Singleton<PType>.Instance != this)
				return;

			Transform parent = GetDesiredParentTransform();
			if (parent == null)
				parent = transform;

			for (int i = 0; i < m_objectPoolArray.Length; i++)
			{
				// Entries with m_load false or no prefab get no stack, so getting or returning
				// their key makes the dictionary indexer throw KeyNotFoundException; two loaded
				// entries with the same key make Add throw.
				if (m_objectPoolArray[i].m_load)
				{
					Stack<T> stack = new Stack<T>();

					if (m_objectPoolArray[i].defaultPrefab)
					{
						for (int j = 0; j < m_objectPoolArray[i].startingPoolSize; j++)
						{
							T obj = Instantiate(m_objectPoolArray[i].defaultPrefab, parent);
							obj.gameObject.SetActive(false);
							// Instances are numbered from #0.
							obj.name = m_objectPoolArray[i].defaultPrefab.name + " #" + j;
							stack.Push(obj);
						}
						int			oid = Convert.ToInt32(m_objectPoolArray[i].type);
						m_pool.Add(oid, stack);
					}

				}
			}
		}

		public virtual void ReturnToPool(int key, T obj)
		{
			obj.gameObject.SetActive(false);
			m_pool[key].Push(obj);

			Transform parent = GetDesiredParentTransform();
			if (parent == null)
				parent = this.transform;

			obj.transform.SetParent(parent);
		}

		public virtual T GetFromPool(int key, Vector3 position, Boolean activate = true)
		{
			T rVal = null;

			if (m_pool[key].Count > 0)
			{
				rVal = m_pool[key].Peek();
				m_pool[key].Pop();
			}

			// On an empty stack a fresh instance is made from the entry with the matching integer
			// key, under the desired parent; it joins the pool only when returned.
			if (rVal == null)
			{
				for (int i = 0; i < m_objectPoolArray.Length; i++)
				{
					TType			attemptType = m_objectPoolArray[i].type;

					int intAttempptType = Convert.ToInt32(attemptType);
					if (intAttempptType == key)
					{
						rVal = Instantiate(m_objectPoolArray[i].defaultPrefab, GetDesiredParentTransform());
						rVal.gameObject.SetActive(false);
						break;
					}
				}
			}

			rVal.transform.position = position;

			if (rVal && activate)
			{
				rVal.gameObject.SetActive(true);
			}

			return rVal;
		}
		
		public virtual T MultiGetFromPool (int key, Vector3 position, int amount = 0) {
			return null;
		}

		/// <summary>
		/// Default parent for pooled objects; Awake and ReturnToPool fall back to this transform
		/// when an override returns null.
		/// </summary>
		protected virtual Transform GetDesiredParentTransform()
		{
			return transform;
		}
	}

	[Serializable]
	public class GenericPoolObject<ObjectType, KeyType> where
		ObjectType : MonoBehaviour 
		where KeyType : struct, IConvertible
	{
		[UnityEngine.Serialization.FormerlySerializedAs("m_type")]
		public KeyType				type;

		[UnityEngine.Serialization.FormerlySerializedAs("m_defaultPrefab")]
		public ObjectType			defaultPrefab;

		[UnityEngine.Serialization.FormerlySerializedAs("m_startingPoolSize")]
		public int					startingPoolSize = 10;

		/// <summary>
		/// Not serialized, so it keeps its default of true unless code changes it.
		/// </summary>
		[NonSerialized]
		public bool					m_load = true;

		public GenericPoolObject()
		{
		}
	}
}
