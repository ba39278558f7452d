// Stand-in for TinyTween: the easing delegate, mapping progress 0..1 to a scaled progress.
namespace TinyTween
{
    public delegate float ScaleFunc(float progress);
}
