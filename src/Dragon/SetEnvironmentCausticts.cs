/*
 * Pushes the assigned CausticsStats values into their material once at scene start, and does
 * nothing when none is assigned.
 */
using UnityEngine;

namespace Sellaren.Dragon {
    public class SetEnvironmentCausticts : MonoBehaviour {
        [SerializeField] CausticsStats m_caustics;

        void Start() {
            if (m_caustics != null) {
                m_caustics.ApplyValuesToMaterial();
            }
        }
    }
}
