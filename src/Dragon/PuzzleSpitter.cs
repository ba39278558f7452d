/*
 * Turns each extension of the damager into a fired projectile. Projectiles are recycled through a
 * list used as a stack. One is taken from the end, or instantiated from m_ammunition when the list
 * is empty, and is given back when it raises OnShouldReturn. Animation events show or hide the
 * visible bolt and suspend or resume triggering through m_suspendFire.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Sellaren.Dragon
{
    public class PuzzleSpitter : PuzzleDamager, IAnimationEventListener
    {
        [SerializeField] private GameObject m_ammunition = null;
        [SerializeField] private Transform m_spawnPoint = null;
        [SerializeField] private Transform m_releasePoint = null;
        [SerializeField] private PostFabricEvent m_projectileFireSnd = null;
        [SerializeField] private GameObject m_animBolt = null;
        [SerializeField] private int m_baseDamage = 0;

        /// <summary>
        /// Holds inactive projectiles ready for reuse; the last entry is reused first.
        /// </summary>
        private List<SpitterProjectile> m_pooled = null;
        private SpitterProjectile m_projectile = null;

        public override bool CanRumble()
        {
            return false;
        }

        protected override void Awake()
        {
            base.Awake();

            m_pooled = new List<SpitterProjectile>();
        }

        protected override void OnExtended()
        {
            base.OnExtended();
            
            // base.OnExtended runs first, so any return timer is already scheduled when the shot
            // leaves.
            SpitterProjectile bolt = GetFromPool();
            bolt.Fire(m_baseDamage);

            if (m_projectileFireSnd != null)
            {
                Debug.Log("SND Xbow Fired. Gameobject = " + this.gameObject);
                m_projectileFireSnd.PlayEvent();
            }
        }

        private SpitterProjectile GetFromPool()
        {
            SpitterProjectile p_projectile = null;

            if (m_pooled.Count > 0)
            {
                p_projectile = m_pooled[m_pooled.Count - 1];
                m_pooled.RemoveAt(m_pooled.Count - 1);
            }
            else
            {
                GameObject go = Instantiate(m_ammunition);
                p_projectile = go.GetComponent<SpitterProjectile>();
            }

            if (p_projectile != null)
            {
                // Subscribed on each take and removed in OnShouldProjectileReturn, so a projectile
                // in flight carries this handler once.
                p_projectile.OnShouldReturn += OnShouldProjectileReturn;

                p_projectile.gameObject.SetActive(true);
                // Prepare places and aims the projectile after activation, and Fire in OnExtended
                // then launches it.
                p_projectile.Prepare(m_spawnPoint, m_releasePoint);
            }
            else
            {
                Debug.LogError("Failed to get bolt for Xbow.");
            }

            return p_projectile;
        }

        private void OnShouldProjectileReturn(SpitterProjectile instance)
        {
            instance.OnShouldReturn -= OnShouldProjectileReturn;

            m_pooled.Add(instance);
            // Deactivated after being added back so it stops moving and colliding until reused.
            instance.gameObject.SetActive(false);
        }

        void IAnimationEventListener.HandleAnimationEvent(string eventID)
        {
            switch (eventID)
            {
                case "HideBolt":
                    m_animBolt.SetActive(false);
                    break;
                case "ShowBolt":
                    m_animBolt.SetActive(true);
                    break;
                // Suspend makes ValidTrigger fail for every trigger type until Resume arrives.
                case "Suspend":
                    m_suspendFire = true;
                    break;
                case "Resume":
                    m_suspendFire = false;
                    break;
                default:
                    base.HandleAnimationEvent(eventID);
                    break;
            }
        }
    }
}
