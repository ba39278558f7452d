/*
 * Drops boulders at random points around this object for a limited time after Trigger, or without
 * end when m_alwaysPlay is set. Update keeps two timers: one spaces the drops by a randomised gap,
 * and the other ends the run and stops the falling sound. Each drop moves the trap spawner's end
 * point and then spawns the next trap.
 */
using UnityEngine;

namespace Sellaren.Dragon
{
    public class BoulderSystem : BossRoomInteraction
    {
        [SerializeField]
        private TrapSpawner m_spawner = null;

        [SerializeField]
        private float m_hightSpawn = 0f;

        [SerializeField]
        private Vector2 m_randomSpawnSize = new Vector2(10, 10);

        [SerializeField]
        private float m_RandomOfsetHight = 3f;

        [SerializeField]
        private float m_timebetweenBoulders = 2f;

        [SerializeField]
        private float m_timebetweenBouldersVariance = 0.25f;

        [SerializeField]
        private float m_totalTimeForbouldersFalling = 2f;

        private float m_currentTimeBetweenBoulders = 0f;

        private float m_timePassed = 0f;
        private float m_totalTimePassed = 0f;

        [ReadOnly]
        [SerializeField]
        private bool active = false;

        [SerializeField]
        private bool m_alwaysPlay = false;

        [Header("Audio components")]
        [SerializeField]
        private PostFabricEvent m_sndBouldersFall = null;

        [Header("Puzzle components")]
        [SerializeField]
        private GoregutterPuzzleController m_goregutterPuzzleController = null;


        public override void Trigger()
        {
            active = true;
            if (m_sndBouldersFall != null)
                m_sndBouldersFall.PlayEvent();
            if (m_goregutterPuzzleController)
                m_goregutterPuzzleController.DropBlock();

        }


        protected override void OnEnable()
        {
            base.OnEnable();
            // The gap is the base time plus a uniform offset within the variance. With 2 and 0.25,
            // each gap lies between 1.75 and 2.25 seconds.
            m_currentTimeBetweenBoulders = m_timebetweenBoulders + Random.Range(-m_timebetweenBouldersVariance, m_timebetweenBouldersVariance);
            m_timePassed = 0;
            m_totalTimePassed = 0;
            active = false;
        }

        public  void TriggerBoulder()
        {
            // X and Z are centred on this object, while Y is an absolute height. At (5,0,8) with
            // size (10,10), height 20 and offset 3, X falls in 0..10, Z in 3..13 and Y in 17..23.
            Vector3 SpawnPoz = new Vector3(this.transform.position.x + Random.Range(-(m_randomSpawnSize.x/2), (m_randomSpawnSize.x / 2)), m_hightSpawn + Random.Range(-m_RandomOfsetHight, m_RandomOfsetHight), this.transform.position.z + Random.Range(-(m_randomSpawnSize.y / 2), (m_randomSpawnSize.y / 2)));
            m_spawner.EndPos.position = SpawnPoz;
            m_spawner.SwapToNextTrap();

            // Passes this transform to SpawnTrap; DisableBoulderSystemEvent later removes the
            // grenades whose owner is this transform.
            m_spawner.SpawnTrap(this.transform);
        }

        private void Update()
        {
            if (active||m_alwaysPlay)
            {
                m_timePassed += Time.deltaTime;
                m_totalTimePassed += Time.deltaTime;
                if (m_timePassed >= m_currentTimeBetweenBoulders)
                {
                    TriggerBoulder();
                    m_currentTimeBetweenBoulders = m_timebetweenBoulders + Random.Range(-m_timebetweenBouldersVariance, m_timebetweenBouldersVariance);
                    m_timePassed = 0;
                }
            }
            // m_timePassed is not cleared here, so time toward the next drop carries into the next
            // Trigger. With a 2 second run and a 2.1 second gap drawn, a run ends with no boulder.
            if (m_totalTimePassed >= m_totalTimeForbouldersFalling && !m_alwaysPlay)
            {
                active = false;
                m_totalTimePassed = 0;
                 if (m_sndBouldersFall!=null)
                    m_sndBouldersFall.StopEvent();
            }
        }
    }
}
