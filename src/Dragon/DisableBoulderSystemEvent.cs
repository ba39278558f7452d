/*
 * When triggered, removes every grenade in the scene owned by the linked boulder system and then
 * deactivates the system itself.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
    public class DisableBoulderSystemEvent : TriggerEvent
    {
        [SerializeField]
        private BoulderSystem m_boulderSystem = null;

        public override void Trigger(Collider collider, GameObject sender)
        {
            if (m_boulderSystem != null)
            {
                Grenade[] Grenades = GameObject.FindObjectsOfType<Grenade>();
                for (int I = 0; I < Grenades.Length; I++)
                {
                    if (Grenades[I].GetOwner() == m_boulderSystem.transform)
                    {
                        Grenades[I].Despawn();
                        Grenades[I].gameObject.SetActive(false);
                    }
                }
                // Deactivation stops the system's Update loop. Re-enabling it resets its timers
                // and leaves it idle until it is triggered.
                m_boulderSystem.gameObject.SetActive(false);
            }
        }
    }
}
