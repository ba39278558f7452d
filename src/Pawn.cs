/*
 * A base object that caches its Collider in Awake and raises a despawn event after a delay.
 * Position reads and writes the transform directly, and Hurt accepts damage arguments but has no
 * effect.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Sellaren
{
    public class Pawn : BaseObject
    {
        [NonSerialized]
        public bool isDeSpawning;

        [NonSerialized]
        public Vector3 externalVelocity;

        public event DeSpawnHandler OnDeSpawn;

        [NonSerialized]
        public Collider colliderComponent;

        protected override void Awake()
        {
            base.Awake();
            this.colliderComponent = base.GetComponent<Collider>();
        }

        /// <summary>
        /// Has to be started as a coroutine; after the given seconds it raises OnDeSpawn with this
        /// pawn.
        /// </summary>
        internal IEnumerator DelayedDeSpawn(float time)
        {
            yield return new WaitForSeconds(time);
            this.DeSpawn();
            yield break;
        }

        private void DeSpawn()
        {
            // With no subscribers, despawning does nothing; the pawn is not destroyed or disabled
            // here.
            if (this.OnDeSpawn != null)
            {
                this.OnDeSpawn(this);
            }
        }

        public virtual Vector3 position
        {
            get
            {
                return base.transform.position;
            }
            set
            {
                base.transform.position = value;
            }
        }

        public GameObject go
        {
            get
            {
                return base.gameObject;
            }
            private set
            {
            }
        }

        public void Hurt(float damage, bool forced = false, GameObject owner = null, int weaponID = -1, bool noFlash = false, bool heavyDamage = false, bool noCooldown = false, bool noSound = false)
        {
        }
    }
}
