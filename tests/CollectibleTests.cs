/*
 * Three scenario tests of collectibles and progress. Each builds components on inactive objects,
 * fills private fields through Set and then activates them, so their start-up code sees the setup.
 * Frames are then run until the outcome shows in playerProgress. The scenarios are a cage freeing
 * its dragon, a terror mail pickup that opens a menu and closes it on Confirm, and an evolve event
 * that changes the stage and replaces the dragon.
 */
using System.Collections.Generic;
using Dragon.Host;
using Sellaren;
using Sellaren.Dragon;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using EventTrigger = Sellaren.EventTrigger;

namespace Dragon.Tests
{
    public class CollectibleTests : EngineTest
    {
        /// <summary>
        /// The Animator is added so the cage's opened state can be read later. When onBroken is
        /// given, it becomes the only timed trigger and fires at time 0 once the cage triggers.
        /// </summary>
        private static DestructibleCage MakeCage(FreedDragons dragon, float health, TriggerEvent onBroken = null)
        {
            var go = new GameObject("Cage_" + dragon);
            go.SetActive(false);
            DestructibleCage cage = go.AddComponent<DestructibleCage>();
            Set(cage, "m_dragonID", dragon);
            Set(cage, "m_health", health);
            Set(cage, "m_animator", go.AddComponent<Animator>());
            if (onBroken != null)
            {
                Set(cage, "m_onTriggeredEvents", new List<TimedEvent.TimedTrigger> { new TimedEvent.TimedTrigger { time = 0f, handler = onBroken } });
            }
            go.SetActive(true);
            return cage;
        }

