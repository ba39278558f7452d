/*
 * A breakable object that loses health when hurt. When health reaches zero, its normal renderer
 * and collider are swapped for the damaged ones, and it runs effect, tutorial and reward hooks and
 * fires its destroyed triggers through EventManager. Death can arm two deadlines: one starts a
 * one-second tween that sinks the object below its spawn point, and the other restores position,
 * health and the normal state. Both deadlines and the tween advance only in DoUpdate, so it must
 * keep running after death.
 */
using System.Collections.Generic;
using UnityEngine;
using TinyTween;

namespace Sellaren
{
    public class Destructible : BaseObject, IDestructible
    {
        [SerializeField]
        private int m_score;

        [SerializeField]
        private GameObject m_normalState;

        [SerializeField]
        private GameObject m_damagedState;

        [Header("Respawn")]
        [SerializeField]
        private float m_fadeTime = -1;

        /// <summary>
        /// Seconds between death and the first respawn attempt; zero or negative disables
        /// respawning.
        /// </summary>
        [SerializeField]
        private float m_respawnTime = -1;

        [SerializeField]
        private float m_sinkDistance = 1f;

        /// <summary>
        /// Starting health, copied to m_originalHealth in Awake so each respawn restores it.
        /// </summary>
        [SerializeField]
        private float m_health = 1f;

        [SerializeField]
        private string m_sndDestroyedEvent;

        [SerializeField]
        [HideInInspector]
        private int m_sndDestroyedEventID;

        [SerializeField]
        [HideInInspector]
        protected List<TriggerEvent> m_onDestroyedEvent = new List<TriggerEvent>();

        private FloatTween m_tweener = new FloatTween();

        /// <summary>
        /// Absolute Time.time deadline; zero means no deadline is armed.
        /// </summary>
        private float m_fadeTimeout;

        private float m_respawnTimeout;

        private Vector3 m_spawnPosition;

        private DestructionState m_normal;

        private DestructionState m_damaged;

        private float m_originalHealth;

        public bool IsAlive()
        {
            return m_health > 0;
        }

        public Vector3 position
        {
            get
            {
                return transform.position;
            }
            set
            {
                transform.position = value;
            }
        }

        public int score { get { return m_score; } }

        public GameObject go
        {
            get
            {
                return gameObject;
            }
        }

        protected override void Awake()
        {
            base.Awake();

            // Captured before Reset, because Reset moves the object back to this position.
            m_spawnPosition = transform.position;
            // The normal state uses the renderer and collider on this object itself, and the
            // damaged state uses those on the damaged-state object.
            m_normal = new DestructionState(gameObject);
            m_damaged = new DestructionState(m_damagedState);

            m_originalHealth = m_health;

            Reset();
        }

        private void Reset()
        {
            transform.position = m_spawnPosition;

            m_normal.SetActive(true);
            m_damaged.SetActive(false);

            m_health = m_originalHealth;

            m_fadeTimeout = 0f;
            m_respawnTimeout = 0f;

            // The tween is stopped, so DoUpdate no longer moves the object, and the position set
            // above holds.
            m_tweener.Stop(StopBehavior.AsIs);
        }

        public override void DoUpdate()
        {
            if (m_fadeTimeout > 0f && Time.time >= m_fadeTimeout)
            {
                FadeOut();
            }

            if (m_respawnTimeout > 0f && Time.time >= m_respawnTimeout)
            {
                // The base check always fails, so without an override respawn retries keep moving:
                // a deadline at 30s is pushed to 35s, then 40s, and so on.
                if (CheckDistanceToPlayer())
                {
                    Reset();
                }
                else
                {
                    m_respawnTimeout = Time.time + 5;
                }
            }

            if (m_tweener.State == TweenState.Running)
            {
                m_tweener.Update(Time.deltaTime);

                // The tween runs from 0 to m_sinkDistance over one second, so at the end the
                // object sits m_sinkDistance below its spawn point.
                transform.position = m_spawnPosition + (Vector3.down * m_tweener.CurrentValue);
            }
        }

        protected virtual bool CheckDistanceToPlayer()
        {
            return false;
        }

        private void FadeOut()
        {
            // Clearing the deadline makes the sink start only once for each death.
            m_fadeTimeout = 0f;
            m_tweener.Start(0, m_sinkDistance, 1, ScaleFuncs.CubicEaseIn);
        }

        /// <summary>
        /// Only damage is used. Hits are ignored once health is zero, so Die runs once per life;
        /// with health 1 and hits of 0.4, health goes 0.6, 0.2, then clamps to 0 and Die runs.
        /// </summary>
        public void Hurt(float damage, bool forced = false, GameObject owner = null, int weaponID = -1, bool noFlash = false, bool heavyDamage = false, bool noCooldown = false, bool noSound = false)
        {
            if (m_health > 0)
            {
                m_health -= damage;

                if (m_health <= 0)
                {
                    m_health = 0;
                    Die();
                }
            }
        }

        /// <summary>
        /// A direct call skips the health check and leaves m_health unchanged.
        /// </summary>
        public void Die()
        {
            m_normal.SetActive(false);
            m_damaged.SetActive(true);

            if (m_fadeTime > 0)
            {
                m_fadeTimeout = Time.time + m_fadeTime;
            }

            if (m_respawnTime > 0)
            {
                m_respawnTimeout = Time.time + m_respawnTime;
            }

            // The hooks run in this order, and all of them run before the destroyed triggers fire.
            PlayVFX();
            TriggerTutorials();
            GiveRewards();

            Singleton<EventManager>.Instance.CallTriggers(0f, m_onDestroyedEvent, null, gameObject, false);
        }

        protected virtual void GiveRewards()
        {

        }

        protected virtual void PlayVFX()
        {

        }

        protected virtual void TriggerTutorials()
        {

        }

        /// <summary>
        /// Pairs a renderer with a collider so both can be toggled together; SetActive skips
        /// whichever is missing.
        /// </summary>
        private struct DestructionState
        {
            public Renderer renderer;
            public Collider collider;

            public DestructionState(GameObject m_normalState)
            {
                // Only a MeshRenderer is looked up, so other renderer types are not toggled.
                renderer = m_normalState.GetComponent<MeshRenderer>();
                collider = m_normalState.GetComponent<Collider>();
            }

            public void SetActive(bool active)
            {
                if (renderer)
                {
                    renderer.enabled = active;
                }

                if (collider)
                {
                    collider.enabled = active;
                }
            }
        }
    }
}
