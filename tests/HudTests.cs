/*
 * Three tests that build parts of the game UI by hand on top of the EngineTest helpers: a pooled
 * enemy health bar manager, banner triggers with a show delay, and the quick-use and hearts HUD
 * over the two spawned heroes. Each test first creates the game through GameRig or Heroes and then
 * builds its UI objects inactive, sets their private fields through Set, and only then activates
 * them, so that Unity's Awake and OnEnable run with those fields filled. Run advances the loop
 * between steps, and the asserts check state only after it.
 */
using Dragon.Host;
using Sellaren.Dragon;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Dragon.Tests
{
    /// <summary>The HUD of the game UI prefab.</summary>
    public class HudTests : EngineTest
    {
        /// <summary>The enemy bar prefab (a human, dragon and turret bar, each a red (damage) and a green (health) fill) and the patch trap bar prefab.</summary>
        private static (GameObject bar, GameObject trap) BarPrefabs()
        {
            // The three bar kinds are built in the order Human, Dragon, Turret, and index i ties
            // red[i] and green[i] to kinds[i].
            GameObject bar = Child(BootScene.PrefabRoot, "EnemyHealthBar");
            EnemyHealthBar healthBar = bar.AddComponent<EnemyHealthBar>();
            string[] kinds = { "Human", "Dragon", "Turret" };
            Image[] red = new Image[3], green = new Image[3];
            for (int i = 0; i < 3; i++)
            {
                GameObject kind = Child(bar, kinds[i]);
                // The field name comes from the kind: "Human" gives "m_humanHealthBar".
                Set(healthBar, "m_" + kinds[i].ToLowerInvariant() + "HealthBar", kind);
                red[i] = Child(kind, "Red").AddComponent<Image>();
                green[i] = Child(kind, "Green").AddComponent<Image>();
            }
            // The fill arrays keep the order of kinds, so index 0 holds the human bar's fills,
            // which the first test reads.
            Set(healthBar, "m_enemyHealthTakedamageRed", red);
            Set(healthBar, "m_enemyHealthFilledGreen", green);
            // The trap bar prefab carries only a PatchTrapHealthBar component and no fill images.
            GameObject trap = Child(BootScene.PrefabRoot, "PatchTrapHealthBar", typeof(PatchTrapHealthBar));
            return (bar, trap);
        }

        [Fact]
        public void AnEnemyOnScreenGetsABarThatFollowsItsHealthDrainsTheDamageAndGoesWhenItDiesOrLeaves()
        {
            GameRig.Game();
            new GameObject("Main Camera").AddComponent<Camera>().tag = "MainCamera";
            Make<DragonGameUIManager>("[GameUI]");
            GameObject managerObject = new GameObject("EnemyHealthBars");
            // The manager stays inactive until its prefabs, pool size and canvas group are set,
            // because Unity delays Awake on an inactive object until it is activated.
            managerObject.SetActive(false);
            EnemyHealthBarManager bars = managerObject.AddComponent<EnemyHealthBarManager>();
            var (barPrefab, trapPrefab) = BarPrefabs();
            Set(bars, "m_enemyHealthbarPrefab", barPrefab);
            Set(bars, "m_patchTrapHealthBarPrefab", trapPrefab);
            // A pool of 2 gives one bar per enemy, and the assert after Run(2) expects exactly two
            // bars, both inactive.
            Set(bars, "m_poolSize", 2);
            Set(bars, "m_canvasGroup", managerObject.AddComponent<CanvasGroup>());
            managerObject.SetActive(true);

            HumanCombatHandler[] enemies = new HumanCombatHandler[2];
            for (int i = 0; i < 2; i++)
            {
                GameObject body = Fighters.Body("Enemy" + i, new Vector3(i * 4f, 0f, 5f), "Idle");
                enemies[i] = body.AddComponent<HumanCombatHandler>();
                // With 4 hearts, each TakeEffectDamage(2) below takes half the bar, so green goes
                // from 1 to 0.5 and then to 0.
                Set(enemies[i], "m_stats", Fighters.Stats(hearts: 4));
                // SendMessage("OnBecameVisible") further down reaches every component on the body,
                // this CheckVisible included, the way Unity's renderer callbacks would.
                Set(enemies[i], "isObjectVisable", body.AddComponent<CheckVisible>());
                body.SetActive(true);
            }
            Run(2);
            EnemyHealthBar[] pool = managerObject.GetComponentsInChildren<EnemyHealthBar>(true);
            Assert.Equal(2, pool.Length);
            Assert.All(pool, bar => Assert.False(bar.isActive));

            // The renderer comes into a camera's view: the enemy takes a bar, green and red full.
            enemies[0].SendMessage("OnBecameVisible");
            // Which pooled bar an enemy receives is not fixed, so each bar is looked up by its
            // combat handler.
            EnemyHealthBar bar0 = System.Array.Find(pool, b => b.GetCombatHandler() == enemies[0]);
            Assert.NotNull(bar0);
            Assert.True(bar0.gameObject.activeSelf);
            Image green = Get<Image[]>(bar0, "m_enemyHealthFilledGreen")[0];
            Image red = Get<Image[]>(bar0, "m_enemyHealthTakedamageRed")[0];
            Assert.Equal(1f, green.fillAmount);
            Run(1);
            // One Run after assignment, the bar sits at the enemy's screen point raised by
            // healthBarHeight.
            Assert.Equal(Camera.main.WorldToScreenPoint(enemies[0].transform.position + Vector3.up * enemies[0].healthBarHeight), bar0.transform.position);

            // A hit drops the green at once; the red drains down behind it and stops there.
            enemies[0].TakeEffectDamage(2);
            Assert.Equal(0.5f, green.fillAmount);
            Run(10);
            // After 10 runs the red lies strictly between 0.5 and 1, so it drains gradually; after
            // 600 more it settles exactly on the green's 0.5.
            Assert.InRange(red.fillAmount, 0.51f, 0.99f);
            Run(600);
            Assert.Equal(0.5f, red.fillAmount);
            Assert.True(bar0.gameObject.activeSelf);

            // Hiding the HUD fades the bars; the second enemy's bar comes and goes with the view.
            DragonGlobalAccessor.DragonGameUIManager.HideAllMenus();
            // Hiding the HUD fades the whole canvas group to 0, yet a bar assigned afterwards
            // still counts as active.
            Assert.Equal(0f, managerObject.GetComponent<CanvasGroup>().alpha);
            enemies[1].SendMessage("OnBecameVisible");
            EnemyHealthBar bar1 = System.Array.Find(pool, b => b.GetCombatHandler() == enemies[1]);
            Assert.True(bar1.isActive);
            enemies[1].SendMessage("OnBecameInvisible");
            Assert.False(bar1.isActive);
            // Leaving the view both clears isActive and deactivates the bar's object.
            Assert.False(bar1.gameObject.activeSelf);

            // The killing blow hides the bar.
            enemies[0].TakeEffectDamage(2);
            // The second hit empties the green and hides the bar at once, with no Run in between.
            Assert.Equal(0f, green.fillAmount);
            Assert.False(bar0.gameObject.activeSelf);
        }

        [Fact]
        public void ABannerTriggerShowsItsBannerAfterTheDelayANewOneReplacesAWaitingOneAndHidingTheHudCancels()
        {
            GameRig.Game();
            Make<DragonGameUIManager>("[GameUI]");
            GameObject bannersObject = new GameObject("Banners");
            // Like the health bar manager, the banners object is activated only after every banner
            // field is set.
            bannersObject.SetActive(false);
            BannersManager banners = bannersObject.AddComponent<BannersManager>();
            foreach (string field in new[] { "m_HHExterior", "m_HHCampground", "m_HHDungeon", "m_HHBoss", "m_HHHotburple", "m_VMExterior", "m_VMDungeon",
                "m_VMBoss", "m_VMStormcutter", "m_BBExterior", "m_BBDungeon", "m_BBBoss", "m_BBCrimsonGoregutter", "m_BossEir", "m_unlockedAirstrike" })
            {
                // Substring(2) removes "m_", so for example "m_HHBoss" gets a child named
                // "HHBoss"; every banner starts inactive, so activeSelf shows which one was shown.
                GameObject banner = Child(bannersObject, field.Substring(2));
                banner.SetActive(false);
                Set(banners, field, banner);
            }
            Animator animator = bannersObject.AddComponent<Animator>();
            Set(banners, "m_animator", animator);
            GameObject objectivesBanner = new GameObject("ObjectivesBanner");
            objectivesBanner.SetActive(false);
            Set(banners, "m_objectivesManagerBannerPrefab", Child(objectivesBanner, "Banner"));
            bannersObject.SetActive(true);
            Run(2);
            GameObject hhBoss = Get<GameObject>(banners, "m_HHBoss"), vmBoss = Get<GameObject>(banners, "m_VMBoss"), eir = Get<GameObject>(banners, "m_BossEir");

            // Each call makes a separate trigger object with a 1 second delay.
            TriggerBannerEvent Trigger(BannerType type)
            {
                TriggerBannerEvent trigger = Make<TriggerBannerEvent>("BannerTrigger");
                Set(trigger, "m_type", type);
                Set(trigger, "m_delayToShow", 1f);
                return trigger;
            }

            // A boss room's trigger: its banner shows once the delay has passed, alone.
            Trigger(BannerType.HavenHolmeBoss).Trigger(null, null);
            // By the asserts, 30 runs stay short of the delay and the 40 after them pass it.
            Run(30);
            Assert.False(hhBoss.activeSelf);
            Run(40);
            Assert.True(hhBoss.activeSelf);
            Assert.True(animator.GetBool("Show"));

            // A second request while one waits replaces it; the shown one makes way.
            Trigger(BannerType.ValkasBoss).Trigger(null, null);
            Run(30);
            // The ValkasBoss request has waited only 30 runs when BossEir replaces it, so after 70
            // more only Eir is shown, ValkasBoss never was, and HavenHolmeBoss has been hidden.
            Trigger(BannerType.BossEir).Trigger(null, null);
            Run(70);
            Assert.True(eir.activeSelf);
            Assert.False(vmBoss.activeSelf);
            Assert.False(hhBoss.activeSelf);

            // Hiding the HUD with its banners cancels a waiting banner.
            Trigger(BannerType.ValkasBoss).Trigger(null, null);
            // HideAllMenus(true) hides the shown banner at once and sets ForceHide, and the
            // ValkasBoss request still waiting never shows, even 90 runs later.
            DragonGlobalAccessor.DragonGameUIManager.HideAllMenus(true);
            Assert.False(eir.activeSelf);
            Assert.True(animator.GetBool("ForceHide"));
            Run(90);
            Assert.False(vmBoss.activeSelf);
        }

        /// <summary>
        /// The HUD (the quick-use heal button and both heroes' hearts) goes, as on a scene change, while the heroes live
        /// on: it leaves no health handler behind on them, so the next hit no longer calls into the destroyed HUD.
        /// </summary>
        [Fact]
        public void TheDestroyedHudLeavesNoHealthHandlerOnTheHeroes()
        {
            // Heroes.Game also creates the hearts HUD through GameRig.Hud, and the heroes are
            // spawned 3 units apart.
            var (game, _) = Heroes.Game();
            var (human, dragon) = Heroes.Spawn(game, Vector3.zero, new Vector3(3f, 0f, 0f));
            GameObject hud = new GameObject("HUD_ItemQuickUse");
            hud.SetActive(false);
            HUD_ItemQuickUse quickUse = hud.AddComponent<HUD_ItemQuickUse>();
            Set(quickUse, "m_inventory", ScriptableObject.CreateInstance<PlayerInventoryAsset>());
            Set(quickUse, "m_image", hud.AddComponent<Image>());
            GameObject button = Child(hud, "Button", typeof(Image), typeof(TextMeshProUGUI));
            PlatformButtonFillImage fill = button.AddComponent<PlatformButtonFillImage>();
            Set(fill, "m_fillImage", button.GetComponent<Image>());
            Set(fill, "m_fillImageBG", button.GetComponent<Image>());
            Set(fill, "m_buttonImageText", button.GetComponent<TextMeshProUGUI>());
            Set(quickUse, "m_buttonObject", button);
            DisplayItemAmmount amount = Child(hud, "Amount", typeof(TextMeshProUGUI)).AddComponent<DisplayItemAmmount>();
            Set(amount, "m_ammountText", amount.GetComponent<TextMeshProUGUI>());
            Set(amount, "m_ammountObject", amount.gameObject);
            Set(quickUse, "m_itemAmmount", amount);
            hud.SetActive(true);
            Run(2);

            // Unity destroys objects at the end of the frame, so the check runs only after Run(1).
            Object.Destroy(hud);
            foreach (PlayerHeartsDisplay hearts in Object.FindObjectsOfType<PlayerHeartsDisplay>())
            {
                Object.Destroy(hearts.gameObject);
            }
            Run(1);
            foreach (CombatHandler health in new[] { human.GetCombatHandler(), dragon.GetCombatHandler() })
            {
                // A null event gives an empty list; any handler whose target is a
                // UnityEngine.Object that compares equal to null (a destroyed one) fails, and the
                // failure names its declaring type.
                Assert.All(health.OnHealthChanged?.GetInvocationList() ?? new System.Delegate[0],
                    handler => Assert.False(handler.Target is Object owner && owner == null, handler.Method.DeclaringType.Name));
            }
        }
    }
}
