/*
 * Moves a pooled projectile in a straight line, damages what it touches and tells its owner when
 * it should be taken back. Prepare must run before Fire: it places the object at the spawn point
 * and aims it toward the barrel. Fire then sets the rigidbody velocity and starts a lifetime
 * timer. Either the timer or a hit on a collision layer raises OnShouldReturn, but objects tagged
 * as baby patches are damaged without stopping it.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
    public class SpitterProjectile : BaseObject
    {
        public delegate void OnShouldReturnHandler(SpitterProjectile instance);
        /// <summary>
        /// Raised by Return; the owning spitter listens so it can take the projectile back.
        /// </summary>
        public event OnShouldReturnHandler OnShouldReturn = null;

        [SerializeField] private LayerMask m_collisionLayers = default(LayerMask);
        [SerializeField] private ElementalType m_element = default(ElementalType);
        [SerializeField] private float m_speed = 0;
        [SerializeField] private DamageInfo m_damageInfo = null;
        [SerializeField] private float m_lifetime = 0;
        [SerializeField] private Rigidbody m_rigidbody = null;
        [SerializeField] private PostFabricEvent m_projectileSnd = null;

        [Header("VFX"), SerializeField] private VFXObject m_impactVFX = null;
        [SerializeField] private VFXObject m_destructionVFX = null;
        [SerializeField] private Transform m_impactAnchor = null;
        [SerializeField] private Transform m_destructionAnchor = null;

        private Vector3 m_direction = Vector3.zero;
        private GenericTimer m_returnTimer = null;
        private int m_baseDamage = 0;
        /// <summary>
        /// Objects with this tag take damage and get impact effects but let the projectile
        /// continue.
        /// </summary>
        private string m_babyPatchTag = "Baby Patch";

        public void Prepare(Transform spawn, Transform barrel)
        {
            // The direction runs from spawn to barrel, so the barrel transform sets the aim.
            m_direction = (barrel.position - spawn.position).normalized;

            transform.position = spawn.position;
            transform.forward = m_direction;
        }

        public void Fire(int baseDamage)
        {
            m_baseDamage = baseDamage;

            if (m_projectileSnd != null)
            {
                m_projectileSnd.PlayEvent();
            }

            // Speed is applied along forward, which Prepare set to m_direction.
            m_rigidbody.velocity = transform.forward * m_speed;
            // When m_lifetime elapses, the projectile returns even if it hit nothing.
            m_returnTimer.Start(m_lifetime, () =>
            {
                Return();
            });
        }

        protected override void Awake()
        {
            base.Awake();

            m_returnTimer = new GenericTimer();
        }

        private void Return()
        {
            if (OnShouldReturn != null)
            {
                OnShouldReturn(this);
            }
        }

        private void OnTriggerEnter(Collider other)
        {
            ProcessCollision(other.gameObject);
        }

        private void OnCollisionEnter(Collision collision)
        {
            ProcessCollision(collision.gameObject);
        }

        private void ProcessCollision(GameObject receiver)
        {
            // For layer 8 the mask is 256, and the check passes only if bit 8 is set in
            // m_collisionLayers.
            int mask = 1 << receiver.layer;

            if ((mask & m_collisionLayers) == mask)
            {
                TryHurtReceiver(receiver);

                SpawnVFX(m_impactVFX, m_impactAnchor);

                // Only receivers without the baby-patch tag end the flight with destruction
                // effects and a return.
                if(receiver.CompareTag(m_babyPatchTag) == false)
                {
                    SpawnVFX(m_destructionVFX, m_destructionAnchor);
                    Return();
                }

            }
        }

        private void TryHurtReceiver(GameObject receiver)
        {
            IDamageable hurtable = receiver.gameObject.GetComponent<IDamageable>();

            if (hurtable != null)
            {
                // The projectile's transform is passed as the source of the hit, together with the
                // damage given to Fire.
                hurtable.OnHit(transform, m_baseDamage, m_damageInfo);
            }
        }

        private void SpawnVFX(VFXObject prefab, Transform anchor)
        {
            VFXObject vfx = VFXPool.Instance.GetFromPool(prefab, true);

            if (vfx != null)
            {
                vfx.transform.position = anchor.position;
                vfx.Play();
            }
        }
    }
}
