using UnityEngine;

namespace Sellaren.Dragon
{
/// <summary>
/// Damage area with no damage of its own; it passes trigger contacts to the owning attack.
/// </summary>
public class DragonAOEEffect : VFXObject
{
	//This class handles the hit detection for the DragonAOE
    
    #region Variables.

    //A reference to the DragonAOE that is using this damage area
    private BaseDragonAttack m_owner;

    #endregion

    public void SetOwner(BaseDragonAttack owner)
    {
        m_owner = owner;
    }

    public void OnTriggerEnter(Collider other)
    {
        if (m_owner != null)
        {
            m_owner.OnTriggerEnter(other);
        }
    }
}
}
