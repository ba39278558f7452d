/*
 * Grows a vine over a grid of tiles, one tile per serialized node, by repeatedly picking a random
 * grown tile and growing one of its free neighbours on a timer. InitializeSystem turns node
 * positions into two neighbour maps keyed by node index: a fixed one used for propagation, and a
 * mutable one listing the neighbours still free to grow into. Tiles report growth, removal and
 * player steps through events. The handlers edit the mutable map and the spawner list so that Grow
 * only picks valid targets. Each growth shortens later timer delays, and hurting a tile can hurt
 * rings of neighbours through Propogate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Sellaren.Dragon
{
    [RequireComponent(typeof(BoxCollider))]
    public class DragonVine : BaseObject
    {
        private Vector3 FieldSize3 { get { return new Vector3(m_fieldSize.x, 0, m_fieldSize.y); } }
        /// <summary>
        /// ToArray builds a new array, so callers can't add or remove nodes through it, but the
        /// node objects inside are the same ones stored here.
        /// </summary>
        public DragonVineNode[] Nodes { get { return m_nodes.ToArray(); } }
        public int NodeCount { get { return m_nodes.Count; } }

        /// <summary>
        /// Counts Growable nodes with a linear scan; NodeCountSpawns below does the same for Spawn
        /// nodes.
        /// </summary>
        public int NodeCountGrowable
        {
            get
            {
                int count = 0;
                for (int i = 0; i < m_nodes.Count; i++)
                {
                    if (m_nodes[i].nodeType == DragonVineNode.DragonVineNodeType.Growable)
                    {
                        count++;
                    }
                }
                return count;
            }
        }

        public int NodeCountSpawns
        {
            get
            {
                int count = 0;
                for (int i = 0; i < m_nodes.Count; i++)
                {
                    if (m_nodes[i].nodeType == DragonVineNode.DragonVineNodeType.Spawn)
                    {
                        count++;
                    }
                }
                return count;
            }
        }

        #region variables

        [SerializeField] private DragonVineTile m_tilePrefab;
        /// <summary>
        /// World units per grid step; it scales both tile placement in Awake and GetMeshSize.
        /// </summary>
        [SerializeField] private int m_tileSize = 1;
        /// <summary>
        /// Grid width (x) and depth (y) in node steps; OnValidate drops nodes outside [0, size) on
        /// either axis.
        /// </summary>
        [SerializeField] private Vector2 m_fieldSize = Vector3.one * 3;
        /// <summary>
        /// Spread around each timer delay as a fraction: 0.2 gives delays between 80% and 120% of
        /// the base delay.
        /// </summary>
        [SerializeField, Range(0, 1)] private float m_variance;
        /// <summary>
        /// Step by which Grow raises the grow rate on every growth: the rate becomes rate × (1 +
        /// this).
        /// </summary>
        [SerializeField, Range(0, 1)] private float m_increaseScalar;
        [SerializeField] private DamageInfo m_damageInfo;
        /// <summary>
        /// A node's index in this list is also its tile's index in m_tiles and its key in both
        /// neighbour maps.
        /// </summary>
        [SerializeField, HideInInspector] private List<DragonVineNode> m_nodes;

        [Header("Grow Rate Variables")]
        [SerializeField] private float m_startDelay = 5;
        /// <summary>
        /// Divides m_startDelay in StartTimer and is multiplied up on every growth, so at runtime
        /// it can pass the inspector's upper bound of 10.
        /// </summary>
        [SerializeField, Range(1, 10)] private float m_growRate = 1; //higher is faster

        [Header("Damage Variables")]
        [SerializeField] private int m_baseDamage = 1;
        /// <summary>
        /// A value of 1 or less hurts no tiles, because Propogate's damage loop starts at group 1.
        /// </summary>
        [SerializeField] private int m_propogationDistance = 3; //how many nodes does the propogation reach?

        private const float MESH_HEIGHT = 0.25f;

        /// <summary>
        /// For each node index, the indices of its up-to-four grid neighbours; this map does not
        /// change after InitializeSystem.
        /// </summary>
        private Dictionary<int, int[]> m_nodeMappingPersistant;
        /// <summary>
        /// Same neighbours, but an entry is removed while that neighbour is grown or has a player
        /// on it, leaving only cells this node can still grow into.
        /// </summary>
        private Dictionary<int, List<int>> m_nodeMappingDynamic;
        /// <summary>
        /// Every Spawn-type node; these grow instantly on enable and refill the spawner list once
        /// the vine has no grown tiles left.
        /// </summary>
        private List<int> m_coreSpawners;
        /// <summary>
        /// Candidate source nodes that Grow picks from at random; the register and deregister
        /// helpers keep it in step with the neighbour maps.
        /// </summary>
        private List<int> m_additionalSpawners;
        /// <summary>
        /// Number of currently grown tiles, raised by OnSpawned and lowered by OnDespawned; zero
        /// enables the reset branch in Grow.
        /// </summary>
        private int m_spawnCount;

        private GenericTimer m_spawnTimer;
        private List<DragonVineTile> m_tiles;

        #endregion variables

        /// <summary>
        /// Box covering the whole field: a 3×3 field with tile size 2 gives (6, 0.25, 6).
        /// </summary>
        public Vector3 GetMeshSize() { return (Vector3.up * MESH_HEIGHT) + (new Vector3(m_fieldSize.x, 0, m_fieldSize.y) * m_tileSize); }

        /// <summary>
        /// Inserts or updates: a node already at this position gets its type overwritten instead of
        /// being duplicated, so this method keeps at most one node per position.
        /// </summary>
        public void AddNode(Vector2 nodePosition, DragonVineNode.DragonVineNodeType type)
        {
            if (m_nodes == null)
            {
                m_nodes = new List<DragonVineNode>();
            }

            DragonVineNode existing = GetNodeFromNodePosition(nodePosition);
            if (existing == null)
            {
                existing = new DragonVineNode();
                m_nodes.Add(existing);
            }

            existing.localPosition = nodePosition;
            existing.nodeType = type;
        }

        public void RemoveNode(Vector2 nodePosition)
        {
            DragonVineNode existing = GetNodeFromNodePosition(nodePosition);
            if (existing != null)
            {
                m_nodes.Remove(existing);
            }
        }

        /// <summary>
        /// Returns the first node whose position matches, or null when none does or the list was
        /// never created.
        /// </summary>
        public DragonVineNode GetNodeFromNodePosition(Vector2 position)
        {
            if (m_nodes != null)
            {
                return m_nodes.Find(x => x.localPosition == position);
            }

            return null;
        }

        /// <summary>
        /// Hurts tiles in rings around nodeIndex: group i holds the neighbours of group i-1, so
        /// with a distance of 3, groups 1 and 2 are the direct neighbours and their neighbours.
        /// Groups are not deduplicated across rings, so group 2 contains the start node again;
        /// DelayedHurt skips it because that tile is no longer grown.
        /// </summary>
        public void Propogate(int nodeIndex, DamageInfo damageInfo)
        {
            List<int> startingNode = new List<int>() { nodeIndex };

            Dictionary<int, List<int>> groups = new Dictionary<int, List<int>>();
            groups[0] = startingNode;

            //iterate through for the desired propogation count
            for (int i = 1; i < m_propogationDistance; i++)
            {
                //add the next stage of the propogation tree
                groups.Add(i, GetPropogationNodes(groups[i - 1]));
            }

            //skip the first one, as it is the initiating node
            for (int i = 1; i < groups.Count; i++)
            {
                //get the next group
                for (int j = 0; j < groups[i].Count; j++)
                {
                    int index = groups[i][j];
                    // propagate is false here, so tiles hurt by a propagation never start another
                    // one; each hit still resolves a frame later in DelayedHurt.
                    m_tiles[index].ExternalHurt(100, damageInfo, false);
                }
            }
        }

        /// <summary>
        /// Union of the fixed neighbours of every node in the list, each index added once; nodes
        /// from earlier rings are not excluded.
        /// </summary>
        public List<int> GetPropogationNodes(List<int> nodes)
        {
            List<int> propogationNodes = new List<int>();

            for (int i = 0; i < nodes.Count; i++)
            {
                //add on the connecting nodes
                for (int j = 0; j < m_nodeMappingPersistant[nodes[i]].Length; j++)
                {
                    int connectingNode = m_nodeMappingPersistant[nodes[i]][j];

                    if (!propogationNodes.Contains(connectingNode)) { propogationNodes.Add(connectingNode); }
                }
            }

            return propogationNodes;
        }

        /// <summary>
        /// InitializeSystem runs before the tiles exist, and tile i is built from node i, so the
        /// m_tiles indices line up with the map keys.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            InitializeSystem();

            m_tiles = new List<DragonVineTile>();
            for (int i = 0; i < m_nodes.Count; i++)
            {
                // Shifts the tile from the vine's position by minus half a tile, then by the node
                // position negated on both axes times tile size; node (2,1) with tile size 1 gives
                // an offset of (-2.5, 0, -1.5).
                DragonVineTile tile = Instantiate(m_tilePrefab, this.transform.position - new Vector3(m_tileSize, 0, m_tileSize) / 2f + m_nodes[i].LocalPosition3 * m_tileSize, Quaternion.identity, this.transform);
                // The integer overload of Random.Range excludes its maximum, so each tile gets a
                // whole-degree yaw from 0 to 359.
                tile.transform.rotation = Quaternion.Euler(0, UnityEngine.Random.Range(0, 360), 0);
                tile.InitializeTile(this, i, m_damageInfo, m_baseDamage);

                // These three handlers keep the neighbour maps and spawner list in step with each
                // tile's state.
                tile.OnSpawned += OnSpawned;
                tile.OnDespawned += OnDespawned;
                tile.OnStepStatusChanged += OnStepStatusChanged;

                m_tiles.Add(tile);
            }
        }

        /// <summary>
        /// Rebuilds every runtime structure from m_nodes; OnDisable calls it again so that a
        /// re-enabled vine starts from full neighbour maps.
        /// </summary>
        private void InitializeSystem()
        {
            m_spawnTimer = new GenericTimer();

            m_nodeMappingPersistant = new Dictionary<int, int[]>();
            m_nodeMappingDynamic = new Dictionary<int, List<int>>();
            m_coreSpawners = new List<int>();
            m_additionalSpawners = new List<int>();
            m_spawnCount = 0;

            for (int i = 0; i < m_nodes.Count; i++)
            {
                List<int> surroundingIndexes = new List<int>();
                // IndexOf on a null lookup result gives -1, which marks a missing neighbour.
                surroundingIndexes.Add(m_nodes.IndexOf(GetNodeFromNodePosition(m_nodes[i].localPosition + new Vector2(-1, 0))));
                surroundingIndexes.Add(m_nodes.IndexOf(GetNodeFromNodePosition(m_nodes[i].localPosition + new Vector2(1, 0))));
                surroundingIndexes.Add(m_nodes.IndexOf(GetNodeFromNodePosition(m_nodes[i].localPosition + new Vector2(0, -1))));
                surroundingIndexes.Add(m_nodes.IndexOf(GetNodeFromNodePosition(m_nodes[i].localPosition + new Vector2(0, 1))));

                //remove any null results
                for (int j = 3; j >= 0; j--)
                {
                    if (surroundingIndexes[j] == -1)
                    {
                        surroundingIndexes.RemoveAt(j);
                    }
                }

                if (m_nodes[i].nodeType == DragonVineNode.DragonVineNodeType.Spawn)
                {
                    m_coreSpawners.Add(i);

                    // A Spawn node with no neighbours has nowhere to spread, so it grows only
                    // itself and is never picked as a random source.
                    if (surroundingIndexes.Count > 0)
                    {
                        m_additionalSpawners.Add(i);
                    }
                }

                // The array is a fixed snapshot, while the list itself goes into the dynamic map
                // and is edited later.
                m_nodeMappingPersistant.Add(i, surroundingIndexes.ToArray());
                m_nodeMappingDynamic.Add(i, surroundingIndexes);
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();

            // Core spawners grow at once with no animation or sound (force). The source is -1, so
            // no deregistration happens, but each call still raises the grow rate.
            for (int i = 0; i < m_coreSpawners.Count; i++)
            {
                Grow(-1, m_coreSpawners[i], true);
            }

            m_spawnTimer = new GenericTimer();
            // The first random growth waits the full start delay; later delays come from
            // StartTimer.
            m_spawnTimer.Start(m_startDelay, new Action(Grow));
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            // Unless IsQuitting is set, tiles are reset, the timer stops and the maps are rebuilt;
            // m_growRate keeps its raised value.
            if (!DragonGlobalAccessor.IsQuitting)
            {
                for (int i = 0; i < m_tiles.Count; i++)
                {
                    m_tiles[i].ResetTile();
                }

                m_spawnTimer.Stop();

                InitializeSystem();
            }
        }

        /// <summary>
        /// Timer callback: grows one random free neighbour of one random spawner, then restarts the
        /// timer.
        /// </summary>
        private void Grow()
        {
            //if there are any nodes left to grow on, choose one at random to do so
            if (m_additionalSpawners.Count > 0)
            {
                int spawnerIndex = UnityEngine.Random.Range(0, m_additionalSpawners.Count);
                int spawner = m_additionalSpawners[spawnerIndex];

                // A listed spawner can have an empty free list; that tick grows nothing, but the
                // timer still restarts below.
                if (m_nodeMappingDynamic[spawner].Count > 0)
                {
                    int spawnIndex = UnityEngine.Random.Range(0, m_nodeMappingDynamic[spawner].Count);
                    int spawn = m_nodeMappingDynamic[spawner][spawnIndex];

                    Grow(spawner, spawn);
                }
            }
            else if (m_spawnCount == 0 && m_coreSpawners.Count > 0) //reset condition
            {
                m_additionalSpawners.AddRange(m_coreSpawners);
                Grow();

                return;
            }

            StartTimer();
        }

        private void Grow(int spawnerIndex, int spawnIndex, bool force = false)
        {
            // Compounds on each growth: with a scalar of 0.1 the rate goes 1 → 1.1 → 1.21,
            // shortening every later delay.
            m_growRate *= (1 + m_increaseScalar);
            m_tiles[spawnIndex].Spawn(force);
            // The source leaves the spawner list if it has nothing left to grow into or is in the
            // Triggered state.
            DeregisterSpawner(spawnerIndex);
        }

        private void RegisterSpawner(int index)
        {
            //if this tile can support other growth and isn't already in the spawner list, then broadcast this new spawner
            if (index >= 0 && m_nodeMappingDynamic[index].Count > 0 && !m_additionalSpawners.Contains(index) && m_tiles[index].CurrentState == BinaryGatedAction.BinaryState.Untriggered)
            {
                m_additionalSpawners.Add(index);
            }
        }

        private void DeregisterSpawner(int index)
        {
            if (index >= 0)
            {
                //if this tile can't support other growth or has already spawned, remove it
                if (m_nodeMappingDynamic[index].Count == 0 || m_tiles[index].CurrentState == BinaryGatedAction.BinaryState.Triggered)
                {
                    m_additionalSpawners.Remove(index);
                }
            }
        }

        /// <summary>
        /// Runs when a tile grows. The grown tile leaves each neighbour's free list, neighbours
        /// with nothing left are dropped as spawners, and the new tile is offered as a spawner
        /// itself.
        /// </summary>
        private void OnSpawned(int spawned)
        {
            m_spawnCount++;

            //remove spawner from other column entries
            for (int i = 0; i < m_nodeMappingPersistant[spawned].Length; i++)
            {
                int index = m_nodeMappingPersistant[spawned][i];
                m_nodeMappingDynamic[index].Remove(spawned);

                DeregisterSpawner(index);
            }

            RegisterSpawner(spawned);
        }

        /// <summary>
        /// Reverse of OnSpawned: the freed cell becomes a growth target for each neighbour again,
        /// and those neighbours may rejoin the spawner list.
        /// </summary>
        private void OnDespawned(int index)
        {
            m_spawnCount--;

            if (index >= 0)
            {
                //add back in this index to other columns
                for (int i = 0; i < m_nodeMappingPersistant[index].Length; i++)
                {
                    int mapped = m_nodeMappingPersistant[index][i];
                    m_nodeMappingDynamic[mapped].Add(index);

                    RegisterSpawner(mapped);
                }
            }

            DeregisterSpawner(index);

            StartTimer();
        }

        #region timer

        /// <summary>
        /// Does nothing while the timer runs, so repeated removals don't push the next growth back.
        /// With a delay of 5, a rate of 1.25 and a variance of 0.2, the base is 4 and the delay
        /// falls between 3.2 and 4.8 seconds.
        /// </summary>
        private void StartTimer()
        {
            if (!m_spawnTimer.IsRunning)
            {
                float startRate = m_startDelay / m_growRate;
                float time = UnityEngine.Random.Range(startRate * (1 - m_variance), startRate * (1 + m_variance));
                m_spawnTimer.Start(time);
            }
        }

        #endregion timer

        /// <summary>
        /// Stops the vine growing under a player: entering removes this cell from its neighbours'
        /// free lists. Leaving adds it back only where it is missing and the tile isn't in the
        /// grown (Untriggered) state.
        /// </summary>
        private void OnStepStatusChanged(bool additive, int index, IDamageable damageable)
        {
            //something is on the node...
            if (additive)
            {
                for (int i = 0; i < m_nodeMappingPersistant[index].Length; i++)
                {
                    int column = m_nodeMappingPersistant[index][i];
                    m_nodeMappingDynamic[column].Remove(index);

                    DeregisterSpawner(column);
                }
            }
            else
            {
                for (int i = 0; i < m_nodeMappingPersistant[index].Length; i++)
                {
                    int column = m_nodeMappingPersistant[index][i];

                    if (!m_nodeMappingDynamic[column].Contains(index) && m_tiles[index].CurrentState != BinaryGatedAction.BinaryState.Untriggered)
                    {
                        m_nodeMappingDynamic[column].Add(index);

                        RegisterSpawner(column);
                    }
                }
            }
        }

        /// <summary>
        /// Editor-time cleanup that drops nodes outside the field when it is resized; shrinking to
        /// 3×3 drops a node at (4,1).
        /// </summary>
        private void OnValidate()
        {
            if (m_nodes == null)
            {
                m_nodes = new List<DragonVineNode>();
            }

            for (int i = 0; i < m_nodes.Count; i++)
            {
                if (m_nodes[i].NodePosition3.x < 0 || m_nodes[i].NodePosition3.z < 0 ||
                    m_nodes[i].NodePosition3.x >= m_fieldSize.x || m_nodes[i].NodePosition3.z >= m_fieldSize.y)
                {
                    m_nodes.RemoveAt(i);
                    // Steps back so that the element moved into slot i is checked too.
                    i--;
                }
            }
        }
    }

    [Serializable]
    public class DragonVineNode
    {
        public enum DragonVineNodeType { Growable, Spawn }

        public Vector2 localPosition;
        public DragonVineNodeType nodeType;

        /// <summary>
        /// Grid position mapped onto the XZ plane.
        /// </summary>
        public Vector3 NodePosition3 { get { return new Vector3(localPosition.x, 0, localPosition.y); } }
        /// <summary>
        /// The same mapping with both axes negated; DragonVine uses it to place tiles.
        /// </summary>
        public Vector3 LocalPosition3 { get { return new Vector3(-localPosition.x, 0, -localPosition.y); } }
    }
}
