/*
 * Keeps a fixed pool of enemy health bars, plus one patch-trap bar, under this object, all built
 * in Start. Register gives the first inactive pooled bar to a combat handler and Unregister frees
 * the bars bound to it. The patch-trap bar is a single slot that holds one trap at a time.
 * HideMenu and ShowMenu fade the whole set through the canvas group alpha without changing which
 * bars are active.
 */
namespace Sellaren.Dragon
{
    using UnityEngine;

    public class EnemyHealthBarManager : BaseObject
    {
        [SerializeField]
        private GameObject m_enemyHealthbarPrefab;

        [SerializeField]
        private GameObject m_patchTrapHealthBarPrefab;

        [SerializeField]
        private int m_poolSize = 10;

        [SerializeField]
        private CanvasGroup m_canvasGroup;

        private EnemyHealthBar[] m_pool;
        private PatchTrapHealthBar m_patchTrapHealthBar;

        protected override void Start()
        {
            base.Start();
            // Registration fails when another manager is already registered, and this one is then
            // queued for destruction.
            if (!DragonGlobalAccessor.DragonGameUIManager.RegisterEnemyHealthBarManager(this))
            {
                Debug.LogWarning("Multiple Enemy Health Bar managers registered.");
                Destroy(gameObject);
            }
            // The pool size is set once here; every later loop runs to m_poolSize, so it must not
            // grow after Start.
            m_pool = new EnemyHealthBar[m_poolSize];

            for (int i = 0; i < m_poolSize; i++)
            {
                GameObject obj = Instantiate(m_enemyHealthbarPrefab);
                m_pool[i] = obj.GetComponent<EnemyHealthBar>();
                // Passing false for worldPositionStays keeps the prefab's local layout under this
                // transform.
                obj.transform.SetParent(base.transform, false);
                obj.gameObject.SetActive(false);
            }

            GameObject gObj = Instantiate(m_patchTrapHealthBarPrefab);
            m_patchTrapHealthBar = gObj.GetComponent<PatchTrapHealthBar>();
            gObj.transform.SetParent(base.transform, false);
            gObj.gameObject.SetActive(false);
        }

        public void Register(CombatHandler combatHandler, CombatHandler.HealthBarType healthBarType)
        {
            EnemyHealthBar healthBar = GetHealthBar();
            // A null bar means all m_poolSize bars are in use, and this handler gets none.
            if (healthBar != null)
            {
                healthBar.Activate(combatHandler, healthBarType);
                Debug.Log(combatHandler.name + " registered a healthbar.", healthBar);
            }
            else
            {
                Debug.LogError("EnemyHealthBarManager too short, need to create more");
            }
        }

        public void Register(PatchTrap patchTrap)
        {
            if (!m_patchTrapHealthBar.isActive)
            {
                m_patchTrapHealthBar.gameObject.SetActive(true);
                m_patchTrapHealthBar.Activate(patchTrap);
            }
            else
            {
                Debug.LogError("Patch trap healthbar was already registered.");
            }
        }

        public void Unregister(CombatHandler combatHandler)
        {
            // Frees every bar bound to the handler, so a handler registered twice loses both bars.
            for (int i = 0; i < m_poolSize; i++)
            {
                if (m_pool[i].GetCombatHandler() == combatHandler)
                {
                    m_pool[i].FreeHealthBar();
                    Debug.Log(combatHandler.name + " unregistered a healthbar.");
                }
            }
        }

        public void Unregister(PatchTrap patchTrap)
        {
            // The argument is not checked; whichever trap holds the single bar is freed.
            m_patchTrapHealthBar.FreeHealthBar();

        }

        public void CleanAllHealthBars()
        {
            for (int i = 0; i < m_poolSize; i++)
            {
                m_pool[i].FreeHealthBar();
            }
        }

        private EnemyHealthBar GetHealthBar()
        {
            // Linear scan that returns the first free slot.
            for (int i = 0; i < m_poolSize; i++)
            {
                if (!m_pool[i].isActive)
                {
                    return m_pool[i];
                }
            }
            return null;
        }

        public void HideMenu()
        {
            m_canvasGroup.alpha = 0;
        }

        public void ShowMenu()
        {
            m_canvasGroup.alpha = 1;
        }
    }
}
