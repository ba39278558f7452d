/*
 * Checks how the music and the audio mixer react to game events, reading only what reaches the
 * audio layer. The music test compares the ordered list of Fabric events posted after triggers and
 * combat start and end. The mixer test builds the boot audio prefab, pushes and pops snapshots,
 * and reads volumes back as mixer floats.
 */
using System.Linq;
using Dragon.Host;
using Sellaren;
using Sellaren.Dragon;
using UnityEngine;
using UnityEngine.Audio;
using Xunit;

namespace Dragon.Tests
{
    public class AudioTests : EngineTest
    {
        /// <summary>
        /// Other tests also use this builder. The object stays inactive while its fields are set,
        /// so the trigger's enable-time code already sees the event name and its start or stop
        /// flag.
        /// </summary>
        internal static MusicEventTrigger MusicTrigger(string musicEvent, bool start)
        {
            var go = new GameObject("Music " + musicEvent);
            go.SetActive(false);
            var trigger = go.AddComponent<MusicEventTrigger>();
            Set(trigger, "m_musicEvent", musicEvent);
            // Only one of the two flags is set, and the other keeps its default.
            Set(trigger, start ? "m_isMusicStart" : "m_isMusicStop", true);
            go.SetActive(true);
            return trigger;
        }

        /// <summary>
        /// Each post becomes "Action EventName", so the whole order can be checked with one
        /// equality. The list grows until it is cleared, so each step below clears it first.
        /// </summary>
        private static string[] Posts()
        {
            return Fabric.EventManager.PostedEvents.Select(e => e.Action + " " + e.EventName).ToArray();
        }

        [Fact]
        public void CombatMusicReplacesTheRegionTrackAndHandsItBackAfterTheDelay()
        {
            DragonGame game = GameRig.Game(go => Set(go.GetComponent<MusicCombatController>(), "m_combatMusic", "Music/Combat"));
            Make<MusicSystemController>();
            MusicEventTrigger forest = MusicTrigger("Music/Forest", true);
            Run(2);

            // Starting the forest track twice posts it once: the second start of the track that is
            // already playing adds nothing.
            forest.Trigger(null, null);
            forest.Trigger(null, null);
            Assert.Equal(new[] { "PlaySound Music/Forest" }, Posts());

            Fabric.EventManager.PostedEvents.Clear();
            // Combat stops the region track before it plays the combat track.
            game.OnCombatStart();
            Assert.Equal(new[] { "StopSound Music/Forest", "PlaySound Music/Combat" }, Posts());

            Fabric.EventManager.PostedEvents.Clear();
            game.OnCombatEnd();
            // For 150 frames after combat ends nothing is posted. Within the next 40 frames the
            // combat track stops, the forest track comes back and the combat-end sting plays.
            Run(150);
            Assert.Empty(Posts());
            Run(40);
            Assert.Equal(new[] { "StopSound Music/Combat", "PlaySound Music/Forest", "PlaySound mus/combat/combatend001" }, Posts());

            Fabric.EventManager.PostedEvents.Clear();
            MusicTrigger("Music/Forest", false).Trigger(null, null);
            Assert.Equal(new[] { "StopSound Music/Forest" }, Posts());
            // Stopping the current track leaves no current music event, which reads as -1.
            Assert.Equal(-1, MusicSystemController.Instance.CurrentMusicEvent);
        }

        [Fact]
        public void NestedSnapshotsPopBackToTheDefaultAndVolumesMapOntoTheMixerRange()
        {
            AudioMixerManager manager = GameRig.Instance(BootScene.BuildAudioPrefab).GetComponent<AudioMixerManager>();
            AudioMixer mixer = Get<AudioMixer>(manager, "m_audioMixer");
            AudioMixerSnapshot normal = mixer.FindSnapshot("Default");
            AudioMixerSnapshot loading = mixer.FindSnapshot("Loading");
            AudioMixerSnapshot death = mixer.FindSnapshot("Death");
            Run(1);

            // Two pushes stack death under loading. The first pop returns to death, and the second
            // pop returns to the Default snapshot.
            MixerEvents.PushMixerSnapshot(death, 0.5f);
            MixerEvents.PushMixerSnapshot(loading, 0.5f);
            MixerEvents.PopMixerSnapshot(0.5f);
            Assert.Same(death, Get<AudioMixerSnapshot>(manager, "m_currentSnapshot"));
            MixerEvents.PopMixerSnapshot(0.5f);
            Assert.Same(normal, Get<AudioMixerSnapshot>(manager, "m_currentSnapshot"));

            float volume;
            // Worked values for the volume mapping: 0.5 reaches the mixer as -20 and 0 reaches it
            // as -80.
            MixerEvents.SetVolume(VolumeTypes.Music, 0.5f);
            Assert.True(mixer.GetFloat("m_musicVolume", out volume));
            Assert.Equal(-20f, volume, 3);
            MixerEvents.SetVolume(VolumeTypes.SFX, 0f);
            Assert.True(mixer.GetFloat("m_sfxVolume", out volume));
            Assert.Equal(-80f, volume, 3);
        }
    }
}
