/*
 * Places a crate near the player and drops it later. StartAirstrike tries up to m_maxAttempts
 * random points m_spawnDistanceFromPlayer away, snaps each to the NavMesh, and accepts the first
 * one where a crate-sized box overlaps nothing on m_blockingLayers. If no point qualifies it falls
 * back to the player's position. It then moves this object there and spawns the crate under
 * m_crateSpawnPoint, and DropCrate, reached through CrateAnimationEvents, releases it.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
    public class CrateAirstrike : Airstrike
    {
        [SerializeField]
        private float m_spawnDistanceFromPlayer = 5;
        [SerializeField]
        private AirstrikeCrate m_cratePrefab;
        [SerializeField]
        private Transform m_crateSpawnPoint;
        [SerializeField]
        private LayerMask m_blockingLayers;

        private AirstrikeCrate m_crateInstance;
        private int m_maxAttempts = 10;

        public override AirstrikeType Type { get { return AirstrikeType.Crate; } }

        protected override void StartAirstrike(Vector3 playerPosition)
        {
            base.StartAirstrike(playerPosition);
            Vector3 crateSpawnPosition = playerPosition;
            var boxCollider = m_cratePrefab.GetComponent<BoxCollider>();
            bool validPositionFound = false;
            for (int i = 0; i < m_maxAttempts; i++)
            {
                // onUnitSphere has a vertical part too, so a candidate can lie above or below the
                // player. SamplePosition then looks for NavMesh in any area within 2 units of it.
                crateSpawnPosition = playerPosition + (UnityEngine.Random.onUnitSphere * m_spawnDistanceFromPlayer);
                UnityEngine.AI.NavMeshHit navHit;
                if (UnityEngine.AI.NavMesh.SamplePosition(crateSpawnPosition, out navHit, 2f, -1))
                {
                    crateSpawnPosition = navHit.position;
                    // The point is lifted one unit off the NavMesh surface before the overlap
                    // test, but the fallback player position gets no such lift.
                    crateSpawnPosition.y += 1f;
                    // OverlapBox takes half extents, so the prefab collider's size is halved, and
                    // its center offset and rotation are not applied.
                    var collidedColliders = Physics.OverlapBox(crateSpawnPosition, (boxCollider.size * 0.5f), Quaternion.identity, m_blockingLayers);
                    if (collidedColliders.Length == 0)
                    {
                        validPositionFound = true;
                        break;
                    }
                }
            }
            if (validPositionFound == false)
            {
                crateSpawnPosition = playerPosition;
            }
            transform.position = crateSpawnPosition;
            m_crateInstance = Instantiate(m_cratePrefab, m_crateSpawnPoint);
            m_crateInstance.Setup();
        }

        /// <summary>
        /// This needs StartAirstrike to have created m_crateInstance first.
        /// </summary>
        public void DropCrate()
        {
            m_crateInstance.Drop();
        }
    }
}
