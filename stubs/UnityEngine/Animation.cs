// Stand-in for the Unity engine: UnityEngine.Animation (legacy clip player; times advance, nothing is posed).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animation : Behaviour
    {
        private readonly Dictionary<string, AnimationState> m_States = new Dictionary<string, AnimationState>();

        public AnimationClip clip { get; set; }

        public AnimationState this[string name]
        {
            get
            {
                AnimationState state = StateOf(clip);
                return state != null && clip.name == name ? state : FindState(name);
            }
        }

        /// <summary>
        /// Unity's Play also stops other clips on the same layer; this stub only marks the default
        /// clip's state as playing.
        /// </summary>
        public bool Play()
        {
            AnimationState state = StateOf(clip);
            if (state == null)
            {
                return false;
            }
            state.playing = true;
            return true;
        }

        internal static void AdvanceAll(float deltaTime)
        {
            foreach (Animation animation in EngineHooks.EnabledOnActiveObjects<Animation>())
            {
                foreach (AnimationState state in animation.m_States.Values)
                {
                    state.Advance(deltaTime);
                }
            }
        }

        private AnimationState FindState(string name)
        {
            AnimationState state;
            return m_States.TryGetValue(name, out state) ? state : null;
        }

        private AnimationState StateOf(AnimationClip c)
        {
            if (c == null)
            {
                return null;
            }
            AnimationState state;
            if (!m_States.TryGetValue(c.name, out state))
            {
                state = new AnimationState(c);
                m_States[c.name] = state;
            }
            return state;
        }
    }
}
