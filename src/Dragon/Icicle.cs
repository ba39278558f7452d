/*
 * A destructible icicle drops from m_startPos to m_endPos, growing from zero scale to m_fallSize
 * over m_fallTime, and explodes on landing. Only the boss dragon can damage it. At zero health it
 * heats up over m_resetTime, explodes, runs its trigger action and resets. Both coroutines poll
 * m_icicleState and stop once it becomes Dead, so Reset cancels a fall or melt in progress.
 */
using UnityEngine;
using System.Collections;

namespace Sellaren.Dragon {
    public class Icicle : DragonDestructible {

        public enum IcicleLife {
            Falling,
            Alive,
            Dying,
            Dead
        }

        [SerializeField] float m_fallTime = 2.0f;
        [SerializeField] float m_resetTime = 2.0f;
        [SerializeField] Vector3 m_fallSize;
        [SerializeField] GrenadeExplosion m_impactExplotion;
        /// <summary>
        /// Cycle: Fall sets Falling, FallDown sets Alive, KillIt sets Dying, and Reset returns to
        /// Dead.
        /// </summary>
        [SerializeField, ReadOnly] IcicleLife m_icicleState = IcicleLife.Dead;

        [HeaderAttribute("Transform")]
        [SerializeField] Transform m_startPos;
        [SerializeField] Transform m_endPos;

        [SerializeField] PostFabricEvent m_sndIcicleFall;
        [SerializeField] PostFabricEvent m_sndIcicleImpact;
        [SerializeField] PostFabricEvent m_sndIcicleHeatLoop;

        Renderer iceRenderer;
        int m_shaderHeatUpPropertyID = Shader.PropertyToID("_HeatUp");
        bool HurtByBoss = false;
        /// <summary>
        /// Set in OnEnable and cleared in OnDisable after its Reset call, so Reset only touches the
        /// transform and material while enabled.
        /// </summary>
        bool m_setup = false;

        protected override void Awake() {
            base.Awake();
            iceRenderer = GetComponent<Renderer>();
        }

        public IcicleLife CurrentIcicleState { get { return m_icicleState; } set { m_icicleState = value; } }

        protected override void OnEnable() {
            base.OnEnable();
            transform.position = m_startPos.position;
            m_setup = true;
        }

        protected override void OnDisable() {
            base.OnDisable();
            Reset();
            m_setup = false;
        }

        public void Fall() {
            m_icicleState = IcicleLife.Falling;
            OnUntriggered();
            if( m_sndIcicleFall != null ) {
                m_sndIcicleFall.PlayEvent();
            }
            // Hosted on the game object rather than this icicle, so disabling the icicle does not
            // stop the coroutine. The Dead state set by Reset is what ends it.
            DragonGlobalAccessor.DragonGame.StartCoroutine(FallDown(m_endPos));
        }

        public void Reset() {
            if(m_setup) {
                transform.localScale = Vector3.zero;
                transform.position = m_startPos.position;
                HurtByBoss = false;
                iceRenderer.material.SetFloat(m_shaderHeatUpPropertyID, 0.0f);
                m_icicleState = IcicleLife.Dead;
                if( m_sndIcicleHeatLoop != null ) {
                    m_sndIcicleHeatLoop.StopEvent();
                }
            }
        }


        IEnumerator KillIt() {
            m_icicleState = IcicleLife.Dying;
            bool notDeadYet = true;
            float time = 0;
            bool exploded = false;

            if( m_sndIcicleHeatLoop != null ) {
                m_sndIcicleHeatLoop.PlayEvent();
            }

            while (notDeadYet && m_icicleState != IcicleLife.Dead) {
                yield return null;
                time += Time.deltaTime;
                iceRenderer.material.SetFloat(m_shaderHeatUpPropertyID, time / m_resetTime);
                // The explosion fires early enough to finish as the heat-up completes. For
                // example, with m_resetTime 2 and an explosion time of 0.5, it fires on the first
                // frame where time reaches 1.5.
                if (!exploded && time + m_impactExplotion.Stats.explosionTime >= m_resetTime) {
                    m_impactExplotion.Explode(); exploded = true;

                    if( m_sndIcicleHeatLoop != null ) {
                        m_sndIcicleHeatLoop.StopEvent();
                    }

                }
                if (time >= m_resetTime) {
                    notDeadYet = false;
                    iceRenderer.material.SetFloat(m_shaderHeatUpPropertyID, 1.0f);
                }
            }
            // If Reset ran mid-melt, the state is Dead and the trigger action is skipped.
            if (m_icicleState != IcicleLife.Dead) {
                TriggerAction();
                Reset();
            }
        }

        IEnumerator FallDown(Transform EndDestination) {
            float currentTime = 0;
            bool fallen = false;
            Vector3 startPostion = transform.position;
            m_icicleState = IcicleLife.Alive;
            yield return null;
            while (!fallen && m_icicleState != IcicleLife.Dead) {
                currentTime += Time.deltaTime;
                // On the last frame the fraction can pass 1, for example 2.01 / 2. Vector3.Lerp
                // clamps it, so the icicle ends exactly at the destination and full size.
                transform.position = Vector3.Lerp(startPostion, EndDestination.position, currentTime / m_fallTime);
                transform.localScale = Vector3.Lerp(Vector3.zero, m_fallSize, currentTime / m_fallTime);
                if ((currentTime / m_fallTime) >= 1.0f) {
                    fallen = true;
                }
                yield return null;
            }
            // Only explodes if no Reset happened during the fall, since Reset leaves the state
            // Dead.
            if(m_icicleState == IcicleLife.Alive) {
                m_impactExplotion.Explode();

                if( m_sndIcicleImpact != null ) {
                    m_sndIcicleImpact.PlayEvent();
                }

            }

        }

        /// <summary>
        /// HurtByBoss is set before Hurt because the override ignores damage without it. The flag
        /// stays true until Reset, so later direct Hurt calls also subtract health.
        /// </summary>
        public override void OnHit(Transform sender, int amount, DamageInfo damageInfo) {
            if (damageInfo.ownerOfAttack != null) {
                if (damageInfo.ownerOfAttack.GetComponent<AIStateMachineBodyBossDragon>() != null) {
                    if (m_health > 0) {
                        PlayAudio(m_audioDragonInteractID);
                        HurtByBoss = true;
                        Hurt(amount, damageInfo);
                    }
                }
            }
        }

        /// <summary>
        /// Does not call base.Hurt. The Dead and Dying guard makes KillIt start only once, even if
        /// more hits arrive while it melts.
        /// </summary>
        public override void Hurt(float damage, DamageInfo damageInfo) {
            if (HurtByBoss) {
                m_health -= damage;
                if (m_health <= 0) {
                    if (m_icicleState != IcicleLife.Dead && m_icicleState != IcicleLife.Dying) {
                        StartCoroutine(KillIt());
                    }
                }
            }
        }

    }
}