        [Fact]
        public void BreakingACageFreesItsDragonAndTheCageStaysOpenOnTheNextVisit()
        {
            DragonGame game = GameRig.NewGame();
            Make<EventManager>();
            FreeDragonUnlockEvent unlock = Make<FreeDragonUnlockEvent>();
            Set(unlock, "m_dragonsToFree", new List<FreedDragons> { FreedDragons.Stormcutter });

            // The cage has health 2. The first Hurt of 1 leaves it shut, and the second brings it
            // to 0, which triggers it and, through the unlock event, frees the Stormcutter.
            DestructibleCage cage = MakeCage(FreedDragons.Stormcutter, 2f, unlock);
            Run(1);
            Assert.Equal(BinaryGatedAction.BinaryState.Untriggered, cage.CurrentState);

            // Run(2) after each hit gives the timed trigger frames to fire before progress is
            // checked.
            cage.Hurt(1f, null);
            Run(2);
            Assert.False(game.playerProgress.IsDragonFreed(FreedDragons.Stormcutter));
            cage.Hurt(1f, null);
            Run(2);
            Assert.Equal(BinaryGatedAction.BinaryState.Triggered, cage.CurrentState);
            Assert.True(game.playerProgress.IsDragonFreed(FreedDragons.Stormcutter));

            // The next visit: the freed dragon's cage starts open without breaking; another stays shut.
            DestructibleCage freed = MakeCage(FreedDragons.Stormcutter, 2f);
            // On start-up, both new cages read the freed state from the same playerProgress. Only
            // the Stormcutter, which is now freed, opens with no damage.
            DestructibleCage shut = MakeCage(FreedDragons.Hotburple, 2f);
            Run(1);
            Assert.Equal(BinaryGatedAction.BinaryState.Triggered, freed.CurrentState);
            Assert.True(freed.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Anim_Cage_Opened"));
            Assert.Equal(BinaryGatedAction.BinaryState.Untriggered, shut.CurrentState);
        }

        [Fact]
        public void ATerrorMailPickupRecordsTheMailShowsItAndRunsItsCloseEventsOnConfirm()
        {
            // The pad is kept so that Confirm can be pressed later.
            var (_, pad) = GameRig.InputWithPad();
            DragonGame game = GameRig.NewGame();
            Make<EventManager>();

            // The HUD's input bar, which the mail fills with its buttons.
            var barGo = new GameObject("InputBar");
            // The bar needs a Buttons container with a Frame child and an empty tag list before it
            // is activated.
            barGo.SetActive(false);
            InputBar bar = barGo.AddComponent<InputBar>();
            Set(bar, "m_buttonsContainer", Child(barGo, "Buttons").transform);
            Child(Get<Transform>(bar, "m_buttonsContainer").gameObject, "Frame");
            Set(bar, "m_buttonTags", new List<InputActionTagIndex>());
            barGo.SetActive(true);

            // The terror mail prefab: the scroll's animator, images, text and sounds.
            GameObject mailPrefab = Child(BootScene.PrefabRoot, "TerrorMail");
            // The prefab under BootScene.PrefabRoot provides the scroll animator with its idle
            // state. Each named image field gets its own child object with a RectTransform and an
            // Image.
            Animator scroll = mailPrefab.AddComponent<Animator>();
            scroll.AddState("TerrorMailScroll_idle");
            TerrorMail mailFields = mailPrefab.AddComponent<TerrorMail>();
            Set(mailFields, "m_mailAnimator", scroll);
            foreach (string image in new[] { "m_fullPortraitCentred", "m_fullPortraitLeft", "m_fullPortraitRight", "m_scrollClosed", "m_scrollOpening", "m_scrollFullyOpen", "m_scrollTopFold", "m_scrollBottomFold", "m_eirDiagrams" })
            {
                Set(mailFields, image, Child(mailPrefab, image, typeof(RectTransform), typeof(Image)).GetComponent<Image>());
            }
            Set(mailFields, "m_text", Child(mailPrefab, "Text", typeof(RectTransform), typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>());
            Set(mailFields, "m_sndOpenMail", Sound(mailPrefab, "UI/TerrorMail/Open"));
            Set(mailFields, "m_sndCloseMail", Sound(mailPrefab, "UI/TerrorMail/Close"));
            Set(mailFields, "m_voxTerrorMailGreeting", Sound(mailPrefab, "VO/Greeting"));

            // Grimmel is kept as one instance, so the portrait check can use reference equality.
            Sprite grimmel = new Sprite { name = "Grimmel" };
            TerrorMailLibrary library = ScriptableObject.CreateInstance<TerrorMailLibrary>();
            // Worked case: the pickup's ID TID_TM_3_HH_Boss is expected to record index 2, the
            // third entry. That entry's text ID, TID_TM_3_TEXT, is what the mail shows, and its
            // Grimmel sender supplies the portrait and the greeting voice.
            Set(library, "m_mailData", new[]
            {
                new TerrorMailData { TextID = "TID_TM_1_TEXT", Sender = TerrorMailData.TerrorMailSender.Hiccup },
                new TerrorMailData { TextID = "TID_TM_2_TEXT", Sender = TerrorMailData.TerrorMailSender.Hiccup },
                new TerrorMailData { TextID = "TID_TM_3_TEXT", Sender = TerrorMailData.TerrorMailSender.Grimmel, Style = TerrorMailData.TerrorMailStyle.Grimmel },
            });
            Set(library, "m_mailStyles", new[]
            {
                new TerrorMailStyleData { Style = TerrorMailData.TerrorMailStyle.Regular, ScrollFullyOpen = new Sprite { rect = new Rect(0f, 0f, 600f, 900f) } },
                new TerrorMailStyleData { Style = TerrorMailData.TerrorMailStyle.Grimmel, ScrollFullyOpen = new Sprite { rect = new Rect(0f, 0f, 600f, 900f) } },
            });
            // Only the Grimmel sender has a greeting voice, and the test later looks for that
            // event among the posts.
            Set(library, "m_mailSenders", new[]
            {
                new TerrorMailSenderData { Sender = TerrorMailData.TerrorMailSender.Hiccup, LargePortrait = new Sprite { name = "Hiccup" } },
                new TerrorMailSenderData { Sender = TerrorMailData.TerrorMailSender.Grimmel, LargePortrait = grimmel, VoxGreeting = "VO/Grimmel/Greeting" },
            });

            // The UI's menus with the terror mail display among them.
            var menusGo = new GameObject("[Menus]");
            // The display starts inactive under the menus object. After the pickup, the test
            // expects the MenuManager to report it as the current menu.
            menusGo.SetActive(false);
            var displayGo = new GameObject("TerrorMailDisplay");
            displayGo.transform.SetParent(menusGo.transform, false);
            TerrorMailDisplay display = displayGo.AddComponent<TerrorMailDisplay>();
            Set(display, "m_terrorMailLibrary", library);
            Set(display, "m_terrorMailPrefab", mailFields);
            displayGo.SetActive(false);
            MenuManager menus = menusGo.AddComponent<MenuManager>();
            menusGo.SetActive(true);

            // A gate the level opens once the mail is closed.
            var gate = new GameObject("Gate");
            gate.AddComponent<Animator>();
            // The gate's "Open" trigger is the close event. Its animator bool stays false while
            // the mail is open and turns true after the mail is closed.
            SetAnimatorTriggerEvent openGate = gate.AddComponent<SetAnimatorTriggerEvent>();
            openGate.triggerName = "Open";

            // The mail's pickup volume, and the hero walking into it.
            var volumeGo = new GameObject("TerrorMailPickup");
            volumeGo.SetActive(false);
            TriggerTerrorMailEvent mailEvent = volumeGo.AddComponent<TriggerTerrorMailEvent>();
            Set(mailEvent, "m_terrorMailID", TriggerTerrorMailEvent.TerrorMailID.TID_TM_3_HH_Boss);
            Set(mailEvent, "m_onTerrorMailClosed", new List<TimedEvent.TimedTrigger> { new TimedEvent.TimedTrigger { time = 0f, handler = openGate } });
            // The pickup volume is a 2x2x2 box at the origin.
            Volume(volumeGo, new Vector3(2f, 2f, 2f), mailEvent);
            volumeGo.SetActive(true);
            // The hero starts at x = 20, outside the box, so after five frames no mail has been
            // found.
            var hero = Walker(new Vector3(20f, 0f, 0f));
            Run(5);
            Assert.False(game.playerProgress.HasFoundAnyTerrorMail());

            // Moving the hero to the origin puts it inside the box.
            hero.transform.position = Vector3.zero;
            Run(5);
            // GameRig.Errors is the failure message, so a failing run shows the errors that were
            // logged.
            Assert.True(game.playerProgress.HasPlayerGotTerrorMail(2), GameRig.Errors);
            Assert.Equal(1, game.playerProgress.NumTerrorMailsFound());
            Assert.Same(display, menus.CurrentMenu);
            TerrorMail mail = display.GetComponentInChildren<TerrorMail>(true);
            Assert.True(mail.gameObject.activeInHierarchy);
            // The shown text is the entry's text ID as it stands.
            Assert.Equal("TID_TM_3_TEXT", Get<TextMeshProUGUI>(mail, "m_text").text);
            Assert.Same(grimmel, Get<Image>(mail, "m_fullPortraitCentred").sprite);
            Assert.Contains(Fabric.EventManager.PostedEvents, e => e.EventName == "UI/TerrorMail/Open");
            Assert.Contains(Fabric.EventManager.PostedEvents, e => e.EventName == "VO/Grimmel/Greeting");
            Assert.False(gate.GetComponent<Animator>().GetBool("Open"));

            // Confirm starts the hide animation and the close sound right away. The menu then has
            // up to 90 frames to close.
            Press(pad, RewiredConsts.Action.Confirm);
            Assert.True(mail.GetComponent<Animator>().GetBool("Hide"));
            Assert.Contains(Fabric.EventManager.PostedEvents, e => e.EventName == "UI/TerrorMail/Close");
            Assert.True(RunUntil(() => menus.CurrentMenu == null, 90), GameRig.Errors);
            Run(2);
            // Two more frames after the menu closes let the mail deactivate and the close events
            // open the gate.
            Assert.False(mail.gameObject.activeSelf);
            Assert.True(gate.GetComponent<Animator>().GetBool("Open"));
            // Found, not read: the pause menu's mail page marks it read when the player opens it there.
            Assert.False(game.playerProgress.HasPlayerReadTerrorMail(2));
        }

        [Fact]
        public void AnEvolveEventMovesTheDragonToItsNextStageAndSwapsInThatStagesDragonWhereTheOldOneStood()
        {
            var (game, _) = Heroes.Game();
            // The broad-wing prefab is a clone of the baby prefab, renamed so the swapped-in
            // dragon can be recognised by name.
            GameObject broadWing = Object.Instantiate(Get<GameObject>(game, "m_babyDragonPlayerPrefab"), BootScene.PrefabRoot.transform);
            broadWing.name = "BroadWingDragon";
            Set(game, "m_broadWingDragonPlayerPrefab", broadWing);
            Make<EventManager>();
            CameraTests.CameraRig();
            // The dialogue executor, which takes the new dragon into the running dialogue, with its two dialogue boxes.
            GameRig.DialogueExecutor();
            // The dragon spawns at (3, 0, 1), the spot the new stage's dragon is expected to take.
            var (_, baby) = Heroes.Spawn(game, Vector3.zero, new Vector3(3f, 0f, 1f));
            DragonEvolveEvent evolve = Make<DragonEvolveEvent>();
            Set(evolve, "m_DragonStage", DragonStage.BroadWing);
            // The variable starts at Baby, so it only becomes BroadWing if OnDragonStageChanged
            // fires with the new stage.
            DragonStage changedTo = DragonStage.Baby;
            game.playerProgress.OnDragonStageChanged += stage => changedTo = stage;

            // The stage and its event change during Trigger itself, but swapping the dragon takes
            // frames, which is why the test waits up to 10 of them.
            evolve.Trigger(null, evolve.gameObject);
            Assert.Equal(DragonStage.BroadWing, game.playerProgress.GetCurrentDragonStage());
            Assert.Equal(DragonStage.BroadWing, changedTo);
            Assert.True(RunUntil(() => game.GetExplorationPlayerOfType(ExplorationCharacterType.Dragon) != baby, 10), GameRig.Errors);
            Run(2);

            Player dragon = game.GetExplorationPlayerOfType(ExplorationCharacterType.Dragon);
            // The baby's object has been destroyed, and Unity's overloaded equality makes a
            // destroyed object compare equal to null.
            Assert.True(baby == null);
            // StartsWith is used because Unity adds "(Clone)" to the names of instantiated copies.
            Assert.StartsWith("BroadWingDragon", dragon.name);
            // The new dragon stands exactly where the baby stood.
            Assert.Equal(new Vector3(3f, 0f, 1f), dragon.transform.position);
            Assert.True(string.IsNullOrEmpty(GameRig.Errors), GameRig.Errors);
        }
    }
}
