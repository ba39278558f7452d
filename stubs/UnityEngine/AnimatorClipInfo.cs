// Stand-in for the Unity engine: UnityEngine.AnimatorClipInfo.
namespace UnityEngine
{
    public struct AnimatorClipInfo
    {
        internal AnimationClip m_Clip;

        public AnimationClip clip
        {
            get { return m_Clip; }
        }
    }
}
