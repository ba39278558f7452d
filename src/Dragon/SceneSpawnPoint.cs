/*
 * Holds a region and two transforms; RegionLinker teleports the leading and following characters
 * to these, copying each transform's position and rotation.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
    public class SceneSpawnPoint : BaseObject
    {
        [SerializeField] private Region m_region;
        [SerializeField] internal Transform m_leaderSpawn;
        [SerializeField] internal Transform m_followerSpawn;

        public Region Region { get { return m_region; } }

        public Transform LeaderSpawn
        {
            get { return m_leaderSpawn; }
            set { m_leaderSpawn = value; }
        }

        public Transform FollowerSpawn
        {
            get { return m_followerSpawn; }
            set { m_followerSpawn = value; }
        }
    }
}
