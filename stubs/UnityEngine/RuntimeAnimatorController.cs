// Stand-in for the Unity engine: UnityEngine.RuntimeAnimatorController (the clips a host gives it).
namespace UnityEngine
{
    public class RuntimeAnimatorController : Object
    {
        private AnimationClip[] m_AnimationClips = new AnimationClip[0];

        // Settable here so that a host or test can say which clips the controller holds.
        public AnimationClip[] animationClips
        {
            get { return m_AnimationClips; }
            set { m_AnimationClips = value ?? new AnimationClip[0]; }
        }
    }
}
