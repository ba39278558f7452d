/*
 * Attack that parents itself to the spawn point and plays a pooled damage area on the ground ahead
 * of the owner. The area is wired back to this attack, so its trigger contacts use this attack's
 * damage and stop logic.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
public class DragonAOE : BaseDragonAttack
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
            // The area sits m_damageAreaOffset units along the owner's forward. A ray cast down
            // from one unit above that point, up to five units, snaps it to the ground mask and
            // tilts its forward onto the hit surface. Without a hit, the unsnapped point and the
            // owner's forward are used.
            Vector3 projectedPosition = owner.transform.position + owner.transform.forward * m_damageAreaOffset;
            Vector3 rayOrigin = projectedPosition;
            rayOrigin.y++;
            RaycastHit hit;
            if (Physics.Raycast(rayOrigin, Vector3.down, out hit, 5.0f, m_groundLayerMask))
            {
                damageArea.transform.position = hit.point;
                damageArea.transform.forward = Vector3.ProjectOnPlane(owner.transform.forward, hit.normal);
            }
            else
            {
                damageArea.transform.position = projectedPosition;
                damageArea.transform.forward = owner.transform.forward;
            }
            damageArea.SetOwner(this);
            damageArea.Play();
        }
    }

    #endregion
}
}
