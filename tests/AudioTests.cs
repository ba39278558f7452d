using System;
using System.Linq;
using System.Reflection;
using Fabric;
using Sellaren;
using Sellaren.Dragon;
using UnityEngine;
using UnityEngine.Audio;
using Xunit;

namespace Dragon.Tests
{
    public class AudioTests : EngineTest
    {
        public AudioTests()
        {
            // The music and mixer relays are static events the engine reset does not reach: a fresh process has none.
            foreach (Type relay in new[] { typeof(MusicEvents), typeof(MixerEvents) })
            {
                foreach (FieldInfo field in relay.GetFields(BindingFlags.Static | BindingFlags.NonPublic).Where(f => typeof(Delegate).IsAssignableFrom(f.FieldType)))
                {
                    field.SetValue(null, null);
                }
            }
            Fabric.EventManager.PostedEvents.Clear();
        }

        private static MusicEventTrigger MusicTrigger(string musicEvent, bool start)
        {
            var go = new GameObject("Music " + musicEvent);
            go.SetActive(false);
            var trigger = go.AddComponent<MusicEventTrigger>();
            Set(trigger, "m_musicEvent", musicEvent);
            Set(trigger, start ? "m_isMusicStart" : "m_isMusicStop", true);
            go.SetActive(true);
            return trigger;
        }

        private static string[] Posts()
        {
            return Fabric.EventManager.PostedEvents.Select(e => e.Action + " " + e.EventName).ToArray();
        }

        [Fact]
        public void CombatMusicReplacesTheRegionTrackAndHandsItBackAfterTheDelay()
        {
            var gameGo = new GameObject("[DragonGame]");
            gameGo.SetActive(false);
            DragonGame game = gameGo.AddComponent<DragonGame>();
            Set(game, "m_attackSlowdownCurve", new AnimationCurve(new Keyframe(0f, 0.2f), new Keyframe(0.35f, 1f)));
            gameGo.SetActive(true);
            Make<MusicSystemController>();
            var combatGo = new GameObject("[MusicCombatController]");
            combatGo.SetActive(false);
            Set(combatGo.AddComponent<MusicCombatController>(), "m_combatMusic", "Music/Combat");
            combatGo.SetActive(true);
            MusicEventTrigger forest = MusicTrigger("Music/Forest", true);
            Run(2);

            forest.Trigger(null, null);
            forest.Trigger(null, null);
            Assert.Equal(new[] { "PlaySound Music/Forest" }, Posts());

            Fabric.EventManager.PostedEvents.Clear();
            game.OnCombatStart();
            Assert.Equal(new[] { "StopSound Music/Forest", "PlaySound Music/Combat" }, Posts());

            Fabric.EventManager.PostedEvents.Clear();
            game.OnCombatEnd();
            Run(150);
            Assert.Empty(Posts());
            Run(40);
            Assert.Equal(new[] { "StopSound Music/Combat", "PlaySound Music/Forest", "PlaySound mus/combat/combatend001" }, Posts());

            Fabric.EventManager.PostedEvents.Clear();
            MusicTrigger("Music/Forest", false).Trigger(null, null);
            Assert.Equal(new[] { "StopSound Music/Forest" }, Posts());
            Assert.Equal(-1, MusicSystemController.Instance.CurrentMusicEvent);
        }

        [Fact]
        public void NestedSnapshotsPopBackToTheDefaultAndVolumesMapOntoTheMixerRange()
        {
            var mixer = new AudioMixer();
            AudioMixerSnapshot normal = mixer.FindSnapshot("Default");
            AudioMixerSnapshot loading = mixer.FindSnapshot("Loading");
            AudioMixerSnapshot death = mixer.FindSnapshot("Death");
            var go = new GameObject("[Audio]");
            go.SetActive(false);
            AudioMixerManager manager = go.AddComponent<AudioMixerManager>();
            Set(manager, "m_audioMixer", mixer);
            Set(manager, "m_defaultSnapshot", normal);
            Set(manager, "m_minMaxVolumeLevels", new Vector2(-40f, 0f));
            go.SetActive(true);
            Run(1);

            MixerEvents.PushMixerSnapshot(death, 0.5f);
            MixerEvents.PushMixerSnapshot(loading, 0.5f);
            MixerEvents.PopMixerSnapshot(0.5f);
            Assert.Same(death, Get<AudioMixerSnapshot>(manager, "m_currentSnapshot"));
            MixerEvents.PopMixerSnapshot(0.5f);
            Assert.Same(normal, Get<AudioMixerSnapshot>(manager, "m_currentSnapshot"));

            float volume;
            MixerEvents.SetVolume(VolumeTypes.Music, 0.5f);
            Assert.True(mixer.GetFloat("m_musicVolume", out volume));
            Assert.Equal(-20f, volume, 3);
            MixerEvents.SetVolume(VolumeTypes.SFX, 0f);
            Assert.True(mixer.GetFloat("m_sfxVolume", out volume));
            Assert.Equal(-80f, volume, 3);
        }
    }
}
