/*
 * Tests for menus read by pad. Menus builds a menu manager with an event system and one page of
 * type T, then pushes that page. The first test stacks two shops and checks that a press acts only
 * on the top menu, and that closing both empties the stack. The second test checks that Confirm
 * activates the selected slider and that the next Confirm deactivates it, without leaving the
 * page.
 */
using System.Collections.Generic;
using Sellaren;
using Sellaren.Dragon;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Dragon.Tests
{
    public class MenuInputTests : EngineTest
    {
        /// <summary>The menu manager's object with an event system and one page under it, as the UI prefab holds them.</summary>
        internal static MenuManager Menus<T>(System.Action<T> setFields) where T : FrontendMenu
        {
            GameObject root = new GameObject("[Menus]");
            // The root stays inactive until the event system, the page and the manager are all in
            // place.
            root.SetActive(false);
            root.AddComponent<EventSystem>();
            GameObject page = new GameObject(typeof(T).Name);
            page.transform.SetParent(root.transform, false);
            setFields(page.AddComponent<T>());
            // The page starts inactive. Pushing it below makes it the current menu, and two frames
            // let the push settle.
            page.SetActive(false);
            MenuManager menus = root.AddComponent<MenuManager>();
            root.SetActive(true);
            menus.PushMenu(typeof(T));
            Run(2);
            return menus;
        }

        [Fact]
        public void APadPressActsOnTheTopMenuOnly()
        {
            var (_, pad) = GameRig.InputWithPad();
            GameRig.Game();
            MenuManager menus = Menus<GobbersShop>(shop =>
            {
                // In Gobber's shop, Confirm closes. In Astrid's shop, set up below, Cancel closes.
                Set(shop, "globalActionDefinitions", new List<MenuActionDef>
                {
                    new MenuActionDef { inputActionTagIndex = new InputActionTagIndex(RewiredConsts.Action.Confirm), menuAction = (MenuActionType)GobbersShop.GobbersShopMenuAction.Close },
                });
                GameObject astrid = new GameObject("AstridsShop");
                astrid.transform.SetParent(shop.transform.parent, false);
                Set(astrid.AddComponent<AstridsShop>(), "globalActionDefinitions", new List<MenuActionDef>
                {
                    new MenuActionDef { inputActionTagIndex = new InputActionTagIndex(RewiredConsts.Action.Cancel), menuAction = (MenuActionType)AstridsShop.AstridsShopMenuAction.Close },
                });
                astrid.SetActive(false);
            });
            // Astrid's shop is pushed on top of Gobber's.
            menus.PushMenu(typeof(AstridsShop));
            Run(2);

            pad.Press(RewiredConsts.Action.Confirm);
            Run(3);
            // Confirm is Gobber's close action, but only the top menu reads it, so both shops stay
            // open.
            Assert.IsType<AstridsShop>(menus.CurrentMenu);
            Assert.True(menus.IsInMenuStack(typeof(GobbersShop)), GameRig.Errors);

            pad.Release(RewiredConsts.Action.Confirm);
            pad.Press(RewiredConsts.Action.Cancel);
            Run(3);
            // Cancel closes Astrid's shop and leaves Gobber's shop on top.
            Assert.IsType<GobbersShop>(menus.CurrentMenu);

            pad.Release(RewiredConsts.Action.Cancel);
            Run(2);
            pad.Press(RewiredConsts.Action.Confirm);
            // The Cancel release and the two frames make this Confirm a new press. It closes
            // Gobber's shop and empties the stack.
            Assert.True(RunUntil(() => menus.CurrentMenu == null, 3), GameRig.Errors);
        }

        [Fact]
        public void ConfirmActivatesTheSelectedSliderAndTheNextConfirmClosesIt()
        {
            var (_, pad) = GameRig.InputWithPad();
            DragonGame game = GameRig.Game();
            GameRig.LoadProgress(game);
            GameObject sliderPrefab = FrontendTests.SliderPrefab();
            MenuManager menus = Menus<PauseOptionsMenu>(page =>
            {
                // The option list is empty. The first slider found under the page is taken to be
                // the music slider.
                Set(page, "optionDefinitions", new List<MenuOptionDef>());
                Set(page, "m_sliderPrefab", sliderPrefab.GetComponent<OptionSlider>());
            });
            OptionSlider music = menus.CurrentMenu.GetComponentsInChildren<OptionSlider>()[0];
            Assert.False(music.IsActive());

            pad.Press(RewiredConsts.Action.Confirm);
            Run(3);
            Assert.True(music.IsActive(), GameRig.Errors);
            pad.Release(RewiredConsts.Action.Confirm);
            Run(2);
            pad.Press(RewiredConsts.Action.Confirm);
            Run(3);
            // The second Confirm deactivates the slider but leaves the options page current.
            Assert.False(music.IsActive());
            Assert.IsType<PauseOptionsMenu>(menus.CurrentMenu);
        }
    }
}
