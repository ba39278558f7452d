using System;
using System.Collections.Generic;
using System.Reflection;
using Sellaren;
using Sellaren.Dragon;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Dragon.Tests
{
    public class PauseTests : EngineTest
    {
        private static GameObject Child(GameObject parent, string name, params Type[] components)
        {
            GameObject go = new GameObject(name);
            go.SetActive(false);
            go.transform.SetParent(parent.transform, false);
            foreach (Type type in components)
            {
                go.AddComponent(type);
            }
            go.SetActive(true);
            return go;
        }

        private static PostFabricEvent Sound(GameObject parent, string eventName)
        {
            GameObject go = new GameObject(eventName);
            go.SetActive(false);
            go.transform.SetParent(parent.transform, false);
            PostFabricEvent sound = go.AddComponent<PostFabricEvent>();
            Rig.Set(sound, "m_event", eventName);
            go.SetActive(true);
            return sound;
        }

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
            Rig.Input();
            DragonGame game = Rig.Game();
            Rig.LoadProgress(game);
            new GameObject("[GameUI]").AddComponent<DragonGameUIManager>();
            var (pause, page, menus) = PauseMenu();
            Run(3);
            Assert.Same(pause, game.m_pauseManager);
            Assert.False(pause.gameObject.activeSelf);
            Fabric.EventManager.PostedEvents.Clear();

            game.PauseGame(false);
            Assert.Equal(0f, Time.timeScale);
            Assert.Same(pause, menus.CurrentMenu);
            Assert.True(RunUntil(() => menus.CurrentMenu == page, 30), Rig.Errors);
            Assert.True(menus.IsInMenuStack(typeof(DragonPauseMenu)));
            Assert.Equal("Next", Get<TextMeshProUGUI>(pause, "m_categoryText").text);
            Assert.Contains(Fabric.EventManager.PostedEvents, e => e.EventName == "UI/Pause");

            // A system dialog's pause inside the menu pause is nested: time stays stopped until both are undone.
            game.PauseNoMenu();
            game.UnpauseGame(false);
            Assert.Equal(0f, Time.timeScale);
            game.UnpauseNoMenu();
            Assert.Equal(1f, Time.timeScale);

            Assert.True(RunUntil(() => menus.CurrentMenu == null, 60), Rig.Errors);
            Assert.False(page.IsActive);
            Assert.False(pause.IsActive);
            Assert.Contains(Fabric.EventManager.PostedEvents, e => e.EventName == "UI/Unpause");
        }
    }
}
