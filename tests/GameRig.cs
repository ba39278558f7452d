using System;
using System.Collections.Generic;
using Dragon.Host;
using Rewired;
using Sellaren;
using Sellaren.Dragon;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Dragon.Tests.EngineTest;

namespace Dragon.Tests
{
    /// <summary>
    /// The core objects of the boot prefab the tests stand on, built as the prefab holds them: Rewired's input manager
    /// with the game's input manager beside it (with or without a pad plugged in), and the game object.
    /// </summary>
    internal static class GameRig
    {
        private static readonly Guid PadGuid = new Guid("d74a350e-fe8b-4e9e-bbcd-efff16d34115");

        private static readonly List<string> errors = new List<string>();

        /// <summary>The errors and exceptions logged since the game was built, for failure messages.</summary>
        public static string Errors { get { return string.Join("\n", errors); } }

        /// <summary>
        /// An instance of one of the boot prefab's manager prefabs, built by the host's builder as the launch builds it.
        /// </summary>
        public static GameObject Instance(Func<GameObject> build)
        {
            return UnityEngine.Object.Instantiate(build());
        }

        /// <summary>The boot prefab's input manager, with another rumble library or button databases if given.</summary>
        public static DragonInputManager Input(RumbleLibrary rumble = null, params ControllerButtonsDatabase[] buttons)
        {
            return Instance(() =>
            {
                GameObject prefab = BootScene.BuildInputManagerPrefab();
                DragonInputManager input = prefab.GetComponent<DragonInputManager>();
                Set(input, "m_rumbleLibrary", rumble ?? Library());
                if (buttons.Length > 0)
                {
                    Set(input, "buttonsDB", buttons);
                }
                return prefab;
            }).GetComponent<DragonInputManager>();
        }

        /// <summary>
        /// The input manager with the pad's button database, the player's pad maps (gameplay and menu) and a pad
        /// plugged in, initialised as the game does on start.
        /// </summary>
        public static (DragonInputManager input, Joystick pad) InputWithPad(RumbleLibrary rumble = null)
        {
            TMP_SpriteAsset sprites = ScriptableObject.CreateInstance<TMP_SpriteAsset>();
            sprites.name = "PadSprites";
            sprites.spriteNames = new List<string> { "ButtonA", "ButtonB", "ButtonX", "ButtonY" };
            ControllerButtonsDatabase padButtons = ScriptableObject.CreateInstance<ControllerButtonsDatabase>();
            padButtons.name = "XboxOne Buttons";
            padButtons.controllerType = ControllerType.Joystick;
            padButtons.spriteAsset = sprites;
            padButtons.mainControllerID = new HardwareControllerID { ControllerGUID = PadGuid };
            padButtons.buttons = new List<ControllerButtonEntry>
            {
                new ControllerButtonEntry { buttonId = 0, buttonName = "A", spriteName = "ButtonA" },
                new ControllerButtonEntry { buttonId = 2, buttonName = "X", spriteName = "ButtonX" },
                new ControllerButtonEntry { buttonId = 3, buttonName = "Y", spriteName = "ButtonY" },
            };

            DragonInputManager input = Input(rumble, padButtons);
            Rewired.Player player = ReInput.players.GetPlayers(false)[0];
            ControllerMap gameplay = new ControllerMap(ControllerType.Joystick, -1, RewiredConsts.Category.Default);
            gameplay.CreateElementMap(RewiredConsts.Action.Interact, 2);
            gameplay.CreateElementMap(RewiredConsts.Action.TakeOff, 3);
            player.controllers.maps.AddMap(gameplay);
            ControllerMap menu = new ControllerMap(ControllerType.Joystick, -1, RewiredConsts.Category.Menu);
            menu.CreateElementMap(RewiredConsts.Action.Confirm, 0);
            player.controllers.maps.AddMap(menu);
            Joystick pad = ReInput.controllers.ConnectJoystick("Xbox One Controller", PadGuid, true);

            input.Init();
            Assert.True(input.IsReady);
            return (input, pad);
        }

        public static RumbleLibrary Library(params RumbleProfile[] profiles)
        {
            RumbleLibrary library = ScriptableObject.CreateInstance<RumbleLibrary>();
            Set(library, "m_profiles", new List<RumbleProfile>(profiles));
            return library;
        }

