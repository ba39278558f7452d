/*
 * Keeps one persistent singleton pool of inactive VFXObject instances per registered prefab, keyed
 * by the prefab reference. Awake claims the static instance, and Start pre-instantiates each
 * entry's poolSize copies under this transform, one entry per frame. GetFromPool and ReturnToPool
 * then pop and push those copies, with IsInPool marking which side an instance is on. An empty
 * stack is refilled by instantiating on demand, so stacks can outgrow their configured size until
 * RestorePoolValues destroys the surplus.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Sellaren.Dragon
{
    public class VFXPool : MonoBehaviour
    {
        // -----------------------------------------------------------------------
        // [SERIALIZABLE_PROPERTIES]
        // -----------------------------------------------------------------------
        
        [System.Serializable]
        public class PoolEntry
        {
            public VFXObject vfxPrefab;                            // Prefab that will be pooled
            /// <summary>
            /// An entry with a zero poolSize or no prefab gets no stack, so requests for that
            /// prefab log "not registered".
            /// </summary>
            public int poolSize;                                    // Number of vfx to keep in the pool
        }

        // -----------------------------------------------------------------------
        // [SINGLETON_PROPERTIES]
        // -----------------------------------------------------------------------

        private static VFXPool instance;

        // -----------------------------------------------------------------------
        // [INSPECTOR_VARIABLES]
        // -----------------------------------------------------------------------
        
        [SerializeField]
        private VFXObject m_heavyAttackVFXPrefab;
        /// <summary>
        /// Read by Start to build the stacks and by RestorePoolValues as each prefab's target size.
        /// </summary>
        [SerializeField, HideInInspector]
        private PoolEntry[] m_entries;

        // -----------------------------------------------------------------------
        // [PRIVATE_VARIABLES]
        // -----------------------------------------------------------------------
        
        private Dictionary<VFXObject, Stack<VFXObject>> m_vfxPool;
        /// <summary>
        /// Set to this transform in Start; pooled and returned instances are parented here.
        /// </summary>
        private Transform m_poolParent;


        // -----------------------------------------------------------------------
        // [GETTER/SETTER_METHODS]
        // ----------------------------------------------------------------------- 
        public static VFXPool Instance { get { return instance; } }
        public static bool HasInstance { get { return instance != null; } }

        //------------------------------------------------------------------------
        // [MONOBEHAVIOUR_METHODS]
        //------------------------------------------------------------------------

        private void Awake()
        {
            // The first pool to wake keeps the instance; any later one destroys its own
            // GameObject.
            if (instance != null)
            {
                Debug.LogError(this + " is a VFXPool. " + instance + " already exists as a VFXPool. Please delete one of them.", this);
                Destroy(gameObject);
                return;
            }

            instance = this;

            // Keeps this object, and the pooled instances parented under it, alive across scene
            // loads.
            DontDestroyOnLoad(this);
        }

        /// <summary>
        /// Builds the stacks over several frames: a prefab's stack enters m_vfxPool only after the
        /// yield that follows its instantiation, so until then GetFromPool reports it not
        /// registered.
        /// </summary>
        private IEnumerator Start()
        {
            m_vfxPool = new Dictionary<VFXObject, Stack<VFXObject>>(m_entries.Length);

            m_poolParent = transform;

            int entryNum = m_entries.Length;
            for (int i = 0; i < entryNum; ++i)
            {
                PoolEntry entry = m_entries[i];
                if (entry.vfxPrefab == null || entry.poolSize == 0)
                    continue;

                // create a stack that will only grow if needed
                Stack<VFXObject> newSfxStack = new Stack<VFXObject>(entry.poolSize);

                for (int j = 0; j < entry.poolSize; ++j)
                {
                    VFXObject newVFXObject = Instantiate(entry.vfxPrefab, m_poolParent) as VFXObject;
                    newVFXObject.gameObject.SetActive(false);
                    // E.g. the third copy of a prefab named Spark is named "Spark #2".
                    newVFXObject.name = entry.vfxPrefab.name + " #" + j;
                    newVFXObject.SetPrefabRef(entry.vfxPrefab);

                    newSfxStack.Push(newVFXObject);
                }
                
                yield return null;
                
                // A prefab listed in two entries makes Dictionary.Add throw on the second.
                m_vfxPool.Add(entry.vfxPrefab, newSfxStack);
            }

            
            Debug.Log("[VFX Pool SETUP]");

            yield return null;
        }

        private void Initialise()
        {

        }

        //------------------------------------------------------------------------
        // [PUBLIC_FUNCTIONS]
        //------------------------------------------------------------------------

        public VFXObject GetFromPool(VFXObject vfxPrefab, bool activate = true)
        {
            // A null prefab returns null without logging.
            if (vfxPrefab == null)
                return null;

            VFXObject vfxInstance = null;
            Stack<VFXObject> pool;

            if (m_vfxPool.TryGetValue(vfxPrefab, out pool))
            {
                if (pool.Count > 0)
                    vfxInstance = pool.Pop();
                
                // Reached when the stack was empty or the popped instance was already destroyed,
                // which Unity's == reports as null.
                if(vfxInstance == null)
                {
                    Debug.LogWarning(name + ": Pool short instantiating " + vfxPrefab.name, this);
                    // The fresh instance is parented under the pool and tagged with its prefab
                    // like the preloaded ones.
                    vfxInstance = Instantiate(vfxPrefab) as VFXObject;
                    if (vfxInstance != null)
                    {
                        vfxInstance.transform.SetParent(m_poolParent);
                        vfxInstance.SetPrefabRef(vfxPrefab);
                        vfxInstance.autoReturnToPool = false;
                        vfxInstance.gameObject.SetActive(false);
                        vfxInstance.autoReturnToPool = true;
                    }
                    else
                    {
                        Debug.LogError(name + ": Error creating pool instance " + vfxPrefab.name, this);
                    }
                }
            }
            else
            {
                Debug.LogError(name + ": " + vfxPrefab.name + " not registered with pool", this);
            }

            // Clearing IsInPool lets ReturnToPool accept this instance later; with activate false
            // it is handed out still inactive.
            if (vfxInstance != null)
            {
                // do the activation stuff here
                vfxInstance.IsInPool = false;
                if (activate)
                    vfxInstance.gameObject.SetActive(true);
            }

            return vfxInstance;
        }

        /// <summary>
        /// Returns true only when the instance was pushed back onto its prefab's stack.
        /// </summary>
        public bool ReturnToPool(VFXObject vfxPrefab, VFXObject vfxInstance)
        {
            if (vfxPrefab == null || vfxInstance == null)
            {
                Debug.LogError(name + ": ReturnToPool Either vfxPrefab is null (" + vfxPrefab + ") or vfxInstance is null (" + vfxInstance + ")");
                return false;
            }

            // An instance already in the pool is refused, so it cannot sit in a stack twice and be
            // handed out twice.
            if (vfxInstance.IsInPool)
                return false;

            // try and find the pool for this prefab
            Stack<VFXObject> pool;

            if (m_vfxPool.TryGetValue(vfxPrefab, out pool))
            {
                vfxInstance.IsInPool = true;
                vfxInstance.transform.SetParent(m_poolParent);
                vfxInstance.gameObject.SetActive(false);
                pool.Push(vfxInstance);
                return true;
            }
            else
            {
                Debug.LogError(name + ": " + vfxPrefab.name + " not registered with pool", this);
            }

            return false;
        }

        /// <summary>
        /// Works only if m_heavyAttackVFXPrefab is also listed in m_entries; otherwise it logs not
        /// registered and returns null.
        /// </summary>
        public VFXObject GetHeavyAttackVFX()
        {
            return GetFromPool(m_heavyAttackVFXPrefab);
        }

        /// <summary>
        /// Restores the pool back to it's original values after the pool size gets changed during runtime.
        /// </summary>
        public void RestorePoolValues()
        {
            // Trims each stack to its entry's poolSize, then deactivates and reparents what
            // remains; instances currently handed out are untouched. E.g. poolSize 5 with 8
            // stacked destroys 3 and logs that count.
            int entryNum = m_entries.Length;
            for (int i = 0; i < entryNum; ++i)
            {
                PoolEntry entry = m_entries[i];
                if (entry.vfxPrefab == null)
                    continue;

                Stack<VFXObject> pool;
                int destroyedVFXAmount = 0;

                if (m_vfxPool.TryGetValue(entry.vfxPrefab, out pool))
                {
                    while (pool.Count > entry.poolSize)
                    {
                        VFXObject vfxObject = pool.Pop();
                        // Null or destroyed instances are popped without being counted.
                        if (vfxObject != null && vfxObject.gameObject != null)
                        {
                            destroyedVFXAmount++;
                            Destroy(vfxObject.gameObject);
                        }
                    }

                    foreach (var vfxObject in pool)
                    {
                        if (vfxObject != null)
                        {
                            vfxObject.transform.SetParent(m_poolParent);
                            vfxObject.gameObject.SetActive(false);
                        }
                    }
                }
                
                if (destroyedVFXAmount > 0)
                    Debug.LogError("Destroyed " + destroyedVFXAmount + " of " + entry.vfxPrefab.name + " from pool");
            }
        }
    }
}
