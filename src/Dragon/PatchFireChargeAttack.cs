/*
 * Charge attack run as a three-state sequence from VFX updates. The projectile rises for
 * m_riseTime; a target point is then picked, and the projectile jumps horizontally above it while
 * an area marker is shown on the ground. It then drops until it reaches that point's height and
 * swaps into the ground impact, and the next update stops the attack. The target is the first
 * enemy in the overlap results within m_acquireTargetRadius that is not knocked out, otherwise the
 * owner's position saved in Setup, snapped down to the ground.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
public class PatchFireChargeAttack : BaseDragonAttack
{
    #region Variables.

    private enum State
    {
        Rising,
        Dropping,
        Exploding
    }

    [SerializeField]
    private GameObject m_projectile;
    [SerializeField]
    private GameObject m_area;
    [SerializeField]
    private DragonAOEEffect m_impact;  // Positioned on the ground as an AOE impact
    [SerializeField]
    private float m_riseSpeed = 10f;  // Projectile's speed when it rises
    [SerializeField]
    private float m_dropSpeed = 10f;  // Projectile's speed when it drops
    [SerializeField]
    private float m_riseTime = 1.5f;  // Time before the projectile stops rising
    [SerializeField]
    private float m_acquireTargetRadius = 10f;  // Radius to acquire a target (the target nearest to the dragon)

    private float m_riseTimer;
    /// <summary>
    /// Fixed buffer for the overlap query; with more than 20 enemies in range, only 20 are
    /// considered.
    /// </summary>
    private Collider[] m_colliderCache = new Collider[20];
    private Vector3 m_targetPosition;
    private Vector3 m_ownerPosition;
    private State m_state;
    private int m_enemyLayerMask;

    #endregion

    #region MonoBehaviour.
    
    /// <summary>
    /// Start runs once, so the enemy mask and the impact's owner persist across pooled reuse.
    /// </summary>
    void Start()
    {
        m_enemyLayerMask = 1 << LayerMask.NameToLayer("Enemy");
        m_impact.SetOwner(this);
    }

    public override void Setup(Transform spawnPoint, Transform owner, Vector3 offsetAngle, Transform target, bool useOwnerForward = false)
    {
        // useOwnerForward is forced false, and the local rotation is then reset, so the spawn
        // point supplies only the starting position.
        base.Setup(spawnPoint, owner, offsetAngle, target, false);

        // Resets the timer, projectile offset and visuals so a reused instance starts cleanly from
        // the rising state.
        m_riseTimer = 0f;
        transform.localRotation = Quaternion.identity;
        m_ownerPosition = owner.transform.position;
        m_projectile.transform.localPosition = Vector3.zero;
        m_projectile.SetActive(true);
        m_area.SetActive(false);
        m_impact.gameObject.SetActive(false);
        m_state = State.Rising;
    }

    #endregion

    #region VFXObject.

    protected override void VFXUpdate()
    {
        base.VFXUpdate();

        switch(m_state)
        {
            case State.Rising:
                UpdateRising();
                break;
            case State.Dropping:
                UpdateDropping();
                break;
            case State.Exploding:
                // Exploding is only entered from UpdateDropping, so Stop runs on the update after
                // the impact is shown.
                Stop();
                break;
        }
    }

    private void UpdateRising()
    {
        Vector3 newProjectilePos = m_projectile.transform.position;
        // With rise speed 10 and rise time 1.5, the projectile climbs about 15 units before
        // dropping.
        newProjectilePos.y += m_riseSpeed * Time.deltaTime;

        m_riseTimer += Time.deltaTime;

        // If the timer has run out
        if (m_riseTimer >= m_riseTime)
        {
            // Start dropping
            UpdateTargetPosition();
            m_state = State.Dropping;

            // Move the projectile above the target position and display the area
            newProjectilePos.x = m_targetPosition.x;
            newProjectilePos.z = m_targetPosition.z;
            m_area.transform.position = m_targetPosition;
            m_area.SetActive(true);
        }

        m_projectile.transform.position = newProjectilePos;
    }

    private void UpdateTargetPosition()
    {
        // The sphere is centred on this attack's position, taken from the spawn point, not on the
        // owner.
        int enemyCount = Physics.OverlapSphereNonAlloc(transform.position, m_acquireTargetRadius, m_colliderCache, m_enemyLayerMask);
        if (enemyCount > 0)
        {
            // Find the first enemy which isn't dead
            bool foundTarget = false;
            for (int i = 0; i < enemyCount; i++)
            {
                CharacterStatus status = m_colliderCache[i].GetComponent<CharacterStatus>();
                if (status != null && !status.IsKnockedOut)
                {
                    m_targetPosition = status.transform.position;
                    foundTarget = true;
                    break;
                }
            }

            // Fall back to owner position
            if (!foundTarget)
            {
                m_targetPosition = m_ownerPosition;
            }
        }
        else
        {
            m_targetPosition = m_ownerPosition;
        }

        // Get target position on the ground (spawn AOE directly on the ground)
        RaycastHit hit;
        // The ray starts at the chosen point with no length limit; if no ground lies below, the
        // unsnapped point is kept.
        if (Physics.Raycast(m_targetPosition, Vector3.down, out hit, Mathf.Infinity, (int)DragonGlobalAccessor.DragonGame.GroundLayerMask))
        {
            m_targetPosition = hit.point;
        }
    }

    private void UpdateDropping()
    {
        Vector3 newProjectilePos = m_projectile.transform.position;
        newProjectilePos.y -= m_dropSpeed * Time.deltaTime;

        // If it's passes the area position
        if (newProjectilePos.y <= m_targetPosition.y)
        {
            // Explode on the position
            m_projectile.SetActive(false);
            m_area.SetActive(false);
            // The impact's triggers report to this attack through the owner set in Start.
            m_impact.gameObject.SetActive(true);
            m_impact.transform.position = m_targetPosition;
            m_state = State.Exploding;
        }

        m_projectile.transform.position = newProjectilePos;
    }
    
    #endregion
}
}