        public static DragonGame Game(params StatusEffectData[] effects)
        {
            return Game(null, effects);
        }

        /// <summary>
        /// The game object of the boot prefab: DragonGame with the status effect library and the combat music beside it,
        /// and what <paramref name="prefab"/> adds before it wakes; the input manager, the transition HUD and the VFX
        /// pool made before it (unless the test made its own), as the boot prefab makes them.
        /// </summary>
        public static DragonGame Game(Action<GameObject> prefab, params StatusEffectData[] effects)
        {
            errors.Clear();
            Application.logMessageReceived += (message, stack, type) => { if (type == LogType.Exception || type == LogType.Error) errors.Add(message + "\n" + stack); };
            if (!Singleton<TimerExecutor>.HasInstance)
            {
                new GameObject("[TimerExecutor]").AddComponent<TimerExecutor>();
            }
            if (UnityEngine.Object.FindObjectOfType<DragonInputManager>() == null)
            {
                Input();
            }
            if (UnityEngine.Object.FindObjectOfType<TransitionHUD>() == null)
            {
                Instance(BootScene.BuildTransitionPrefab);
            }
            if (UnityEngine.Object.FindObjectOfType<VFXPool>() == null)
            {
                Instance(BootScene.BuildVFXPoolPrefab);
            }
            GameObject go = new GameObject("[DragonGame]");
            go.SetActive(false);
            StatusEffectLibrary library = go.AddComponent<StatusEffectLibrary>();
            var data = new List<StatusEffectData> { null };
            data.AddRange(effects);
            Set(library, "m_dataLibrary", data);
            DragonGame game = go.AddComponent<DragonGame>();
            Set(game, "m_attackSlowdownCurve", new AnimationCurve(new Keyframe(0f, 0.2f), new Keyframe(0.35f, 1f)));
            go.AddComponent<MusicCombatController>();
            if (prefab != null)
            {
                prefab(go);
            }
            go.SetActive(true);
            return game;
        }

        public static DragonGame NewGame(params ItemLibraryEntry[] items)
        {
            return NewGame(null, items);
        }

        /// <summary>The game with its item library, and a new game in save slot 0 as the frontend leaves it when a game starts.</summary>
        public static DragonGame NewGame(Action<GameObject> prefab, params ItemLibraryEntry[] items)
        {
            DragonGame game = Game(go =>
            {
                ItemLibrary library = ScriptableObject.CreateInstance<ItemLibrary>();
                Set(library, "m_items", new List<ItemLibraryEntry>(items));
                Set(go.GetComponent<DragonGame>(), "m_itemLibrary", library);
                if (prefab != null)
                {
                    prefab(go);
                }
            });
            game.InitStorage();
            game.SetCurrentSaveSlot(0);
            return game;
        }

