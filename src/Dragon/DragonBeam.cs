/*
 * Continuous beam parented to the spawn point. On each VFX update, a row of parallel raycasts
 * across the box collider's width sets the beam's length, clipping it at the nearest blocking hit
 * and placing an end-of-beam effect there. Setup builds the blocking mask from ground,
 * destructibles and the opposing side's layers, chosen by whether the owner is on the Player
 * layer. It never stops on a hit: FixedUpdate raises a damage flag once every damageFrequency
 * seconds, and OnTriggerStay applies damage only on that step, so anything inside the beam takes
 * periodic hits.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
public class DragonBeam : BaseDragonAttack
{
    #region Variables.

    [SerializeField, Tooltip("Use the dragon's forward as opposed to the spawn point's forward (typically the mouth)")]
    private bool m_useDragonForward;
    [SerializeField]
    private GameObject m_endOfBeamEffect;
    [SerializeField]
    private float m_maxDistance = 4;
    [SerializeField]
    protected ParticleSystem m_coolDownParticleSystem;
    [SerializeField, ReadOnly]
    private LayerMask m_blockingLayers = -1; //all
    [SerializeField]
    private BoxCollider m_boxCollider;
    [SerializeField]
    private int m_raycastAmount = 4;
    private float m_currentTime;
    private bool m_doDamage;

    #endregion

    #region Interface.

    protected override void Awake()
    {
        base.Awake();
        m_boxCollider = GetComponent<BoxCollider>();
        
        if (m_boxCollider == null)
        {
            Debug.LogError("ERROR Following DragonBeam does not have a Box Collider! : " + name);
        }
    }

    public override void Setup(Transform spawnPoint, Transform owner, Vector3 offsetAngle, Transform target = null, bool useOwnerForward = false)
    {
        transform.SetParent(spawnPoint);
        transform.localPosition = Vector3.zero;
        transform.localRotation = Quaternion.identity;
        transform.localScale = Vector3.one;

        var eulerAngles = transform.eulerAngles;
        transform.eulerAngles = eulerAngles + offsetAngle;

        if (m_useDragonForward)
        {
            transform.forward = owner.forward;
        }

        // Rebuilt from the ground mask on each Setup, so layers added for a previous owner do not
        // carry over when the pooled beam is reused.
        m_blockingLayers = DragonGlobalAccessor.DragonGame.GroundLayerMask;
        m_blockingLayers |= (1 << LayerMask.NameToLayer("Destructible"));
        if (owner.gameObject.layer == LayerMask.NameToLayer("Player"))
        {
            m_blockingLayers |= (1 << LayerMask.NameToLayer("Enemy"));
            m_blockingLayers |= (1 << LayerMask.NameToLayer("Enemy Attack"));
        }
        else
        {
            m_blockingLayers |= (1 << LayerMask.NameToLayer("Player"));
            m_blockingLayers |= (1 << LayerMask.NameToLayer("Player Attack"));
        }
    }

    protected override void VFXUpdate()
    {
        base.VFXUpdate();

        RaycastHit hit;
        Vector3 newScale = Vector3.one;
        Vector3 rayOrigin = transform.position;
        Vector3 rayOffset = new Vector3();
        var colliderSizeX = m_boxCollider.size.x;
        var maxDistance = m_maxDistance;
        // Spacing is the collider width divided by the ray count rounded down to even. For
        // example, width 2 with 4 rays gives 0.5, and 5 rays also gives 0.5.
        float xScaleThird = colliderSizeX / (m_raycastAmount - m_raycastAmount % 2);

        rayOffset.x = xScaleThird;
        rayOffset = (transform.rotation * rayOffset);
        // The start is shifted back by half that even count of steps. With 4 rays and spacing 0.5,
        // the rays sit at local x -1, -0.5, 0 and 0.5; with 5 rays they run from -1 to 1.
        rayOrigin -= rayOffset * ((m_raycastAmount - m_raycastAmount % 2) / 2.0f);

        for (int i = 0; i < m_raycastAmount; i++)
        {
            // Each ray uses the full m_maxDistance and ignores triggers; the shortest hit among
            // all rays becomes the beam length.
            if (Physics.Raycast(rayOrigin, transform.forward, out hit, m_maxDistance, m_blockingLayers, QueryTriggerInteraction.Ignore))
            {
                if (maxDistance > hit.distance)
                {
                    maxDistance = hit.distance;
                }
            }

            rayOrigin += rayOffset;
        }

        if (maxDistance < m_maxDistance)
        {
            // The z scale equals the clipped distance, so a hit at 2.5 gives z scale 2.5. X and y
            // stay at one, replacing the scale Setup applied.
            newScale.z = maxDistance;
            if (m_endOfBeamEffect != null)
            {
                if (!m_endOfBeamEffect.activeSelf)
                {
                    m_endOfBeamEffect.SetActive(true);
                }

                m_endOfBeamEffect.transform.position = (transform.position + (transform.forward * newScale.z));
            }
        }
        else
        {
            newScale.z = m_maxDistance;
            if (m_endOfBeamEffect != null && m_endOfBeamEffect.activeSelf)
            {
                m_endOfBeamEffect.SetActive(false);
            }
        }

        transform.localScale = newScale;
    }

    protected override void OnHitDamageable(IDamageable damageable, DamageInfo damageInfo)
    {
        // don't stop on hit
    }

    /// <summary>
    /// Cooldown particles start before the base stop and keep running through any delayed pool
    /// return; OnDisable stops them.
    /// </summary>
    protected override void StopAttack()
    {
        if (m_coolDownParticleSystem != null)
        {
            m_coolDownParticleSystem.Play();
        }

        base.StopAttack();
    }
    
    protected override void OnDisable()
    {
        base.OnDisable();
        
        if (m_coolDownParticleSystem != null && m_coolDownParticleSystem.isPlaying)
        {
            m_coolDownParticleSystem.Stop();
        }
    }

    #endregion

    private void FixedUpdate()
    {
        // Inside FixedUpdate, Time.deltaTime reports the fixed timestep. The timer resets to zero
        // rather than subtracting, so with damageFrequency 0.5 and a 0.02 step, damage lands
        // roughly every 25 steps.
        m_currentTime += Time.deltaTime;
        if (m_currentTime >= m_damageInfo.damageFrequency)
        {
            // set doDamage to true at a set interval
            m_doDamage = true;
            m_currentTime = 0f;
        }
        else
        {
            // The flag clears on the next step. Trigger callbacks run after FixedUpdate in each
            // physics step, so damage is applied in one step per interval.
            m_doDamage = false;
        }
    }

    public void OnTriggerStay(Collider other)
    {
        // do damage only when doDamage is true
        if (m_doDamage)
        {
            IDamageable damageable = other.GetComponent<IDamageable>();
            if (damageable != null)
            {
                damageable.OnHit(transform, m_damage, m_damageInfo);
                OnHitDamageable(damageable, m_damageInfo);
            }
        }
    }
}
}
