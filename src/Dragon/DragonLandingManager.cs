/*
 * Chooses between a safe landing area and a dungeon-or-boss area for one region and answers
 * whether each may be used. The boss area replaces the dungeon area while the last completed
 * objective lies from the start objective up to, but not including, the end objective. Without a
 * dungeon area, neither the dungeon nor the boss is returned. Availability combines each area's
 * own unlock check with a progress rule that, when set, allows landing only in the safe area of
 * the region flagged as Havenholme.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
    public class DragonLandingManager : BaseObject
    {
        [SerializeField]
        private DragonLandingArea m_safeLandingArea;
        [SerializeField]
        private DragonLandingArea m_dungeonLandingArea;
        [SerializeField]
        private DragonLandingArea m_bossLandingArea;

        [SerializeField]
        private bool m_isHavenholme;
        public bool IsHavenholme
        {
            get { return m_isHavenholme; }
        }

        [SerializeField]
        PlayerProgress.ObjectiveCompleted m_startObjectiveToShowBoss;
        [SerializeField]
        PlayerProgress.ObjectiveCompleted m_endObjectiveToShowBoss;

        public void Land(bool inSafeArea)
        {
            if(inSafeArea)
            {
                m_safeLandingArea.Land();
            }
            else
            {
                // This can be null when no dungeon area is assigned, in which case landing does
                // nothing.
                DragonLandingArea landingArea = GetDungeonBossLandingArea();
                if (landingArea != null)
                {
                    landingArea.Land();
                }
            }
        }

        public SceneLoader.Scene GetSafeAreaScene()
        {
            return m_safeLandingArea.GetScene();
        }

        public SceneLoader.Scene GetDungeonOrBossScene()
        {
            DragonLandingArea dungeonOrBossLandingArea = GetDungeonBossLandingArea();
            if (dungeonOrBossLandingArea != null)
            {
                return dungeonOrBossLandingArea.GetScene();
            }

            // Intro is returned as the scene when no dungeon or boss area applies.
            return SceneLoader.Scene.Intro;
        }

        private DragonLandingArea GetDungeonBossLandingArea()
        {
            // The boss area is considered only when a dungeon area is also assigned. For example,
            // with start and end objectives whose values are 3 and 5, objectives 3 and 4 give the
            // boss area, and 2 or 5 give the dungeon area.
            if (m_dungeonLandingArea)
            {
                if (m_bossLandingArea)
                {
                    PlayerProgress.ObjectiveCompleted objectiveCompleted = DragonGlobalAccessor.PlayerProgress.GetLastObjectiveCompleted();
                    if (objectiveCompleted >= m_startObjectiveToShowBoss && objectiveCompleted < m_endObjectiveToShowBoss)
                    {
                        return m_bossLandingArea;
                    }
                }

                return m_dungeonLandingArea;
            }

            return null;
        }

        public bool IsSafeAreaAvailable()
        {
            if (m_safeLandingArea == null)
            {
                return false;
            }

            // Under the campground-only rule, the safe area's own unlock is ignored; only the
            // Havenholme flag decides.
            if (DragonGlobalAccessor.PlayerProgress.CanOnlyLandInHavenholmeCampground())
            {
                return IsHavenholme;
            }

            return m_safeLandingArea.IsAvailable();
        }

        public bool IsDungeonBossAvailable()
        {
            DragonLandingArea dungeonOrBossLandingArea = GetDungeonBossLandingArea();
            if (dungeonOrBossLandingArea != null)
            {
                // The campground-only rule blocks the dungeon and boss areas in every region.
                if (DragonGlobalAccessor.PlayerProgress.CanOnlyLandInHavenholmeCampground())
                {
                    return false;
                }

                return dungeonOrBossLandingArea.IsAvailable();
            }

            return false;
        }
    }
}
