/*
 * Implements one vine cell with two states. Untriggered is the grown state: a solid collider, a
 * nav-mesh obstacle and refilled health. Triggered is the hidden state, with a trigger collider
 * and no obstacle. DragonVine drives the tile through Spawn and Despawn and listens to its three
 * events. Hits arrive through Hurt or ExternalHurt and resolve a frame later in DelayedHurt, which
 * may despawn the tile and start propagation. A shader value, animated in Update, runs to 0 when
 * grown and to 1 when hidden.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

namespace Sellaren.Dragon
{
    [RequireComponent(typeof(BoxCollider))]
    public class DragonVineTile : CombatInducedAction
    {
        /// <summary>
        /// Flags that an attack's element must fully contain to count as valid; see ValidElement.
        /// </summary>
        [SerializeField, EnumFlags] private ElementalType m_element;
        /// <summary>
        /// Health set on reset and on each regrowth; a damaging hit removes all remaining Health,
        /// so this value doesn't set how many hits a tile takes.
        /// </summary>
        [SerializeField] private int m_physicalHitCount;
        [SerializeField] private MeshRenderer m_renderer;
        [SerializeField, HideInInspector] private BoxCollider m_collider;
        [SerializeField] private ShaderPropertyAnimator m_shaderAnimator;
        [SerializeField] private NavMeshObstacle m_navObstacle;

        [Header("Sounds")]
        [SerializeField] private PostFabricEvent m_growSound;
        [SerializeField] private PostFabricEvent m_shrinkSound;

        private int m_nodeIndex;
        private DragonVine m_dragonVine;
        private DamageInfo m_damageInfo;
        private int m_baseDamage;
        /// <summary>
        /// True while Update is lerping the shader value; CanRumble returns false while it is set.
        /// </summary>
        private bool m_isAnimating;

        /// <summary>
        /// Start value, end value and elapsed time of the current lerp, set again by each
        /// Start*Animation call.
        /// </summary>
        private float m_currentInitialAnimValue;
        private float m_currentTargetAnimValue;
        private float m_currentTime;

        [SerializeField] private float m_animationDuration = 1;

        /// <summary>
        /// Both events carry this tile's node index, which DragonVine uses as its map key.
        /// </summary>
        public event OnSpawnedHandler OnSpawned;
        public event OnSpawnedHandler OnDespawned;
        public delegate void OnSpawnedHandler(int index);
        public event OnPlayerStepStatusChangedHandler OnStepStatusChanged;
        public delegate void OnPlayerStepStatusChangedHandler(bool additive, int index, IDamageable damageable);

        public override bool ConsumeSender(DamageInfo damageInfo)
        {
            //repells the dragon, as there is no destructive DragonAttack
            return CurrentState == BinaryState.Untriggered;
        }

        /// <summary>
        /// Every tile starts hidden, with full health, before the vine grows any.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            ResetTile();
        }

        #region animation

        /// <summary>
        /// The lerp factor is time/duration, which Mathf.Lerp clamps to 1. Time advances after the
        /// value is written, so the frame that finds time at or past the duration writes the exact
        /// target and then stops. With a duration of 1, half a second in gives the midpoint.
        /// </summary>
        private void Update()
        {
            if (m_isAnimating)
            {
                float value = Mathf.Lerp(m_currentInitialAnimValue, m_currentTargetAnimValue, m_currentTime / m_animationDuration);

                m_shaderAnimator.Animate = value;

                if (m_currentTime < m_animationDuration)
                {
                    m_currentTime += Time.deltaTime;
                }
                else
                {
                    m_isAnimating = false;
                    m_currentTime = 0;
                }
            }
        }

        #endregion animation

        /// <summary>
        /// Returns the tile to hidden: health refilled, collider made a trigger, TriggerAction
        /// called, and the shader snapped to 1 without animation or sound.
        /// </summary>
        public void ResetTile()
        {
            Health = m_physicalHitCount;

            m_collider.isTrigger = true;
            m_navObstacle.enabled = true;

            TriggerAction();
            StartShrinkAnimation(true);
        }

        #region lifecycle

        /// <summary>
        /// Needs to run before any growth or hit, since Despawn calls into the vine and
        /// DamagePlayer sends the stored damage info, whose owner is set to this tile's transform.
        /// </summary>
        public void InitializeTile(DragonVine dragonVine, int index, DamageInfo damageInfo, int baseDamage)
        {
            m_dragonVine = dragonVine;
            m_nodeIndex = index;
            m_baseDamage = baseDamage;

            m_damageInfo = damageInfo;
            m_damageInfo.ownerOfAttack = this.transform;
        }

        /// <summary>
        /// The event and the animation run only when SetState returns true; force skips the
        /// animation and the sound.
        /// </summary>
        public void Spawn(bool force)
        {
            if (SetState(BinaryState.Untriggered, false))
            {
                if (OnSpawned != null) { OnSpawned(m_nodeIndex); }

                StartGrowAnimation(force);
            }
        }

        /// <summary>
        /// OnDespawned fires before the shrink and the propagation, so the vine's maps are updated
        /// first; propagation reuses the info of the hit that emptied this tile.
        /// </summary>
        public void Despawn(DamageInfo damageInfo, bool propagate)
        {
            if (SetState(BinaryState.Triggered, false))
            {
                if (OnDespawned != null) { OnDespawned(m_nodeIndex); }

                StartShrinkAnimation();

                if (propagate)
                {
                    m_dragonVine.Propogate(m_nodeIndex, damageInfo);
                }
            }
        }

        #endregion lifecycle

        /// <summary>
        /// Also resolved a frame later; this path skips Hurt's Player check, and DelayedHurt still
        /// checks the attacker.
        /// </summary>
        public void ExternalHurt(float damage, DamageInfo damageInfo, bool propagate = false)
        {
            StartCoroutine(DelayedHurt(damage, damageInfo, propagate));
        }

        //only triggers for either dragon breath, or specific element type
        public override void Hurt(float damage, DamageInfo damageInfo)
        {
            // An attack whose owner has no Player component does nothing here. A player hit
            // propagates when the player is the Dragon character type, or when the attack has an
            // element that passes ValidElement.
            Player player = damageInfo.ownerOfAttack.GetComponent<Player>();

            if (player != null)
            {
                bool canBeDestroyed = player.CharacterType == ExplorationCharacterType.Dragon ||
                    (damageInfo.HasElementalType && ValidElement(damageInfo.elementalType));

                StartCoroutine(DelayedHurt(damage, damageInfo, canBeDestroyed));
            }
        }

        /// <summary>
        /// Waits one frame, then acts only on a grown tile. Damage equals current Health, so one
        /// hit empties it. Two cases deal 0 instead: a Dragon attack whose element fails
        /// ValidElement, and an attacker with no Player. With a hit count of 0, Health is already
        /// 0, so even a 0-damage pass reaches the despawn branch.
        /// </summary>
        public IEnumerator DelayedHurt(float damage, DamageInfo damageInfo, bool propagate)
        {
            yield return null;

            if (CurrentState == BinaryState.Untriggered)
            {
                float localDamage = Health;
                Player player = damageInfo.ownerOfAttack.GetComponent<Player>();

                if (player != null)
                {
                    if (player.CharacterType == ExplorationCharacterType.Dragon && damageInfo.HasElementalType)
                    {
                        localDamage = ValidElement(damageInfo.elementalType) ? Health : 0;
                    }
                }
                else
                {
                    localDamage = 0;
                }

                this.Health -= localDamage;

                //when it dies, the tile should despawn, leaving a gap for the vine to trickle through
                if (Health <= 0)
                {
                    this.Health = 0;
                    Despawn(damageInfo, propagate);
                }
            }
        }

        /// <summary>
        /// Only a grown tile that isn't mid-animation reports true.
        /// </summary>
        public override bool CanRumble()
        {
            return CurrentState == BinaryState.Untriggered && !m_isAnimating;
        }

        /// <summary>
        /// Hidden: players pass through, so contact reaches OnTriggerEnter/Exit, and the nav mesh
        /// no longer treats the cell as blocked.
        /// </summary>
        protected override void OnTriggered()
        {
            base.OnTriggered();

            m_collider.isTrigger = true;
            m_navObstacle.enabled = false;
        }

        /// <summary>
        /// Grown: the collider is solid, so contact reaches OnCollisionEnter; the nav obstacle is
        /// on and health is refilled.
        /// </summary>
        protected override void OnUntriggered()
        {
            base.OnUntriggered();

            m_collider.isTrigger = false;
            m_navObstacle.enabled = true;

            Health = m_physicalHitCount;
        }

        /// <summary>
        /// True when element contains every flag of m_element. For a tile set to Fire, Fire|Ice
        /// passes and Ice fails; a tile with no flags set accepts any element.
        /// </summary>
        private bool ValidElement(ElementalType element)
        {
            return ((element | m_element) == element);
        }

        /// <summary>
        /// In the editor, fills the collider and obstacle from this GameObject when they are
        /// unassigned.
        /// </summary>
        protected void OnValidate()
        {
            if (m_collider == null)
            {
                m_collider = GetComponent<BoxCollider>();
            }

            if (m_navObstacle == null)
            {
                m_navObstacle = GetComponent<NavMeshObstacle>();
            }
        }

        #region listeners

        /// <summary>
        /// Trigger callbacks only fire while the tile is hidden; a player stepping in stops the
        /// vine growing onto this cell.
        /// </summary>
        private void OnTriggerEnter(Collider other)
        {
            Player player = other.GetComponent<Player>();

            if (player != null && OnStepStatusChanged != null)
            {
                SetTileRegistrationStatus(player, true);
            }
        }

        private void OnTriggerExit(Collider other)
        {
            Player player = other.GetComponent<Player>();

            if (player != null)
            {
                SetTileRegistrationStatus(player, false);
            }
        }

        /// <summary>
        /// Only a solid (grown) collider produces collisions, so touching a grown tile damages the
        /// player once per contact.
        /// </summary>
        private void OnCollisionEnter(Collision collision)
        {
            Player player = collision.gameObject.GetComponent<Player>();

            if (player != null)
            {
                IDamageable damageable = player.GetCombatHandler();
                if (damageable != null)
                {
                    DamagePlayer(damageable);
                }
            }
        }

        private void DamagePlayer(IDamageable damageable)
        {
            damageable.OnHit(transform.transform, m_baseDamage, m_damageInfo);
        }

        #endregion listeners

        #region support methods
        /// <summary>
        /// Sends this tile's index together with the player's combat handler.
        /// </summary>
        private void SetTileRegistrationStatus(Player player, bool additive)
        {
            if (player != null && OnStepStatusChanged != null)
            {
                IDamageable damageable = player.GetCombatHandler();
                OnStepStatusChanged(additive, m_nodeIndex, damageable);
            }
        }
        #endregion support methods

        #region animation support

        /// <summary>
        /// Grows toward 0. The forced path snaps to 0 and stops any running lerp, with no sound.
        /// Otherwise the lerp starts from the current value if a lerp is running, or from 1, so a
        /// reversal mid-animation doesn't jump.
        /// </summary>
        private void StartGrowAnimation(bool forced = false)
        {
            if (forced)
            {
                m_isAnimating = false;
                m_currentTime = 0;
                m_shaderAnimator.Animate = 0;
            }
            else
            {
                m_currentInitialAnimValue = m_isAnimating ? m_shaderAnimator.Animate : 1;
                m_currentTargetAnimValue = 0;
                m_currentTime = 0;

                m_growSound.PlayEvent();
                m_isAnimating = true;
            }
        }

        /// <summary>
        /// Mirrors StartGrowAnimation toward 1; the forced path only sets the value.
        /// </summary>
        private void StartShrinkAnimation(bool forced = false)
        {
            if (forced)
            {
                m_shaderAnimator.Animate = 1;
            }
            else
            {
                m_currentInitialAnimValue = m_isAnimating ? m_shaderAnimator.Animate : 0;
                m_currentTargetAnimValue = 1;
                m_currentTime = 0;

                m_shrinkSound.PlayEvent();
                m_isAnimating = true;
            }
        }

        /// <summary>
        /// A lerp cut short by disabling is not resumed; the shader keeps its last written value.
        /// </summary>
        protected override void OnDisable()
        {
            base.OnDisable();

            m_isAnimating = false;
        }

        #endregion animation support
    }
}
