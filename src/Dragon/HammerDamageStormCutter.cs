/*
 * A trigger zone for the dragon boss. When the dragon enters, it damages the dragon's vial, knocks
 * it out, starts combat music, deactivates the electric statues, lowers the icicle count and,
 * after a delay, activates the next spawner. The component and its collider are then switched off,
 * so one entry counts per enable. A boss revive event reactivates the statues five seconds later,
 * and ResetPuzzles cancels pending delays and reactivates them at once.
 */
using System.Collections;
using UnityEngine;

namespace Sellaren.Dragon
{
    public class HammerDamageStormCutter : MonoBehaviour
    {

        [SerializeField]
        private int m_vialDmg = 0;

        [SerializeField]
        private GameObject[] m_spawners = null;

        [SerializeField]
        private IcicleSystem m_icicleSystem = null;

        [SerializeField]
        private ElectricStatue[] m_puzzleComponenets = null;

        [SerializeField]
        private MusicEventTrigger m_MusEirCombat;

        [SerializeField]
        private float m_waitForEirSpawn = 3f;



        [SerializeField]
        private Collider m_collider = null;

        private void Start()
        {
            // Subscribed in Start and removed in OnDestroy rather than tied to enabling, so
            // revives are handled even while the component is disabled.
            AISpawner.OnReviveBoss += ReviveEvent;
        }

        private void OnDisable()
        {
            m_collider.enabled = false;
        }

        private void OnDestroy()
        {
            AISpawner.OnReviveBoss -= ReviveEvent;
        }

        private void OnEnable()
        {
            m_collider.enabled = true;
        }

        void ReviveEvent()
        {
            StartCoroutine(DelayedEnablePuzzleComponents());
        }

        IEnumerator DelayedEnablePuzzleComponents ()
        {
            yield return new WaitForSeconds(5f);
            for (int i = 0; i < m_puzzleComponenets.Length; i++)
            {
                m_puzzleComponenets[i].IsActive = true;
            }
        }

        IEnumerator SpawnEir ( )
        {
            yield return new WaitForSeconds(m_waitForEirSpawn);
            for (int i = 0; i < m_spawners.Length; i++)
            {
                // Only the first inactive spawner is activated per call. With three spawners and
                // the first already active, the second is switched on and the third stays off.
                if (!m_spawners[i].activeSelf)
                {
                    m_spawners[i].SetActive(true);
                    break;
                }
            }
        }

        private void OnTriggerEnter(Collider other)
        {
            AIStateMachineBodyBossDragon AI = other.GetComponent<AIStateMachineBodyBossDragon>();
            if (AI != null)
            {
                enabled = false;

                // Unity still delivers trigger messages to a disabled behaviour, so turning the
                // collider off is what blocks further entries.
                m_collider.enabled = false;
                AI.HitVial(0, m_vialDmg, true);

                AI.Knockout();

                if (m_MusEirCombat != null)
                {
                    m_MusEirCombat.TriggerEvent();
                }

                for (int i = 0; i < m_puzzleComponenets.Length; i++)
                {
                    m_puzzleComponenets[i].IsActive = false;
                }
                StartCoroutine(SpawnEir());
                ReduceIciclesFalling();
        }
        }

        void ReduceIciclesFalling ()
        {
            if (m_icicleSystem != null)
            {
                m_icicleSystem.IciclesOnField -= 1;
            }
        }




        public void ResetPuzzles ()
        {

            // Also cancels a pending SpawnEir and a pending revive re-enable, so no spawner wakes
            // after a reset.
            StopAllCoroutines();

            for (int i = 0; i < m_puzzleComponenets.Length; i++)
            {
                m_puzzleComponenets[i].IsActive = true;
            }
        }
    }
}
