// Stand-in for TinyTween: the standard easing functions (Penner's equations) over progress 0..1.
using System;

namespace TinyTween
{
    public static class ScaleFuncs
    {
        private const float HalfPi = (float)(Math.PI / 2.0);

        public static readonly ScaleFunc Linear = p => p;

        public static readonly ScaleFunc QuadraticEaseIn = p => p * p;
        public static readonly ScaleFunc QuadraticEaseOut = p => -p * (p - 2f);
        public static readonly ScaleFunc QuadraticEaseInOut = p =>
        {
            p *= 2f;
            if (p < 1f)
            {
                return p * p / 2f;
            }
            p -= 1f;
            return -(p * (p - 2f) - 1f) / 2f;
        };

        public static readonly ScaleFunc CubicEaseIn = p => p * p * p;
        public static readonly ScaleFunc CubicEaseOut = p =>
        {
            p -= 1f;
            return p * p * p + 1f;
        };
        public static readonly ScaleFunc CubicEaseInOut = p =>
        {
            p *= 2f;
            if (p < 1f)
            {
                return p * p * p / 2f;
            }
            p -= 2f;
            return (p * p * p + 2f) / 2f;
        };

        public static readonly ScaleFunc QuarticEaseIn = p => p * p * p * p;
        public static readonly ScaleFunc QuarticEaseOut = p =>
        {
            p -= 1f;
            return -(p * p * p * p - 1f);
        };
        public static readonly ScaleFunc QuarticEaseInOut = p =>
        {
            p *= 2f;
            if (p < 1f)
            {
                return p * p * p * p / 2f;
            }
            p -= 2f;
            return -(p * p * p * p - 2f) / 2f;
        };

        public static readonly ScaleFunc QuinticEaseIn = p => p * p * p * p * p;
        public static readonly ScaleFunc QuinticEaseOut = p =>
        {
            p -= 1f;
            return p * p * p * p * p + 1f;
        };
        public static readonly ScaleFunc QuinticEaseInOut = p =>
        {
            p *= 2f;
            if (p < 1f)
            {
                return p * p * p * p * p / 2f;
            }
            p -= 2f;
            return (p * p * p * p * p + 2f) / 2f;
        };

        public static readonly ScaleFunc SineEaseIn = p => 1f - MathF.Cos(p * HalfPi);
        public static readonly ScaleFunc SineEaseOut = p => MathF.Sin(p * HalfPi);
        public static readonly ScaleFunc SineEaseInOut = p => -(MathF.Cos(p * 2f * HalfPi) - 1f) / 2f;
    }
}
