namespace Sellaren.Dragon
{
	/// <summary>
	/// Easing functions selectable from the inspector.
	/// </summary>
	public static class TinyTweenUtils
	{
		public enum ScaleFunc
		{
			Linear,
			QuadraticEaseIn,
			QuadraticEaseOut,
			QuadraticEaseInOut,
			CubicEaseIn,
			CubicEaseOut,
			CubicEaseInOut,
			QuarticEaseIn,
			QuarticEaseOut,
			QuarticEaseInOut,
			QuinticEaseIn,
			QuinticEaseOut,
			QuinticEaseInOut,
			SineEaseIn,
			SineEaseOut,
			SineEaseInOut
		}

		public static TinyTween.ScaleFunc GetScaleFunc(ScaleFunc scaleFunc)
		{
			switch (scaleFunc)
			{
				case ScaleFunc.QuadraticEaseIn:
					return TinyTween.ScaleFuncs.QuadraticEaseIn;
				case ScaleFunc.QuadraticEaseOut:
					return TinyTween.ScaleFuncs.QuadraticEaseOut;
				case ScaleFunc.QuadraticEaseInOut:
					return TinyTween.ScaleFuncs.QuadraticEaseInOut;
				case ScaleFunc.CubicEaseIn:
					return TinyTween.ScaleFuncs.CubicEaseIn;
				case ScaleFunc.CubicEaseOut:
					return TinyTween.ScaleFuncs.CubicEaseOut;
				case ScaleFunc.CubicEaseInOut:
					return TinyTween.ScaleFuncs.CubicEaseInOut;
				case ScaleFunc.QuarticEaseIn:
					return TinyTween.ScaleFuncs.QuarticEaseIn;
				case ScaleFunc.QuarticEaseOut:
					return TinyTween.ScaleFuncs.QuarticEaseOut;
				case ScaleFunc.QuarticEaseInOut:
					return TinyTween.ScaleFuncs.QuarticEaseInOut;
				case ScaleFunc.QuinticEaseIn:
					return TinyTween.ScaleFuncs.QuinticEaseIn;
				case ScaleFunc.QuinticEaseOut:
					return TinyTween.ScaleFuncs.QuinticEaseOut;
				case ScaleFunc.QuinticEaseInOut:
					return TinyTween.ScaleFuncs.QuinticEaseInOut;
				case ScaleFunc.SineEaseIn:
					return TinyTween.ScaleFuncs.SineEaseIn;
				case ScaleFunc.SineEaseOut:
					return TinyTween.ScaleFuncs.SineEaseOut;
				case ScaleFunc.SineEaseInOut:
					return TinyTween.ScaleFuncs.SineEaseInOut;
				default:
					return TinyTween.ScaleFuncs.Linear;
			}
		}
	}
}
