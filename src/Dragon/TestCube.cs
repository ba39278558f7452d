/*
 * A test object that moves back and forth along x between -10 and 10 by setting its rigidbody
 * velocity, deals damage to any CombatHandler it touches through a trigger, and, as an
 * IDamageable, logs the hits it receives.
 */
using UnityEngine;

namespace Sellaren.Dragon {
    public class TestCube : MonoBehaviour, IDamageable {
        Transform trans;
        Rigidbody body;

        private bool m_hitPlayer;

        [SerializeField]
        private DamageInfo m_damageInfo;
        [SerializeField]
        private float m_moveSpeed = 5;
        private bool m_positiveMovement = true;

        [SerializeField]
        private int m_damage = 1;
        private void Awake() {
            trans = transform;
            body = GetComponent<Rigidbody>();
        }
        void Update() {
            // With zero or negative speed, velocity is not set here at all.
            if (m_moveSpeed <= 0 || m_hitPlayer)
                return;
            var pos = trans.position;
            // The direction flips only after the bound is passed; for example, at x 10.05 the
            // velocity is still set positive this frame, and it reverses on the next frame.
            if (m_positiveMovement) {
                body.velocity = new Vector3(m_moveSpeed, 0, 0);
                if (pos.x >= 10)
                    m_positiveMovement = false;
            } else {
                body.velocity = new Vector3(-m_moveSpeed, 0, 0);
                if (pos.x <= -10)
                    m_positiveMovement = true;
            }
        }

        private void OnTriggerEnter(Collider other) {
            // Only colliders whose own GameObject has a CombatHandler are damaged, using this
            // cube's serialized damage values.
            CombatHandler combatHandler = other.GetComponent<CombatHandler>();
            if (combatHandler != null) {
                combatHandler.OnHit(trans, m_damage, m_damageInfo);
            }
        }

        public bool ConsumeSender(DamageInfo damageInfo) {
            // Always accepts the damage sender.
            return true;
        }

        public void OnHit(Transform sender, int damage, DamageInfo damageInfo) {
            Debug.Log("Hit by " + sender + " for " +  damage + " damage knockbackForce = " + damageInfo.knockbackForce);
        }

        public virtual bool CanRumble()
        {
            return true;
        }

        public int GetHealth()
        {
            return 0;
        }
    }
}
