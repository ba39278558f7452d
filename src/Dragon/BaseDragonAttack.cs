/*
 * Base for pooled dragon attack effects. Awake caches the ground layer mask and copies the
 * serialized attack duration into the inherited m_duration. Setup places the effect at a spawn
 * point, and SetDamageInfo stores the damage that a later trigger contact passes to any
 * IDamageable it touches. After a hit, OnHitDamageable asks the target whether it consumes this
 * sender, and if so stops the attack. Stopping halts particles and coroutines, then returns the
 * object to the pool either at once or after m_delayWhenReturning seconds. If the object is
 * disabled while that delay is pending, OnDisable returns it straight away.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Serialization;

namespace Sellaren.Dragon
{
public class BaseDragonAttack : VFXObject
{
    #region Variables.

    /// <summary>
    /// Copied into the inherited m_duration in Awake.
    /// </summary>
    [SerializeField, FormerlySerializedAs("m_duration")]
    protected float m_attackDuration = 1.0f;
    protected int m_damage;
    protected DamageInfo m_damageInfo;
    protected int m_groundLayerMask;

    /// <summary>
    /// Zero or less makes StopAttack return to the pool in the same call; a positive value waits
    /// that many seconds first.
    /// </summary>
    [SerializeField]
    protected float m_delayWhenReturning;
    protected Coroutine m_delayedReturnToPool;

    #endregion

    #region Interface.

    protected override void Awake()
    {
        base.Awake();

        m_groundLayerMask = (int)DragonGlobalAccessor.DragonGame.GroundLayerMask;
        m_duration = m_attackDuration;
    }

    public virtual void Setup(Transform spawnPoint, Transform owner, Vector3 offsetAngle, Transform target = null, bool useOwnerForward = false)
    {
        transform.position = spawnPoint.position;
        transform.rotation = spawnPoint.rotation;
    }

    public void SetDamageInfo(int damage, DamageInfo info)
    {
        m_damage = damage;
        m_damageInfo = info;
    }

    public virtual void OnTriggerEnter(Collider other)
    {
        IDamageable damageable = other.GetComponent<IDamageable>();
        if (damageable != null)
        {
            damageable.OnHit(transform, m_damage, m_damageInfo);
            OnHitDamageable(damageable, m_damageInfo);
        }
    }

    protected virtual void OnHitDamageable(IDamageable damageable, DamageInfo damageInfo)
    {
        if (damageable.ConsumeSender(damageInfo))
        {
            Stop();
        }
    }

    #endregion

    #region Stop.

    /// <summary>
    /// The m_isStopping guard means repeated Stop calls, such as several trigger hits in one frame,
    /// run StopAttack only once.
    /// </summary>
    public override void Stop()
    {
        if (m_isStopping)
        {
            return;
        }
        m_isStopping = true;

        StopAttack();
    }

    protected virtual void StopAttack()
    {
        m_isStopping = true;

        if (m_particleSystem != null)
        {
            m_particleSystem.Stop();
        }

        // Stopping all coroutines first cancels any earlier delayed return, so a second StopAttack
        // cannot schedule two pool returns.
        StopAllCoroutines();
        m_delayedReturnToPool = null;

        if (m_delayWhenReturning > 0.0f)
        {
            m_delayedReturnToPool = StartCoroutine(ReturnToPoolDelayed(m_delayWhenReturning));
        }
        else
        {
            ReturnToPool();
        }
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        // A non-null handle means the delayed return had not run yet. Disabling a Unity object
        // stops its coroutines, so the pool return is done here instead.
        if (m_delayedReturnToPool != null)
        {
            StopCoroutine(m_delayedReturnToPool);
            m_delayedReturnToPool = null;
            ReturnToPool();
        }
    }

    protected IEnumerator ReturnToPoolDelayed(float delay)
    {
        yield return new WaitForSeconds(delay);
        ReturnToPool();
        m_delayedReturnToPool = null;
    }

    #endregion
}
}
