/*
 * Marks a flight spawn pose and reports the scene of the DragonLandingArea above it. Initialize
 * must run before GetScene, because GetScene reads the landing area that Initialize finds on this
 * object or its parents.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
    public class DragonFlightPlayerSpawner : BaseObject
    {
        [SerializeField]
        private string m_description = string.Empty;
        public string Description
        {
            get { return m_description; }
        }

        [SerializeField]
        private bool m_mainSpawner;
        public bool MainSpawner
        {
            get { return m_mainSpawner; }
        }

        private DragonLandingArea m_landingArea;

        public override void Initialize()
        {
            base.Initialize();

            m_landingArea = transform.GetComponentInParent<DragonLandingArea>();
        }

        public SceneLoader.Scene GetScene()
        {
            return m_landingArea.GetScene();
        }
    }
}
