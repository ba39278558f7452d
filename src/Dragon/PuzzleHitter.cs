/*
 * Turns the damager into a piston that strikes whatever lies in front of it. On each extension it
 * casts a short ray from the impact surface and records each player and movable block hit, with
 * its distance. Update then waits until the extender's local z reaches that distance before
 * applying the hit: damage to players when dangerous, and a push for blocks. Impact and
 * water-splash effects come from the shared VFX pool, the splashes driven by animation events.
 * Proximity entry accepts movable blocks as well as the current character.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Sellaren.Dragon
{
    public class PuzzleHitter : PuzzleDamager
    {
        [SerializeField] private bool m_fire = false;
        [SerializeField] private Transform m_extender = null;
        [SerializeField] private Transform m_impactSurface = null;
        [SerializeField, Range(1, 10)] private int m_blockKnockCount = 0;
        [SerializeField] private bool m_dangerous = false;
        [SerializeField] private DamageInfo m_damageInfo = null;
        [SerializeField] private VFXObject m_vfxImpactPrefab = null;
        [SerializeField] private bool m_useWaterVFX = false;
        [SerializeField] private Transform m_vfxSpawn = null;
        [SerializeField] private GameObject m_waterRunningMesh = null;
        [SerializeField] private VFXObject m_vfxWaterSplashRaisePrefab = null;
        [SerializeField] private VFXObject m_vfxWaterSplashLowerPrefab = null;

        /// <summary>
        /// Maps each target to its ray distance from the impact surface; an entry is used up once
        /// the extender's local z reaches that value.
        /// </summary>
        private Dictionary<Player, float> m_targetPlayers = null;
        private Dictionary<MovableBlock, float> m_targetBlocks = null;
        private VFXObject m_vfxWaterSplashRaiseInstance = null;
        private VFXObject m_vfxWaterSplashLowerInstance = null;
        private VFXObject m_vfxImpactInstance = null;

        protected override void Awake()
        {
            base.Awake();

            m_targetPlayers = new Dictionary<Player, float>();
            m_targetBlocks = new Dictionary<MovableBlock, float>();
        }

        protected override void Update()
        {
            if (m_dangerous && m_targetPlayers != null && m_targetPlayers.Count > 0)
            {
                // The keys are copied because entries are removed inside the loop, which would
                // break enumeration of the dictionary itself.
                List<Player> targetKeys = new List<Player>(m_targetPlayers.Keys);
                for (int i = 0; i < targetKeys.Count; i++)
                {
                    // For example, a player recorded at 1.2 is skipped while z is 0.9 and is hit
                    // on the first frame z reaches 1.2 or more.
                    if (m_extender.transform.localPosition.z >= m_targetPlayers[targetKeys[i]])
                    {
                        m_targetPlayers.Remove(targetKeys[i]);

                        IDamageable hitReceiver = targetKeys[i].GetComponent<IDamageable>();
                        if (hitReceiver != null)
                        {
                            // The base damage passed is 0; what the hit does comes from
                            // m_damageInfo.
                            hitReceiver.OnHit(transform, 0, m_damageInfo);

                            OnImpactDetected<Player>(targetKeys[i]);
                        }
                    }
                }
            }

            // Blocks are pushed whether or not the hitter is dangerous.
            if (m_targetBlocks != null && m_targetBlocks.Count > 0)
            {
                List<MovableBlock> targetKeys = new List<MovableBlock>(m_targetBlocks.Keys);
                for (int i = 0; i < targetKeys.Count; i++)
                {
                    if (m_extender.transform.localPosition.z >= m_targetBlocks[targetKeys[i]])
                    {
                        targetKeys[i].Push(m_impactSurface, m_blockKnockCount, true);
                        m_targetBlocks.Remove(targetKeys[i]);

                        OnImpactDetected<MovableBlock>(targetKeys[i]);
                    }
                }
            }
        }

        private void OnImpactDetected<T>(T instance)
        {
            // The effect plays when the hitter is dangerous, or when the instance's class derives
            // directly from MovableBlock.
            if (m_dangerous || instance.GetType().BaseType == typeof(MovableBlock))
            {
                PlayVFX(ref m_vfxImpactInstance, ref m_vfxImpactPrefab, m_impactSurface.position, m_impactSurface);
            }
        }

        protected override void OnExtended()
        {
            base.OnExtended();

            AcquireTargets();
        }

        private void AcquireTargets()
        {
            // Clearing first drops targets from an earlier extension that the extender never
            // reached.
            ClearTargets();

            // The ray is 2 units long and runs from the impact surface along its forward axis.
            RaycastHit[] hits = Physics.RaycastAll(new Ray(m_impactSurface.position, m_impactSurface.transform.forward), 2);

            for (int i = 0; i < hits.Length; i++)
            {
                Player player = hits[i].collider.GetComponent<Player>();
                MovableBlock movableBlock = hits[i].collider.GetComponent<MovableBlock>();

                // ContainsKey guards against one object reporting several hits, since Add throws
                // on a duplicate key.
                if (player != null && !m_targetPlayers.ContainsKey(player))
                {
                    m_targetPlayers.Add(player, hits[i].distance);
                }

                if (movableBlock != null && !m_targetBlocks.ContainsKey(movableBlock))
                {
                    m_targetBlocks.Add(movableBlock, hits[i].distance);
                }
            }
        }

        private void ClearTargets()
        {
            m_targetPlayers.Clear();
            m_targetBlocks.Clear();
        }

        /// <summary>
        /// Unlike the base version, a movable block entering also starts the proximity delay.
        /// </summary>
        protected override void OnTriggerEnter(Collider other)
        {
            if (ValidTrigger(TriggerType.Proximity))
            {
                Player player = other.GetComponent<Player>();
                MovableBlock movableBlock = other.GetComponent<MovableBlock>();

                if (player != null && player.CharacterType == DragonGlobalAccessor.DragonGame.CurrentExplorationCharacterType ||
                    movableBlock != null)
                {

                    if (!m_delayTimer.IsRunning)
                    {
                        m_delayTimer.Start(m_proximityDelay, () =>
                        {
                            ToggleState(!m_oneShot);
                            SetState(DamagerState.Extended, !m_oneShot);
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Water events are handled only when m_useWaterVFX is set. In that mode Reveal shows the
        /// running-water mesh and Splash hides it, and other IDs go to the base handler.
        /// </summary>
        protected override void HandleAnimationEvent(string eventID)
        {
            if (m_useWaterVFX)
            {
                switch (eventID)
                {
                    case "VFX_Reveal":
                        PlayVFX(ref m_vfxWaterSplashRaiseInstance, ref m_vfxWaterSplashRaisePrefab, m_vfxSpawn.position);
                        m_waterRunningMesh.SetActive(true);
                        break;
                    case "VFX_Splash":
                        PlayVFX(ref m_vfxWaterSplashLowerInstance, ref m_vfxWaterSplashLowerPrefab, m_vfxSpawn.position);
                        m_waterRunningMesh.SetActive(false);
                        break;
                    default:
                        base.HandleAnimationEvent(eventID);
                        break;
                }
            }
        }

        /// <summary>
        /// Takes an instance from VFXPool and stores it in the caller's field through ref. Nothing
        /// plays if the pool returns null, and a parent is attached only when one is given.
        /// </summary>
        private void PlayVFX(ref VFXObject instance, ref VFXObject prefab, Vector3 spawnPoint, Transform parent = null)
        {
            instance = VFXPool.Instance.GetFromPool(prefab, true);

            if (instance != null)
            {
                if (parent != null)
                {
                    instance.transform.parent = parent;
                }

                instance.transform.position = spawnPoint;
                instance.Play();
            }
        }

        public override void ResetOnGameOver()
        {
            base.ResetOnGameOver();

            // Drops pending targets so a strike queued before game over is not applied after the
            // reset.
            ClearTargets();
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            // Hides the water mesh so it does not stay visible if the hitter is disabled
            // mid-cycle.
            if (m_waterRunningMesh != null)
            {
                m_waterRunningMesh.SetActive(false);
            }
        }
    }
}
