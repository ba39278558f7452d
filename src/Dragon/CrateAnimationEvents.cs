/*
 * Lets animation events on a child object drop the crate and finish the airstrike by forwarding
 * them to the CrateAirstrike found among its parents at Awake. Each event is ignored when none was
 * found.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
    public class CrateAnimationEvents : MonoBehaviour
    {
        CrateAirstrike m_crateAirstrike;

        private void Awake()
        {
            m_crateAirstrike = GetComponentInParent<CrateAirstrike>();
        }

        private void DropCrate()
        {
            if (m_crateAirstrike != null)
            {
                m_crateAirstrike.DropCrate();
            }
        }

        private void AirstrikeComplete()
        {
            if (m_crateAirstrike != null)
            {
                m_crateAirstrike.AirstrikeComplete();
            }
        }
    }
}
