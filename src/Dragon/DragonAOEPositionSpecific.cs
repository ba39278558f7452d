/*
 * Area attack that parents itself to the spawn point and plays a pooled damage area at the spawn
 * point's exact position and facing, with no ground snapping. The area forwards its trigger
 * contacts to this attack.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
public class DragonAOEPositionSpecific : BaseDragonAttack
{
    #region Variables.

    [SerializeField]
    private DragonAOEEffect m_damageAreaPrefab;
    [SerializeField]
    private float m_damageAreaOffset;


    #endregion

    #region Interface.

    public override void Setup(Transform spawnPoint, Transform owner, Vector3 offsetAngle, Transform target = null, bool useOwnerForward = false)
    {
        transform.SetParent(spawnPoint);
        transform.localPosition = Vector3.zero;
        transform.localRotation = Quaternion.identity;
        transform.localScale = Vector3.one;

        DragonAOEEffect damageArea = (DragonAOEEffect)VFXPool.Instance.GetFromPool(m_damageAreaPrefab, true);
        if (damageArea != null)
        {
            damageArea.transform.position = spawnPoint.position;
            damageArea.transform.forward = spawnPoint.forward;
            damageArea.SetOwner(this);
            damageArea.Play();
        }
    }

    #endregion
}
}
