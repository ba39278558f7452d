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

		/// <summary>
		/// The values match QuickAnimationEvent's easing list one for one, so its mapping serves both.
		/// </summary>
		public static TinyTween.ScaleFunc GetScaleFunc(ScaleFunc scaleFunc)
		{
			return QuickAnimationEvent.GetTweenFunction((QuickAnimationEvent.TinyTweenScaleEnum)scaleFunc);
		}
	}
}
