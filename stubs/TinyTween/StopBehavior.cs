// Stand-in for TinyTween: what Stop does with the current value.
namespace TinyTween
{
    public enum StopBehavior
    {
        AsIs,
        ForceComplete
    }
}