        /// <summary>
        /// The gameplay scene's HUD, after the game: the UI manager, the camera, the loot pickup popups (the indicator
        /// manager with its indicator prefab) and a row of hearts for each hero.
        /// </summary>
        public static LootPickupIndicatorManager Hud()
        {
            Make<DragonGameUIManager>();
            new GameObject("Main Camera").AddComponent<Camera>().tag = "MainCamera";

            var prefab = new GameObject("LootPickupIndicator");
            prefab.SetActive(false);
            LootPickupIndicator indicator = prefab.AddComponent<LootPickupIndicator>();
            foreach (string field in new[] { "m_specialIndicator", "m_specialForceIndicator", "m_heartIndicator", "m_specialNooptIndicator" })
            {
                var element = new GameObject(field);
                element.transform.SetParent(prefab.transform, false);
                element.AddComponent<Animator>();
                Set(indicator, field, element.AddComponent<LootPickupIndicatorElement>());
            }
            var normal = new GameObject("Normal");
            normal.transform.SetParent(prefab.transform, false);
            normal.AddComponent<Animator>();
            LootPickupIndicatorElementNormal normalElement = normal.AddComponent<LootPickupIndicatorElementNormal>();
            Set(normalElement, "m_image", normal.AddComponent<Image>());
            Set(normalElement, "m_quantity", normal.AddComponent<TextMeshProUGUI>());
            Set(normalElement, "m_quantityAnimator", normal.AddComponent<Animator>());
            Set(indicator, "m_normalIndicator", normalElement);

            var managerGo = new GameObject("LootPickupIndicatorManager");
            managerGo.SetActive(false);
            LootPickupIndicatorManager manager = managerGo.AddComponent<LootPickupIndicatorManager>();
            Set(manager, "m_indicatorPrefab", indicator);
            Set(manager, "m_canvasGroup", managerGo.AddComponent<CanvasGroup>());
            managerGo.SetActive(true);

            GameObject heart = Child(BootScene.PrefabRoot, "Heart", typeof(Image));
            PlayerHeartIcon icon = heart.AddComponent<PlayerHeartIcon>();
            Set(icon, "m_image", heart.GetComponent<Image>());
            Set(icon, "m_sprites", new[] { new Sprite(), new Sprite(), new Sprite(), new Sprite(), new Sprite() });
            foreach (ExplorationCharacterType type in new[] { ExplorationCharacterType.Human, ExplorationCharacterType.Dragon })
            {
                var hearts = new GameObject(type + "Hearts");
                hearts.SetActive(false);
                hearts.AddComponent<Animator>().AddParameter("Health Low", AnimatorControllerParameterType.Bool);
                PlayerHeartsDisplay display = hearts.AddComponent<PlayerHeartsDisplay>();
                Set(display, "m_characterType", type);
                Set(display, "m_heart", heart);
                hearts.SetActive(true);
            }
            return manager;
        }

        /// <summary>The AI pool, with a collection holding size copies of the prefab for the spawnable type.</summary>
        public static AIPool Pool(AIPool.SpawnableType type, BaseObject prefab, int size)
        {
            AIPool pool = Make<AIPool>("[AIPool]");
            var collection = new GameObject("AIPoolCollection");
            collection.SetActive(false);
            collection.AddComponent<AIPoolCollection>().Entries = new[]
            {
                new AIPoolObject { type = type, defaultPrefab = prefab, startingPoolSize = size },
            };
            collection.SetActive(true);
            return pool;
        }

        /// <summary>The dialogue executor with its two plain dialogue boxes (speech and tutorial board).</summary>
        public static DialogueExecutor DialogueExecutor()
        {
            var executorObject = new GameObject("[DialogueExecutor]");
            executorObject.SetActive(false);
            DialogueExecutor executor = executorObject.AddComponent<DialogueExecutor>();
            foreach (string field in new[] { "m_dialoguePrefab", "m_tutorialBoardPrefab" })
            {
                GameObject box = Child(BootScene.PrefabRoot, field);
                DialogueUI ui = box.AddComponent<DialogueUI>();
                Set(ui, "m_box", Child(box, "Box"));
                DialogueTextTyper typer = Child(box, "Text", typeof(TextMeshProUGUI)).AddComponent<DialogueTextTyper>();
                Set(typer, "m_text", typer.GetComponent<TextMeshProUGUI>());
                Set(ui, "m_typer", typer);
                Set(executor, field, box);
            }
            Set(executor, "m_dialogueLocator", executorObject.transform);
            executorObject.SetActive(true);
            return executor;
        }

        public static ItemLibraryEntry Item(LootSystem.LootItem item, int maxCapacity = 3, params int[] cost)
        {
            var entry = new ItemLibraryEntry();
            Set(entry, "itemType", item);
            Set(entry, "itemSprite", new Sprite { name = item.ToString() });
            Set(entry, "maxCapacity", maxCapacity);
            Set(entry, "currency1Cost", cost.Length > 0 ? cost[0] : 0);
            Set(entry, "currency2Cost", cost.Length > 1 ? cost[1] : 0);
            Set(entry, "currency3Cost", cost.Length > 2 ? cost[2] : 0);
            return entry;
        }

        /// <summary>Once the platform is up, loads progress and config as the title screen does, and waits for it.</summary>
        public static void LoadProgress(DragonGame game)
        {
            Assert.True(RunUntil(() => game.HasInitializedPlatform, 10), Errors);
            bool loaded = false;
            game.InitAndLoadProgressAndConfig(() => loaded = true);
            Assert.True(RunUntil(() => loaded, 60), Errors);
        }
    }
}
