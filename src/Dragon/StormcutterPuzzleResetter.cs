/*
 * Each time this component is enabled, it asks the assigned hammer to reset its puzzles. It does
 * nothing when no hammer is set.
 */
using UnityEngine;

namespace Sellaren.Dragon {
    public class StormcutterPuzzleResetter : MonoBehaviour {
        [SerializeField]
        private HammerDamageStormCutter m_hammer;

        private void OnEnable() {
            if (m_hammer != null) {
                m_hammer.ResetPuzzles();
            }
        }
    }
}
