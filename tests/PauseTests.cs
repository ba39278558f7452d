using System;
using System.Collections.Generic;
using System.Reflection;
using Dragon.Host;
using Sellaren;
using Sellaren.Dragon;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Dragon.Tests
{
    public class PauseTests : EngineTest
    {
        /// <summary>The pause menu of the UI prefab with its page (the options page) under the menu manager.</summary>
        private static (DragonPauseMenu pause, FrontendMenu page, MenuManager menus) PauseMenu()
        {
            GameObject root = new GameObject("[Menus]");
            root.SetActive(false);
            GameObject pauseObject = new GameObject("PauseMenu");
            pauseObject.transform.SetParent(root.transform, false);
            DragonPauseMenu pause = pauseObject.AddComponent<DragonPauseMenu>();
            GameObject pageObject = new GameObject("OptionsPage");
            pageObject.transform.SetParent(root.transform, false);
            FrontendMenu page = pageObject.AddComponent<FrontendMenu>();
            pageObject.SetActive(false);

            Set(pause, "subMenuDefinitions", new List<FrontendMenu.SubMenuDef> { new FrontendMenu.SubMenuDef { prefab = page } });
            Type categoryType = typeof(DragonPauseMenu).GetNestedType("CategoryData", BindingFlags.NonPublic);
            Array categories = Array.CreateInstance(categoryType, 1);
            object options = Activator.CreateInstance(categoryType);
            categoryType.GetField("TextID").SetValue(options, "TID_UI_TERROR_MAIL_OPEN_NEXT");
            categories.SetValue(options, 0);
            Set(pause, "m_categories", categories);
            Set(pause, "m_prevMenuButton", Child(pauseObject, "Prev"));
            Set(pause, "m_nextMenuButton", Child(pauseObject, "Next"));
            Set(pause, "m_pageCounter", Child(pauseObject, "PageCounter", typeof(Animator)).GetComponent<Animator>());
            Set(pause, "m_pageCounterPage4", Child(pauseObject, "Page4"));
            Set(pause, "m_categoryIcon", Child(pauseObject, "Icon", typeof(Image)).GetComponent<Image>());
            Set(pause, "m_categoryBanner", Child(pauseObject, "Banner", typeof(Image)).GetComponent<Image>());
            Set(pause, "m_categoryBackground", Child(pauseObject, "Background", typeof(Image)).GetComponent<Image>());
            Set(pause, "m_categoryText", Child(pauseObject, "Category", typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>());
            Set(pause, "m_gamePauseSnd", Sound(pauseObject, "UI/Pause"));
            Set(pause, "m_gameUnpauseSnd", Sound(pauseObject, "UI/Unpause"));
            Set(pause, "m_gamePauseSnapshot", Child(pauseObject, "Snapshot", typeof(MixerEventTrigger)).GetComponent<MixerEventTrigger>());
            Set(pause, "m_pageSwitchElements", new GameObject[0]);
            Set(pause, "m_backgroundAnimator", Child(pauseObject, "BackgroundAnim", typeof(Animator)).GetComponent<Animator>());

            MenuManager menus = root.AddComponent<MenuManager>();
            root.SetActive(true);
            return (pause, page, menus);
        }

        [Fact]
        public void PausingStopsTimeAndOpensThePauseMenuAndItsPageResumingClosesThem()
        {
            DragonGame game = GameRig.Game();
            GameRig.LoadProgress(game);
            new GameObject("[GameUI]").AddComponent<DragonGameUIManager>();
            var (pause, page, menus) = PauseMenu();
            Run(3);
            Assert.Same(pause, game.m_pauseManager);
            Assert.False(pause.gameObject.activeSelf);
            Fabric.EventManager.PostedEvents.Clear();

            game.PauseGame(false);
            Assert.Equal(0f, Time.timeScale);
            Assert.Same(pause, menus.CurrentMenu);
            Assert.True(RunUntil(() => menus.CurrentMenu == page, 30), GameRig.Errors);
            Assert.True(menus.IsInMenuStack(typeof(DragonPauseMenu)));
            Assert.Equal("Next", Get<TextMeshProUGUI>(pause, "m_categoryText").text);
            Assert.Contains(Fabric.EventManager.PostedEvents, e => e.EventName == "UI/Pause");

            // A system dialog's pause inside the menu pause is nested: time stays stopped until both are undone.
            game.PauseNoMenu();
            game.UnpauseGame(false);
            Assert.Equal(0f, Time.timeScale);
            game.UnpauseNoMenu();
            Assert.Equal(1f, Time.timeScale);

            Assert.True(RunUntil(() => menus.CurrentMenu == null, 60), GameRig.Errors);
            Assert.False(page.IsActive);
            Assert.False(pause.IsActive);
            Assert.Contains(Fabric.EventManager.PostedEvents, e => e.EventName == "UI/Unpause");
        }

        /// <summary>
        /// The human falls with the dragon still a baby: game over. The death music plays, the game over menu opens
        /// and, once its retry prompt shows, time stands still until confirm; then the heroes are revived at the last
        /// checkpoint, the retry events of the scene run, the menu closes and time and input come back.
        /// </summary>
        [Fact]
        public void GameOverOpensTheMenuAndRetryRevivesTheHeroesAtTheCheckpoint()
        {
            SceneManager.RegisterBuildScenes("HH_ExplorationZone");
            var (game, pad) = Heroes.Game();
            Make<Sellaren.EventManager>();
            CameraTests.CameraRig();
            // The slot was saved at the camp checkpoint, where the heroes spawn.
            game.playerProgress.SetCheckpoint(SceneLoader.Scene.Havenholm_Exploration, Heroes.Checkpoint);
            Sellaren.Dragon.Player human = Heroes.Spawn(game, new Vector3(0f, 0f, 0f), new Vector3(3f, 0f, 0f)).human;

            Set(game, "m_deathMusicTrigger", AudioTests.MusicTrigger("Music/Death", true));
            Make<MusicSystemController>();

            // The game over menu of the UI prefab, its animator holding the close clip.
            GameObject root = new GameObject("[Menus]");
            root.SetActive(false);
            GameObject menuObject = Child(root, "GameOverMenu", typeof(Animator));
            menuObject.SetActive(false);
            Animator menuAnimator = menuObject.GetComponent<Animator>();
            menuAnimator.AddParameter("Close", AnimatorControllerParameterType.Trigger);
            menuAnimator.runtimeAnimatorController = new RuntimeAnimatorController { animationClips = new[] { new AnimationClip { name = "gameover_out", length = 0.5f } } };
            GameOverMenu menu = menuObject.AddComponent<GameOverMenu>();
            GameObject retryObject = Child(menuObject, "RetryButton");
            InputBarButton retry = retryObject.AddComponent<InputBarButton>();
            Localizable retryText = retryObject.AddComponent<Localizable>();
            Set(retryText, "m_text", retryObject.AddComponent<TextMeshProUGUI>());
            Set(retry, "buttonNameText", retryText);
            Set(retry, "buttonImageText", Child(retryObject, "Glyph", typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>());
            Set(menu, "m_retryButton", retry);
            Set(menu, "m_sndRetyBtn", Sound(menuObject, "UI/Retry"));
            MenuManager menus = root.AddComponent<MenuManager>();
            root.SetActive(true);

            // A gate of the scene that a retry puts back up.
            GameObject gate = new GameObject("CampGate");
            gate.SetActive(false);
            GameObject retryEvents = new GameObject("OnRetry");
            retryEvents.SetActive(false);
            ActivateEvent raiseGate = retryEvents.AddComponent<ActivateEvent>();
            Set(raiseGate, "m_targets", new List<GameObject> { gate });
            Set(retryEvents.AddComponent<OnGameOverRetryEventTrigger>(), "m_events", new TriggerEvent[] { raiseGate });
            retryEvents.SetActive(true);

            Run(3);
            Assert.True(game.playerProgress.IsCheckpointSet(), GameRig.Errors);

            human.transform.position = new Vector3(6f, 0f, 6f);
            human.GetCombatHandler().TakeEffectDamage(100);
            Assert.True(human.IsKnockedOut);
            Assert.Contains(Fabric.EventManager.PostedEvents, e => e.EventName == "Music/Death");
            Run(2);
            Assert.Same(menu, menus.CurrentMenu);

            // The menu's fade-in clip: its start and the frame that shows the retry prompt.
            menuObject.SendMessage("OnFadeInAnimationStarted");
            Run(5);
            menuObject.SendMessage("OnRetryButtonVisible");
            Run(5);
            Assert.Equal(0f, Time.timeScale);
            Assert.True(human.IsKnockedOut);
            Assert.False(gate.activeSelf);

            Press(pad, RewiredConsts.Action.Confirm);
            Assert.Contains(Fabric.EventManager.PostedEvents, e => e.EventName == "UI/Retry");
            Assert.True(RunUntil(() => menus.CurrentMenu == null, 120), GameRig.Errors);
            Assert.False(human.IsKnockedOut);
            Assert.Equal(new Vector3(0f, 0f, 0f), human.transform.position);
            Assert.True(gate.activeSelf);
            Assert.Equal(1f, Time.timeScale);
            Assert.True(GlobalAccessor.InputManager.inputEnabled);
        }

        /// <summary>
        /// The story's last event rolls the credits: the game takes its credits state with input off, the fade covers
        /// the screen, the credits appear and the fade opens with input still off; the credits' last state heads
        /// back to the frontend.
        /// </summary>
        [Fact]
        public void TheEndCreditsFadeInWithInputOffAndTheirEndHeadsToTheFrontend()
        {
            DragonInputManager input = GameRig.Input();
            DragonGame game = GameRig.Game();
            TransitionHUD hud = UnityEngine.Object.FindObjectOfType<TransitionHUD>();
            GameRig.LoadProgress(game);
            game.SetCurrentSaveSlot(0);
            new GameObject("[GameUI]").AddComponent<DragonGameUIManager>();
            Make<MenuManager>();

            // The credits prefab: its animator rolls the credits, then enters the end state.
            GameObject credits = Child(BootScene.PrefabRoot, "EndCredits", typeof(Animator));
            Animator creditsAnimator = credits.GetComponent<Animator>();
            Dragon.Host.AnimatorControllerAsset.Create(creditsAnimator).State("Roll", 2f, null, "End").State("End", 1f);
            creditsAnimator.AddBehaviour(ScriptableObject.CreateInstance<EndCreditsGoToFrontEndBehaviour>(), "End");

            GameObject endObject = new GameObject("TheEnd");
            endObject.SetActive(false);
            TriggerEndCreditsEvent end = endObject.AddComponent<TriggerEndCreditsEvent>();
            Set(end, "m_creditsPrefab", credits);
            endObject.SetActive(true);
            Run(2);

            end.Trigger(null, null);
            Run(1);
            Assert.True(game.IsInCreditsState());
            Assert.True(hud.IsTransitioning);
            Assert.False(input.inputEnabled);

            // The fade's animator covers the screen, then opens it once the credits are up.
            Assert.True(RunUntil(() => GameObject.Find("EndCredits(Clone)") != null, 60), GameRig.Errors);
            Assert.True(hud.IsTransitioning);
            Assert.True(RunUntil(() => !hud.IsTransitioning, 60), GameRig.Errors);
            Assert.False(input.inputEnabled);
            Assert.True(game.IsInCreditsState());

            Assert.True(RunUntil(() => game.GameStateNextScene == GameState.Frontend, 240), GameRig.Errors);
            Assert.Equal(GameState.Loading, game.GameState);
            Assert.True(hud.IsTransitioning);
        }
    }
}
