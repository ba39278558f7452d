// Stand-in for TinyTween: the state of a tween.
namespace TinyTween
{
    public enum TweenState
    {
        Running,
        Stopped
    }
}
