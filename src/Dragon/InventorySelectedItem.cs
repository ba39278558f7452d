/*
 * Shows the marker on a group's equipped item. Visibility follows the equipped flag, and the Equip
 * animator bool is driven only when that flag changes or the object is re-enabled.
 */
using UnityEngine;

namespace Sellaren.Dragon {
    public class InventorySelectedItem : MonoBehaviour {
        [SerializeField]
        private Animator m_animator;
        private bool m_isEquipped;
        private int m_animEquipID = Animator.StringToHash("Equip");
        private int m_animForceEquipID = Animator.StringToHash("ForceEquip");

        public bool IsEquipped {
            get {
                return this.m_isEquipped;
            }
        }

        /// <summary>
        /// The object is activated only when equipped, so for an unequipped group the animator
        /// update below is skipped. OnEnable applies the stored flag later.
        /// </summary>
        public void SetPosition(Vector3 pos, bool isEquipped, bool forceState = false) {
            base.gameObject.SetActive(isEquipped);
            base.transform.position = pos;
            if (this.m_animator == null) {
                this.m_animator = base.GetComponent<Animator>();
            }
            // Animator bools are pushed only on an actual change. Repeated calls with the same
            // state don't restart the animation, and forceState only matters on a change.
            bool flag = this.m_isEquipped != isEquipped;
            this.m_isEquipped = isEquipped;
            if (base.isActiveAndEnabled && flag) {
                this.m_animator.SetBool(this.m_animEquipID, this.m_isEquipped);
                this.m_animator.SetBool(this.m_animForceEquipID, forceState);
            }
            return;
        }

        /// <summary>
        /// Re-applies the stored equipped flag, which may have changed while the object was
        /// inactive.
        /// </summary>
        private void OnEnable() {
            if (this.m_animator == null) {
                this.m_animator = base.GetComponent<Animator>();
            }
            this.m_animator.SetBool(this.m_animEquipID, this.m_isEquipped);
            return;
        }

        public void SetEquipped(bool equipped) {
            this.m_isEquipped = equipped;
            if (base.gameObject.activeInHierarchy) {
                this.m_animator.SetBool(this.m_animEquipID, equipped);
            }
            return;
        }
    }
}
