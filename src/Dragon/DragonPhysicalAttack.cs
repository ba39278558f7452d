using UnityEngine;

namespace Sellaren.Dragon
{
/// <summary>
/// Dragon Physical Attack is Serialized to the General Enemy firing the attack and
/// is enabled and disabled from Animation events to ensure damage only occurs during the Animation
/// </summary>
public class DragonPhysicalAttack : MonoBehaviour
{
    #region Variables.

    [SerializeField]
    private Collider m_damageCollider;
    [SerializeField]
    private GameObject m_VFX;

    private CombatHandler m_handler;

    #endregion
    void OnEnable()
    {
        if (m_damageCollider != null)
        {
            m_damageCollider.enabled = false;
        }

        if (m_VFX != null)
        {
            m_VFX.SetActive(false);
        }
    }

    public void SetHandler(CombatHandler handler)
    {
        m_handler = handler;
    }

    public void EnableDamageCollider(bool enable)
    {
        if (m_damageCollider != null)
        {
            m_damageCollider.enabled = enable;
        }

        if (m_VFX != null)
        {
            m_VFX.SetActive(enable);
        }
    }

    //Physic Event for when the Collider is enabled and in contact with an object (Player Collider)
    private void OnTriggerEnter(Collider other)
    {
        // Without a handler, contact is ignored.
        if (m_handler == null)
        {
            return;
        }

        m_handler.Hit(other);
    }
}
}
