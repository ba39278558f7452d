// Stand-in for the Unity engine: UnityEngine.Animations.AnimatorControllerPlayable.
namespace UnityEngine.Animations
{
    public struct AnimatorControllerPlayable
    {
    }
}
