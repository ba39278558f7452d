/*
 * Passes a set of inspector-assigned waypoint paths to each boss dragon produced by a linked
 * spawner. The handler is subscribed in Awake and removed in OnDestroy, so it keeps receiving
 * spawns while this object is disabled. Spawned instances without a boss dragon component are
 * ignored.
 */
using UnityEngine;

namespace Sellaren.Dragon {
    public class StormCutterSpawner : BaseObject {
        [System.Serializable]
        public struct StormCutterPaths {
            public WaypointPath LeftSideShooting;
            public WaypointPath RightSideShooting;

            public WaypointPath LeftSideChargeBeam;
            public WaypointPath RightSideChargeBeam;

            public WaypointPath LeftSideOfBell;
            public WaypointPath RightSideOfBell;

            public WaypointPath[] LeftToRightSideShooting;
            public WaypointPath[] RightToLeftSideShooting;

            public WaypointPath[] RightFlyDown;
            public WaypointPath[] LeftFlyDown;

            public WaypointPath RightTopFlyDownCorner;
            public WaypointPath LeftTopFlyDownCorner;
            public WaypointPath RightBottomFlyDownCorner;
            public WaypointPath LeftBottomFlyDownCorner;

            public WaypointPath CircleAttackPathLeft;
            public WaypointPath CircleAttackPathRight;
        }

        [SerializeField]
        AISpawner m_spawner;

        [SerializeField]
        public StormCutterPaths m_stormCutterPaths;

        protected override void Awake() {
            base.Awake();
            if (m_spawner != null) {
                m_spawner.OnSpawnedInstance += OnSpawnedInstance;
            }
        }

        protected override void OnDestroy() {
            base.OnDestroy();
            if (m_spawner != null) {
                m_spawner.OnSpawnedInstance -= OnSpawnedInstance;
            }
        }

        void OnSpawnedInstance(ISpawnable spawnable) {
            AIStateMachineBodyBossDragon boss = spawnable.GetBaseObject().GetComponent<AIStateMachineBodyBossDragon>();
            if (boss != null) {
                // StormCutterPaths is a struct passed without ref, so the boss gets a copy. The
                // single path fields are fixed at this moment, while the array fields still refer
                // to the same arrays.
                boss.AddStormCutterPaths(m_stormCutterPaths);
            }
        }
        
    }
}
