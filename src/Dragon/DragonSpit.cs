/*
 * Homing projectile attack. Setup aims it along the spawn point's or owner's forward, adds the
 * angle offset, stores an optional target and re-enables its collider, core and trail. Play fires
 * the launch sound and sets the rigidbody velocity. Each VFX update turns it horizontally toward
 * the target at a capped rate. Touching a ground-layer object stops it; other triggers go through
 * the base hit logic. Stopping halts the body, spawns a pooled impact whose area may report hits
 * back here, optionally rumbles, then hides the core and collider before the base pool return.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
public class DragonSpit : BaseDragonAttack
{
    #region Variables.

    [SerializeField]
    private GameObject m_core;
    [SerializeField]
    private GameObject m_trail;
    [SerializeField]
    protected VFXObject m_impactVFXPrefab;
    [SerializeField]
    private float m_speed = 5f;
    [SerializeField]
    private float m_homingRotationSpeed = 5f;
    [SerializeField, RumbleProfileID]
    protected string m_rumbleProfileID;
    /// <summary>
    /// Converted once in Awake; 5 degrees per second becomes about 0.087 radians per second.
    /// </summary>
    private float m_homingRotationSpeedRadians;

    private Rigidbody m_rigidbody;
    private Collider m_collider;
    private Transform m_target;
    private RumbleProfile m_rumbleProfile;
    [SerializeField]
    protected PostFabricEvent m_sndSpitFire;

    #endregion

    #region Interface.

    protected override void Awake()
    {
        base.Awake();
        m_rigidbody = GetComponent<Rigidbody>();
        m_collider = GetComponent<Collider>();

        m_homingRotationSpeedRadians = m_homingRotationSpeed * Mathf.Deg2Rad;

        // Looked up once; an empty ID leaves the profile null, and SpawnImpactVFX then skips
        // rumble.
        if (!string.IsNullOrEmpty(m_rumbleProfileID))
        {
            m_rumbleProfile = RumbleLibrary.GetProfileFromIdentifier(m_rumbleProfileID);
        }
    }

    public override void Setup(Transform spawnPoint, Transform owner, Vector3 offsetAngle, Transform target = null, bool useOwnerForward = false)
    {
        transform.position = spawnPoint.position;
        if (useOwnerForward)
        {
            transform.forward = owner.forward;
        }
        else
        {
            transform.forward = spawnPoint.forward;
        }

        // The offset is added to the world Euler angles after the forward is chosen, so it turns
        // relative to that direction.
        var eulerAngles = transform.eulerAngles;
        transform.eulerAngles = eulerAngles + offsetAngle;

        // DEBUG
        Debug.DrawLine(transform.position, transform.position + transform.forward * 5f);

        m_target = target;

        // Enable things
        m_collider.enabled = true;
        if (m_core != null)
        {
            m_core.SetActive(true);
        }

        if (m_trail != null)
        {
            m_trail.SetActive(true);
        }
    }

    public override void OnTriggerEnter(Collider other)
    {
        // check against mask to see if it is a surface that stops the projectile
        if (m_groundLayerMask == (m_groundLayerMask | (1 << other.gameObject.layer)))
        {
            Stop();
            return;
        }

        base.OnTriggerEnter(other);
    }

    private void SpawnImpactVFX()
    {
        if (m_impactVFXPrefab == null)
        {
            return;
        }

        VFXObject impactObject = VFXPool.Instance.GetFromPool(SelectImpactPrefab(), true);
        // The impact takes this projectile's layer so its triggers follow the same collision
        // matrix.
        impactObject.gameObject.layer = gameObject.layer;
        DragonAOEEffect aoeEffect = impactObject.GetComponent<DragonAOEEffect>();

        if (aoeEffect != null)
        {
            aoeEffect.SetOwner(this);
        }

        if (m_rumbleProfile != null)
        {
            // start rumble
            DragonGlobalAccessor.DragonInputManager.StartRumbleWithProfile(m_rumbleProfile);
        }

        impactObject.transform.position = transform.position;
        impactObject.Play();
    }

    /// <summary>
    /// Subclasses may override this to choose another prefab, but SpawnImpactVFX still returns
    /// early when m_impactVFXPrefab is null.
    /// </summary>
    protected virtual VFXObject SelectImpactPrefab()
    {
        return m_impactVFXPrefab;
    }

    public override void Play()
    {
        base.Play();

        if (m_sndSpitFire != null)
        {
            m_sndSpitFire.PlayEvent();
        }

        if (m_rigidbody != null)
        {
            m_rigidbody.velocity = transform.forward * m_speed;
        }
    }

    protected override void VFXUpdate()
    {
        base.VFXUpdate();

        // Update homing motion
        if (m_target != null)
        {
            Vector3 targetVector = m_target.position - transform.position;
            // The vertical part is removed so the homing stays horizontal at any height.
            targetVector.y = 0f;
            targetVector.Normalize();

            // RotateTowards turns by at most the radian step for this frame, and the zero
            // magnitude delta keeps forward unit length. Velocity is then reapplied so the body
            // follows the new heading.
            transform.forward = Vector3.RotateTowards(transform.forward, targetVector, m_homingRotationSpeedRadians * Time.deltaTime, 0f);

            if (m_rigidbody != null)
            {
                m_rigidbody.velocity = transform.forward * m_speed;
            }
        }
    }

    protected override void StopAttack()
    {
        // Disable components
        if (m_rigidbody != null)
        {
            // Velocity is cleared before the impact spawns at transform.position, so the impact
            // appears where the projectile stopped.
            m_rigidbody.velocity = Vector3.zero;
        }

        SpawnImpactVFX();
        m_collider.enabled = false;
        if (m_core != null)
        {
            m_core.SetActive(false);
        }

        base.StopAttack();
    }

    #endregion
}
}
