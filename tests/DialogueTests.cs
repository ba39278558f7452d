/*
 * Drives the dialogue, banter and tag-parsing code through the engine test harness. Every scene
 * object is built by hand, private fields are filled by reflection through Set and read back
 * through Get. Scene objects are created inactive, configured, then activated so their components
 * wake with the fields already in place, and frames are advanced with Run or RunUntil before
 * asserting. The two trigger tests share BoxPrefab, ExplorationWithHud and IntroTrigger, so both
 * play the same intro dialogue and differ only in style and box layout. The last two tests call
 * the sheet dialogue and the tag parser directly, with no scene.
 */
using System.Collections.Generic;
using Dragon.Host;
using Sellaren;
using Sellaren.Dragon;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Dragon.Tests
{
    public class DialogueTests : EngineTest
    {
        /// <summary>A dialogue box prefab: the box, the speaker's name, the typed text and the portraits.</summary>
        private static GameObject BoxPrefab(string name, params Sprite[] portraits)
        {
            // The prefab hangs under BootScene.PrefabRoot, and the name and typed text sit under
            // the Box child, which is the object the tests check through activeSelf.
            GameObject go = Child(BootScene.PrefabRoot, name);
            var box = new GameObject("Box");
            box.transform.SetParent(go.transform, false);
            var nameText = new GameObject("Name").AddComponent<TextMeshProUGUI>();
            nameText.transform.SetParent(box.transform, false);
            var textObject = new GameObject("Text");
            textObject.transform.SetParent(box.transform, false);
            DialogueTextTyper typer = textObject.AddComponent<DialogueTextTyper>();
            // The typer's m_text is the TextMeshProUGUI on the typer's own object, so a test can
            // reach the typed text from the typer with GetComponent.
            Set(typer, "m_text", textObject.AddComponent<TextMeshProUGUI>());
            DialogueUI ui = go.AddComponent<DialogueUI>();
            Set(ui, "m_box", box);
            Set(ui, "m_nameText", nameText);
            Set(ui, "m_typer", typer);
            // Portraits are wired only when sprites are given; the tutorial board is built with
            // none, so its box gets no DialogueFaceController at all.
            if (portraits.Length > 0)
            {
                DialogueFaceController faces = box.AddComponent<DialogueFaceController>();
                Set(faces, "m_leftPortrait", new GameObject("Left").AddComponent<Image>());
                Set(faces, "m_rightPortrait", new GameObject("Right").AddComponent<Image>());
                // ParticipantPortraits is a non-public nested type, so the array is created by
                // reflection with that exact element type rather than as object[], and each entry
                // is made with Activator and filled field by field.
                System.Type portraitsType = typeof(DialogueFaceController).GetNestedType("ParticipantPortraits", System.Reflection.BindingFlags.NonPublic);
                System.Array entries = System.Array.CreateInstance(portraitsType, portraits.Length);
                for (int i = 0; i < portraits.Length; i++)
                {
                    object entry = System.Activator.CreateInstance(portraitsType);
                    Set(entry, "participantID", portraits[i].name);
                    // Only the HUMAN_PLAYER entry gets a companion, DRAGON_PLAYER; every other
                    // sprite, ELDER included, has none. The first test then expects HUMAN_PLAYER
                    // on the left portrait and DRAGON_PLAYER on the right.
                    Set(entry, "companionID", portraits[i].name == "HUMAN_PLAYER" ? "DRAGON_PLAYER" : null);
                    Set(entry, "defaultPortrait", portraits[i]);
                    entries.SetValue(entry, i);
                }
                Set(faces, "m_participants", entries);
                Get<Image>(faces, "m_leftPortrait").transform.SetParent(box.transform, false);
                Get<Image>(faces, "m_rightPortrait").transform.SetParent(box.transform, false);
            }
            return go;
        }

        /// <summary>The game in exploration with its progress loaded and the HUD; returns the player's pad.</summary>
        private static Rewired.Joystick ExplorationWithHud()
        {
            // Only the pad is kept; the confirms in both trigger tests are pressed on it.
            var (_, pad) = GameRig.InputWithPad();
            DragonGame game = GameRig.Game();
            GameRig.LoadProgress(game);
            game.SetCurrentSaveSlot(0);
            // The game state is written straight into the private field, putting the game in
            // exploration without going through any transition.
            Set(game, "m_gameState", GameState.Exploration);
            Make<Sellaren.EventManager>();
            Make<MusicCombatController>();
            GameRig.Hud();
            return pad;
        }

        /// <summary>A dialogue trigger in the scene that plays the intro dialogue in the given style.</summary>
        private static TriggerDialogueEvent IntroTrigger(string name, DialogueExecutor.DialogueStyle style)
        {
            var triggerObject = new GameObject(name);
            // The object stays inactive while the trigger's private fields are filled, so its
            // Awake and OnEnable run only at SetActive(true) below, with every field already set.
            triggerObject.SetActive(false);
            TriggerDialogueEvent trigger = triggerObject.AddComponent<TriggerDialogueEvent>();
            Set(trigger, "m_dialogueID", "DLG_HH_INTRO");
            Set(trigger, "m_style", style);
            // Every list and array is given an empty instance rather than left null; the
            // transition parameters hold one default entry.
            Set(trigger, "m_participants", new List<string>());
            Set(trigger, "m_onDialogueStartedEvents", new List<TriggerEvent>());
            Set(trigger, "m_onDialogueFinishedEvents", new List<TriggerEvent>());
            Set(trigger, "m_spawners", new AISpawner[0]);
            Set(trigger, "m_transitionParameters", new List<DialogueTransitionParameters> { new DialogueTransitionParameters() });
            triggerObject.SetActive(true);
            return trigger;
        }

        /// <summary>
        /// A dialogue trigger in the scene fires: the executor shows each line in the box, typed out letter by letter
        /// with the speaker's portrait; the player's confirm goes on (and picks the first option at the branch); the
        /// AI participant stands in dialogue meanwhile; at the end everything is released and the dialogue is saved
        /// as seen, so the trigger does not play it again.
        /// </summary>
        [Fact]
        public void ATriggeredDialogueTypesItsLinesGoesOnByConfirmAndIsSavedAsSeenAtTheEnd()
        {
            Rewired.Joystick pad = ExplorationWithHud();

            // The executor is built inactive for the same reason as the trigger: its locators and
            // prefabs are assigned before it wakes.
            var executorObject = new GameObject("[DialogueExecutor]");
            executorObject.SetActive(false);
            var locator = new GameObject("DialogueLocator");
            locator.transform.SetParent(executorObject.transform, false);
            var speechLocator = new GameObject("ExplorationDialogueLocator");
            // The static exploration locator sits at (0, 2, 5); after the trigger, the dialogue UI
            // is expected at exactly that position rather than at the DialogueLocator child.
            speechLocator.transform.position = new Vector3(0f, 2f, 5f);
            DialogueExecutor executor = executorObject.AddComponent<DialogueExecutor>();
            Set(executor, "m_dialogueLocator", locator.transform);
            Set(executor, "m_staticExplorationDialogueLocator", speechLocator.transform);
            // Three portraits, HUMAN_PLAYER, DRAGON_PLAYER and ELDER, match the three participant
            // types created below.
            Set(executor, "m_dialoguePrefab", BoxPrefab("DialogueBox", new Sprite { name = "HUMAN_PLAYER" }, new Sprite { name = "DRAGON_PLAYER" }, new Sprite { name = "ELDER" }));
            Set(executor, "m_tutorialBoardPrefab", BoxPrefab("TutorialBoard"));
            Set(executor, "m_audioDialogueCompleteSfx", "UI/DialogueComplete");
            executorObject.SetActive(true);

            AIStateMachineBodyEnemy elder = EnemyAITests.Enemy("Elder", new Vector3(2f, 0f, 0f));
            // The hero objects made below carry the default Untagged tag, which this list names;
            // the elder is then expected to be patrolling before the trigger fires.
            Set(elder.GetComponentInChildren<BaseAISight>(true), "m_ignoreTags", new[] { "Untagged" });
            elder.gameObject.AddComponent<DialogueParticipant>().ParticipantType = "ELDER";
            elder.gameObject.SetActive(true);
            foreach (string hero in new[] { "HUMAN_PLAYER", "DRAGON_PLAYER" })
            {
                var heroObject = new GameObject(hero);
                heroObject.SetActive(false);
                heroObject.AddComponent<DialogueParticipant>().ParticipantType = hero;
                heroObject.SetActive(true);
            }

            TriggerDialogueEvent trigger = IntroTrigger("DialogueTrigger_Intro", DialogueExecutor.DialogueStyle.Dialogue);
            // Three frames let the newly activated objects run their startup before the elder's
            // state is read.
            Run(3);
            Assert.Equal(AIStateMachineBody.AIState.Patrol, elder.GetCurrentState());

            // The trigger starts the dialogue at once: Executing is true and the box is shown in
            // the same frame, before any Run.
            trigger.Trigger(null, null);
            Assert.True(executor.Executing);
            // The dialogue UI is looked up under the locator child, where the box prefab is
            // expected to have been instantiated.
            DialogueUI ui = locator.GetComponentInChildren<DialogueUI>();
            GameObject box = Get<GameObject>(ui, "m_box");
            TextMeshProUGUI text = Get<DialogueTextTyper>(ui, "m_typer").GetComponent<TextMeshProUGUI>();
            Image left = Get<Image>(box.GetComponent<DialogueFaceController>(), "m_leftPortrait");
            Image right = Get<Image>(box.GetComponent<DialogueFaceController>(), "m_rightPortrait");
            Assert.True(box.activeSelf);
            Assert.Equal(speechLocator.transform.position, ui.transform.position);
            Assert.Equal("HUMAN_PLAYER", left.sprite.name);
            Assert.Equal("DRAGON_PLAYER", right.sprite.name);

            // After ten frames the assertion expects "Our c" visible with the rest of the line
            // still held inside the colour tag, and the elder in its Dialog state.
            Run(10);
            Assert.StartsWith("Our c<color=#00000000>amp", text.text);
            Assert.Equal(AIStateMachineBody.AIState.Dialog, elder.GetCurrentState());

            var lines = new List<string>();
            // At most four lines are read, and the loop stops early once the executor ends. Each
            // line waits up to 600 frames until no hidden span remains, either because the tag is
            // gone or because it wraps an empty string.
            for (int line = 0; line < 4 && executor.Executing; line++)
            {
                Assert.True(RunUntil(() => !text.text.Contains("<color=#00000000>") || text.text.EndsWith("<color=#00000000></color>"), 600), GameRig.Errors);
                // The visible part of a line is everything before the first '<'.
                lines.Add(text.text.Substring(0, text.text.IndexOf('<')));
                // Seventy frames pass before each confirm, and the fourth confirm is expected to
                // end the dialogue.
                Run(70);
                Press(pad, RewiredConsts.Action.Confirm);
            }

            Assert.Equal(new[] { "Our camp is burning! We have to help them.", "Stay close to me, little one.", "Do we go in now?", "Then follow the river to the gate." }, lines);
            Assert.False(executor.Executing, GameRig.Errors);
            Assert.False(box.activeSelf);
            Assert.NotEqual(AIStateMachineBody.AIState.Dialog, elder.GetCurrentState());
            // The completion sound is the name assigned to m_audioDialogueCompleteSfx above,
            // looked for among Fabric's posted events.
            Assert.Contains(Fabric.EventManager.PostedEvents, e => e.EventName == "UI/DialogueComplete");
            Assert.True(DragonGlobalAccessor.PlayerProgress.HaveSeenDialogue("DLG_HH_INTRO"));

            // Seen once, the trigger does not play it again.
            trigger.Trigger(null, null);
            Assert.False(executor.Executing);
        }

        /// <summary>
        /// With dialogue boxes that show no portraits, a trigger of the tutorial style shows its dialogue on the tutorial
        /// board: each line goes on by confirm and the dialogue ends, leaving the board hidden.
        /// </summary>
        [Fact]
        public void ATutorialDialogueOnABoardWithoutPortraitsGoesOnByConfirmAndEnds()
        {
            // Here the executor gets no static exploration locator and no completion sound, and
            // its dialogue locator is the executor's own transform.
            Rewired.Joystick pad = ExplorationWithHud();
            var executorObject = new GameObject("[DialogueExecutor]");
            executorObject.SetActive(false);
            DialogueExecutor executor = executorObject.AddComponent<DialogueExecutor>();
            Set(executor, "m_dialogueLocator", executorObject.transform);
            Set(executor, "m_dialoguePrefab", BoxPrefab("DialogueBox"));
            Set(executor, "m_tutorialBoardPrefab", BoxPrefab("TutorialBoard"));
            executorObject.SetActive(true);

            TriggerDialogueEvent trigger = IntroTrigger("DialogueTrigger_Tutorial", DialogueExecutor.DialogueStyle.Tutorial);
            Run(3);

            trigger.Trigger(null, null);
            Assert.True(executor.Executing);
            // The board is reached through the executor's m_tutorialBoardUI rather than through a
            // search under a locator child.
            GameObject board = Get<GameObject>(Get<DialogueUI>(executor, "m_tutorialBoardUI"), "m_box");
            Assert.True(board.activeSelf);
            for (int line = 0; line < 4 && executor.Executing; line++)
            {
                // With no text to watch, each line simply gets 400 frames before its confirm; up
                // to four confirms are pressed and the loop stops once the executor ends.
                Run(400);
                Press(pad, RewiredConsts.Action.Confirm);
            }
            Assert.False(executor.Executing, GameRig.Errors);
            Assert.False(board.activeSelf);
        }

        /// <summary>
        /// The hero walks into a banter volume: each character with a banter receiver performs its actions of the
        /// sequence (its sound event from the character) at each action's delay after the one before; walking in again
        /// during the library's cooldown plays nothing. A sequence of the library with no actions, asked for first, plays
        /// nothing and does not hold the volume's sequence off.
        /// </summary>
        [Fact]
        public void ABanterVolumePlaysItsSequenceByTheRightCharactersAtTheirDelaysAndNothingDuringTheCooldown()
        {
            // Three actions with delays of 0.5, 1.0 and 0.5 seconds alternate between the two
            // characters; their ActionID, CharacterID and Delay are read back below to check what
            // was played.
            var actions = new List<BanterAction>();
            foreach ((float delay, string character, string action) in new[] { (0.5f, "HICCUP", "VO/Banter_1"), (1.0f, "ASTRID", "VO/Banter_2"), (0.5f, "HICCUP", "VO/Banter_3") })
            {
                var entry = new BanterAction();
                Set(entry, "m_delay", delay);
                Set(entry, "m_characterID", character);
                Set(entry, "m_actionID", action);
                actions.Add(entry);
            }
            var sequence = new BanterSequence();
            Set(sequence, "m_identifier", "BANTER_CAMP");
            Set(sequence, "m_actions", actions);
            BanterLibrary library = ScriptableObject.CreateInstance<BanterLibrary>();
            // The cooldown is 10 seconds. The second entry at the end comes about 203 frames after
            // the first, roughly 3.4 seconds at 60 frames per second, well inside it.
            Set(library, "m_cooldown", 10f);
            var empty = new BanterSequence();
            Set(empty, "m_identifier", "BANTER_EMPTY");
            Set(empty, "m_actions", new List<BanterAction>());
            // The empty sequence is listed ahead of BANTER_CAMP and is asked for first below.
            Set(library, "m_sequences", new List<BanterSequence> { empty, sequence });
            // The library goes into DragonGame's private m_banterLibrary through the configuration
            // callback GameRig.Game takes.
            DragonGame game = GameRig.Game(go => Set(go.GetComponent<DragonGame>(), "m_banterLibrary", library));
            Make<Sellaren.EventManager>();

            var characters = new Dictionary<string, GameObject>();
            foreach (string id in new[] { "HICCUP", "ASTRID" })
            {
                // Each participant is made inactive, given its ID, then activated. Its object is
                // kept by ID so each played event's Parent can be compared with the character the
                // action names.
                BanterParticipant participant = Make<BanterParticipant>(id, false);
                Set(participant, "m_participantID", id);
                participant.gameObject.SetActive(true);
                characters[id] = participant.gameObject;
            }
            var volumeObject = new GameObject("BanterVolume");
            TriggerBanterEvent banter = volumeObject.AddComponent<TriggerBanterEvent>();
            Set(banter, "m_sequenceID", "BANTER_CAMP");
            // The volume sits at the origin with a size of 4 on each axis, and the walker starts
            // 20 units away on x, outside it.
            Volume(volumeObject, new Vector3(4f, 4f, 4f), banter);
            GameObject hero = Walker(new Vector3(20f, 0f, 0f));
            Run(3);

            // A sequence with no actions is turned down: nothing plays and the volume's sequence still plays after it.
            game.BanterSystem.TriggerSequence("BANTER_EMPTY");
            // Sixty frames, one second at the 60 frames per second the delay check below assumes,
            // with no banter event posted.
            Run(60);
            Assert.Empty(Fabric.EventManager.PostedEvents.FindAll(e => e.EventName.StartsWith("VO/Banter")));

            // Moving the hero to the origin puts it inside the volume. The frame is taken after
            // one step, so the first delay is counted from there.
            hero.transform.position = Vector3.zero;
            Run(1);
            int frame = Time.frameCount;
            Run(200);
            List<Fabric.PostedEvent> played = Fabric.EventManager.PostedEvents.FindAll(e => e.EventName.StartsWith("VO/Banter"));
            Assert.Equal(3, played.Count);
            for (int i = 0; i < played.Count; i++)
            {
                Assert.Equal(actions[i].ActionID, played[i].EventName);
                Assert.Same(characters[actions[i].CharacterID], played[i].Parent);
                // Each delay is counted from the previous action's frame, or from the entry frame
                // for the first, at 60 frames a second with one frame of slack: 0.5 s allows 29 to
                // 31 frames, 1.0 s allows 59 to 61.
                Assert.InRange(played[i].Frame - frame, actions[i].Delay * 60f - 1f, actions[i].Delay * 60f + 1f);
                frame = played[i].Frame;
            }

            // Leaving for two frames and walking back in triggers the volume again inside the
            // cooldown, so the count must stay at three.
            hero.transform.position = new Vector3(20f, 0f, 0f);
            Run(2);
            hero.transform.position = Vector3.zero;
            Run(200);
            Assert.Equal(3, Fabric.EventManager.PostedEvents.FindAll(e => e.EventName.StartsWith("VO/Banter")).Count);
        }

        [Fact]
        public void ASheetConversationPlaysItsFirstSubDialogueThenTheBranchThePlayerPicks()
        {
            // The intro sheet is read straight from DialogueLibrary: three participants and three
            // sub-dialogues, with no scene or executor involved.
            Dialogue dialogue = DialogueLibrary.GetDialogue("DLG_HH_INTRO");
            Assert.Equal(new List<string> { "HUMAN_PLAYER", "DRAGON_PLAYER", "ELDER" }, dialogue.Participants);
            Assert.Equal(3, dialogue.SubDialogueCount);

            // Initialize comes first, then nodes are read until GetNextNode returns null, each
            // recorded as its text ID and portrait location.
            dialogue.Initialize();
            var lines = new List<string>();
            DialogueNode node;
            while ((node = dialogue.GetNextNode()) != null)
            {
                lines.Add(node.TextID + "/" + node.PortraitLocation);
                if (node.Branch)
                {
                    // The second option, whose link is sub-dialogue 2.
                    dialogue.SelectOption(1);
                }
            }
            // The expected path runs 01, 02, 03, then 05, with no 04 after the branch at 03.
            // Portrait locations go Left, Right, then Default.
            Assert.Equal(new[] { "TID_DLG_HH_INTRO_01/Left", "TID_DLG_HH_INTRO_02/Right", "TID_DLG_HH_INTRO_03/Default", "TID_DLG_HH_INTRO_05/Default" }, lines);
            Assert.True(dialogue.Finished);

            // Playing it again starts over from the first line.
            dialogue.Initialize();
            Assert.Equal("TID_DLG_HH_INTRO_01", dialogue.PeekNextNode().TextID);
        }

        [Fact]
        public void TagsLeaveTheVisibleTextAndAreKeyedAtTheLetterTheyActOn()
        {
            // One string mixes an upper-case colour tag, its lower-case close, an event tag, bold
            // and an ACCEPT tag.
            DialogueTagParser.ParsePackage package = DialogueTagParser.ParseText("Hi <COLOR=#FF0000>you</color><event=2>! <b>Go</b><ACCEPT>");

            // The known tags leave the text while ACCEPT stays. Keys are indices into the parsed
            // text: "Hi " is three letters, so the colour opens at 3. "you" takes 3 to 5, so the
            // close and the event sit at 6. "! " takes 6 and 7, so bold opens at 8. "Go" takes 8
            // and 9, so bold closes at 10.
            Assert.Equal("Hi you! Go<ACCEPT>", package.parsedText);
            Assert.Equal(new[] { 3, 6, 8, 10 }, new List<int>(package.metaMappings.Keys).ToArray());
            Assert.Equal(MetaData.DataType.ColorOpen, package.metaMappings[3][0].Type);
            // PerformOpen writes the opening markup into the ref string; starting from empty, the
            // result must carry the tag's colour value.
            string open = string.Empty;
            package.metaMappings[3][0].PerformOpen(ref open);
            Assert.Contains("#FF0000", open);
            // Two tags at the same index keep their source order: the colour close, then the
            // event.
            Assert.Equal(new[] { MetaData.DataType.ColorClose, MetaData.DataType.Event }, package.metaMappings[6].ConvertAll(m => m.Type).ToArray());
            Assert.Equal(MetaData.DataType.BoldOpen, package.metaMappings[8][0].Type);
            Assert.Equal(MetaData.DataType.BoldClose, package.metaMappings[10][0].Type);
        }
    }
}
