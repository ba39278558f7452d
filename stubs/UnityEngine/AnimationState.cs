// Stand-in for the Unity engine: UnityEngine.AnimationState (a legacy clip's playing state).
namespace UnityEngine
{
    public class AnimationState
    {
        private readonly AnimationClip m_Clip;

        internal AnimationState(AnimationClip clip)
        {
            m_Clip = clip;
            speed = 1f;
        }

        internal bool playing { get; set; }

        public float time { get; set; }

        public float speed { get; set; }

        public float length
        {
            get { return m_Clip != null ? m_Clip.length : 0f; }
        }

        // Moves the time by the speed and stops at either end of the clip.
        internal void Advance(float deltaTime)
        {
            if (!playing)
            {
                return;
            }
            time += deltaTime * speed;
            if (time >= length || time <= 0f)
            {
                time = Mathf.Clamp(time, 0f, length);
                playing = false;
            }
        }
    }
}
