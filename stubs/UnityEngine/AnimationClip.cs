// Stand-in for the Unity engine: UnityEngine.AnimationClip (a length and no curves).
namespace UnityEngine
{
    public class AnimationClip : Object
    {
        private float m_Length = 1f;

        // Settable here so that a host or test can give the clip its length.
        public float length
        {
            get { return m_Length; }
            set { m_Length = value; }
        }

        public bool legacy { get; set; }

        // The stand-in has no curves, so sampling leaves the object's pose as it is.
        public void SampleAnimation(GameObject go, float time)
        {
        }
    }
}
