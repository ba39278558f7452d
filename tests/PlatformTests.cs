/*
 * Tests for the platform services. Rumble events move the pad motors according to profiles in a
 * rumble library. Achievement events write progress into the player progress manager, and that
 * progress is still there after the engine loop is reset. Presence objects stack, so the newest
 * one is current. A failed save queues system pop-ups that are shown one at a time. Each test
 * first builds the game through GameRig, then adds scene objects, steps frames with Run and
 * asserts on the resulting state.
 */
using System.IO;
using Dragon.Host;
using Sellaren;
using Sellaren.Dragon;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Dragon.Tests
{
    public class PlatformTests : EngineTest
    {
        /// <summary>
        /// Builds a rumble profile by filling its fields by name. Both motors share one duration,
        /// and the curve is left null for Simple profiles, which use only the two intensities.
        /// </summary>
        private static RumbleProfile Profile(string id, RumbleProfileType type, float left, float right, float time, AnimationCurve curve = null)
        {
            RumbleProfile profile = new RumbleProfile();
            Set(profile, "m_identifier", id);
            Set(profile, "m_type", type);
            Set(profile, "m_leftMotorIntensity", left);
            Set(profile, "m_rightMotorIntensity", right);
            Set(profile, "m_leftMotorTime", time);
            Set(profile, "m_rightMotorTime", time);
            Set(profile, "m_intensityCurve", curve);
            return profile;
        }

        /// <summary>
        /// The event's type and profile id are set while its object is inactive and only then is it
        /// activated, so whatever runs on activation already sees them. Stop events pass a null id.
        /// </summary>
        private static TriggerRumbleEvent RumbleEvent(RumbleProfileTriggerType type, string profileId)
        {
            TriggerRumbleEvent rumble = Make<TriggerRumbleEvent>("Rumble " + profileId, false);
            Set(rumble, "m_type", type);
            Set(rumble, "m_profileID", profileId);
            rumble.gameObject.SetActive(true);
            return rumble;
        }

        [Fact]
        public void RumbleEventsDriveThePadMotorsAttenuatedAndTimedByTheirProfiles()
        {
            // The library holds two profiles. "Hit" is a simple profile lasting 0.5 s. "Quake" is
            // a curve profile whose motor values are all zero, so only its curve, falling from 1
            // at 0 s to 0.2 at 0.5 s, drives the pad.
            RumbleLibrary library = GameRig.Library(
                Profile("Hit", RumbleProfileType.Simple, 0.8f, 0.4f, 0.5f),
                Profile("Quake", RumbleProfileType.Curve, 0f, 0f, 0f, new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(0.5f, 0.2f))));
            var (_, pad) = GameRig.InputWithPad(library);
            DragonGame game = GameRig.Game();
            TriggerRumbleEvent hit = RumbleEvent(RumbleProfileTriggerType.Profile, "Hit");
            TriggerRumbleEvent quake = RumbleEvent(RumbleProfileTriggerType.Profile, "Quake");
            TriggerRumbleEvent stop = RumbleEvent(RumbleProfileTriggerType.Stop, null);
            Run(1);

            // The pad gets a quarter of each profile intensity: 0.8 becomes 0.2 on the left motor
            // and 0.4 becomes 0.1 on the right.
            hit.Trigger();
            Assert.Equal(0.2f, pad.vibrationLeftMotor, 3);
            Assert.Equal(0.1f, pad.vibrationRightMotor, 3);
            // 36 frames carry the test past the profile's 0.5 s duration, after which the motors
            // are expected to be back at zero.
            Run(36);
            Assert.Equal(0f, pad.vibrationLeftMotor);

            // A curve rumble follows its curve and stops after its last key.
            quake.Trigger();
            // The curve's first key, 1, scaled by the same quarter gives 0.25.
            Assert.Equal(0.25f, pad.vibrationLeftMotor, 3);
            Run(15);
            // Part way down the curve its value is between 0.4 and 0.8, which scales to the
            // asserted range of 0.1 to 0.2.
            Assert.InRange(pad.vibrationLeftMotor, 0.1f, 0.2f);
            Run(20);
            Assert.Equal(0f, pad.vibrationLeftMotor);

            quake.Trigger();
            // A Stop event silences a running rumble in the same frame, without waiting for the
            // curve to end.
            stop.Trigger();
            Assert.Equal(0f, pad.vibrationLeftMotor);

            // Rumble switched off in the options keeps the pad still.
            game.playerConfig.rumbleActive = false;
            // With rumble turned off in the player config, a profile that would otherwise give 0.2
            // leaves the motor at 0.
            hit.Trigger();
            Assert.Equal(0f, pad.vibrationLeftMotor);
        }

        [Fact]
        public void AchievementEventsCountProgressIntoTheSaveAndPresencesStack()
        {
            DragonGame game = GameRig.Game();
            GameRig.LoadProgress(game);

            AchievementUpdateEvent stone = Make<AchievementUpdateEvent>("StoneAchievement", false);
            Set(stone, "m_Achievement", DragonAchievementType.NoStoneLeftUnturned);
            stone.gameObject.SetActive(true);
            UnlockCompleteGameAchievement complete = Make<UnlockCompleteGameAchievement>();

            // Each trigger adds one to the stone achievement, so three triggers leave CurrentValue
            // at 3 with status PartialCompletion.
            for (int i = 0; i < 3; i++)
            {
                stone.Trigger(null, null);
            }
            // The complete-game unlock fires twice, but the asserts expect CurrentValue 1, so a
            // repeated unlock adds nothing.
            complete.Trigger(null, null);
            complete.Trigger(null, null);
            Run(10);

            // The achievement array is indexed by the DragonAchievementType value cast to int.
            AchievementData[] achievements = Get<AchievementData[]>(game.playerProgressManager, "m_Achievements");
            AchievementData stones = achievements[(int)DragonAchievementType.NoStoneLeftUnturned];
            Assert.Equal(3, stones.CurrentValue);
            Assert.Equal(AchievementStatus.PartialCompletion, stones.Status);
            AchievementData beginning = achievements[(int)DragonAchievementType.ANewBeginning];
            Assert.Equal(AchievementStatus.Complete, beginning.Status);
            Assert.Equal(1, beginning.CurrentValue);

            // The progress is in the manager's record, so the next launch has it.
            EngineLoop.Reset();
            // After EngineLoop.Reset, a fresh game that loads its progress must see the same
            // counts and statuses.
            DragonGame next = GameRig.Game();
            GameRig.LoadProgress(next);
            AchievementData[] reloaded = Get<AchievementData[]>(next.playerProgressManager, "m_Achievements");
            Assert.Equal(3, reloaded[(int)DragonAchievementType.NoStoneLeftUnturned].CurrentValue);
            Assert.Equal(AchievementStatus.Complete, reloaded[(int)DragonAchievementType.ANewBeginning].Status);

            // Rich presence: the latest place shown is the current one; leaving it goes back to the one before.
            PresenceInstance region = Make<PresenceInstance>("RegionPresence");
            // Presences are created region first and dungeon second. The later one becomes
            // current, and destroying it brings back the region.
            region.m_IDString = "TID_NAME_HAVENHOLME";
            PresenceInstance dungeon = Make<PresenceInstance>("DungeonPresence");
            dungeon.m_IDString = "TID_NAME_BLOOD_BRIAR";
            Run(1);
            Assert.Same(dungeon, next.presenceManager.GetCurrentPresence());
            Object.Destroy(dungeon.gameObject);
            Run(1);
            Assert.Same(region, next.presenceManager.GetCurrentPresence());
        }

        [Fact]
        public void AFailedSaveShowsOneSystemDialogAtATimeUntilThePlayerConfirms()
        {
            DragonGame game = GameRig.Game();
            GameRig.LoadProgress(game);

            // The pop-up menu of the UI prefab, under the menu manager.
            GameObject menus = new GameObject("[Menus]");
            menus.SetActive(false);
            menus.AddComponent<EventSystem>();
            PopupDialog popup = BootScene.BuildPopupDialog(menus);
            Localizable body = Get<Localizable>(popup, "m_bodyText");
            MenuManager manager = menus.AddComponent<MenuManager>();
            menus.SetActive(true);
            Run(1);

            // The slot's file cannot be written: the save fails as corrupted, twice.
            File.Delete(Path.Combine(DataPath, "storageslot0.dat"));
            // A directory at the slot file's path makes writing that slot fail, and the asserts
            // show the failure reported as corrupted data.
            Directory.CreateDirectory(Path.Combine(DataPath, "storageslot0.dat"));
            // Two checkpoints each cause a save. Both saves fail, which gives two dialogs for the
            // same popup.
            DragonGlobalAccessor.PlayerProgress.SetCheckpoint(SceneLoader.Scene.Havenholm_Exploration, "Checkpoint_A");
            DragonGlobalAccessor.PlayerProgress.SetCheckpoint(SceneLoader.Scene.Havenholm_Exploration, "Checkpoint_B");
            Assert.True(RunUntil(() => manager.CurrentMenu == popup, 10), GameRig.Errors);
            Assert.Equal("The progress data is corrupted.", Get<TextMeshProUGUI>(body, "m_text").text);

            // The second dialog waits for the first to be confirmed.
            Run(5);
            // Confirming closes the first dialog and leaves no menu open. The queued second dialog
            // then opens on a later frame.
            Confirm(popup);
            Assert.Null(manager.CurrentMenu);
            Assert.True(RunUntil(() => manager.CurrentMenu == popup, 10));
            Confirm(popup);
            Run(5);
            Assert.Null(manager.CurrentMenu);
        }

        private static void Confirm(PopupDialog popup)
        {
            // Sends a Confirm input action straight to the popup's handlers, so no pad or input
            // manager is needed.
            ExecuteEvents.Execute<IInputActionHandler>(popup.gameObject, new InputActionEventData(EventSystem.current, RewiredConsts.Action.Confirm), InputActionEventData.Execute);
        }
    }
}
