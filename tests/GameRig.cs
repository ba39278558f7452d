using System;
using System.Collections.Generic;
using Rewired;
using Sellaren;
using Sellaren.Dragon;
using TMPro;
using UnityEngine;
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

        public static DragonInputManager Input(RumbleLibrary rumble = null, params ControllerButtonsDatabase[] buttons)
        {
            ReInput.mapping.AddActions(typeof(RewiredConsts.Action));
            ReInput.mapping.AddMapCategories(typeof(RewiredConsts.Category));

            GameObject noController = new GameObject("NoControllerConnected");
            noController.SetActive(false);
            new GameObject("Label").transform.SetParent(noController.transform, false);
            noController.transform.GetChild(0).gameObject.AddComponent<TextMeshProUGUI>();

            GameObject go = new GameObject("[InputManager]");
            go.SetActive(false);
            Rewired.InputManager rewired = go.AddComponent<Rewired.InputManager>();
            DragonInputManager input = go.AddComponent<DragonInputManager>();
            Set(input, "m_inputManager", rewired);
            Set(input, "m_rumbleLibrary", rumble ?? Library());
            Set(input, "buttonsDB", buttons);
            Set(input, "m_noControllerConnectedPrefab", noController);
            go.SetActive(true);
            return input;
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
        /// and what <paramref name="prefab"/> adds before it wakes.
        /// </summary>
        public static DragonGame Game(Action<GameObject> prefab, params StatusEffectData[] effects)
        {
            errors.Clear();
            Application.logMessageReceived += (message, stack, type) => { if (type == LogType.Exception || type == LogType.Error) errors.Add(message + "\n" + stack); };
            if (!Singleton<TimerExecutor>.HasInstance)
            {
                new GameObject("[TimerExecutor]").AddComponent<TimerExecutor>();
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
