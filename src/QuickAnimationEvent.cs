using UnityEngine;
using Sellaren;

namespace Sellaren
{
	/// <summary>
	/// Event Handler that lerps its target object(if its used as a static event handler, 
	/// it will lerp its own gameobject) to its target transform values.
	/// Position, Rotation and Scale are part of the lerp, therefore create an empty node 
	/// with your target transform values.
	/// 
	/// Step1 : create empty gameobject as a child of your target.
	/// Step2 : place this new node where you want your target to be.
	/// 
	/// Rotation value might not be accurate on certain situation as we are using 
	/// Quaternion to calculate intregration. 
	/// To create consistent results, ensure your target node and targetObject use the same axis.
	/// </summary>
	[ExecuteInEditMode]
	public class QuickAnimationEvent : TimedEvent
	{
		[System.Serializable]
		public enum TinyTweenScaleEnum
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

		//=========================================
		//  SERIALIZE VARIABLES
		//=========================================

		[SerializeField]
		public float duration = 1.0f;

		[SerializeField]
		public TinyTweenScaleEnum tweenFunction;

		[SerializeField]
		private bool m_dontForceInitialPosition = false;

		[SerializeField]
		private bool m_overrideAnimationQueue = false;

		[HideInInspector]
		public Vector3 startPosition;

		[HideInInspector]
		public Quaternion startRotation;

		[HideInInspector]
		public Vector3 startRotationEuler;

		[HideInInspector]
		public Vector3 startScale;

		[HideInInspector]
		public Vector3 targetPosition;

		[HideInInspector]
		public Quaternion targetRotation;

		[HideInInspector]
		public Vector3 targetRotationEuler;

		[HideInInspector]
		public Vector3 targetScale;


		// start trigger
		private Collider m_triggerCollider;

		private bool m_requiresInterpolation;

		/// <summary>
		/// The tween value runs from 0 to 1 and is used as the lerp factor between start and target
		/// transforms.
		/// </summary>
		private TinyTween.FloatTween m_tweener = new TinyTween.FloatTween();

		private QuickAnimationController m_caController;

		//====================================================================
		//  PUBLIC FUNCTIONS
		//====================================================================

		public bool IsRunning()
		{
			return m_running;
		}

		public float GetCurrentProgress()
		{
			return m_tweener.CurrentValue;
		}

		public override string GetNodeID()
		{
			return "quickAnimationNode";
		}

		protected override void Awake()
		{
			base.Awake();

			// Adds a controller if none exists, so one is always present to queue plays.
			m_caController = GetQuickAnimationController();
		}

		private QuickAnimationController GetQuickAnimationController()
		{
			var controller = GetComponent<QuickAnimationController>();
			if ( controller == null )
			{
				controller = gameObject.AddComponent<QuickAnimationController>();
			}
			return controller;
		}

		protected override void Start()
		{
			base.Start();

			// Snaps to the start transform at load unless disabled, so the object does not begin
			// in its edit-time pose.
			if ( m_dontForceInitialPosition == false )
			{
				//Forces its transform onto its tweened startValue.
				UpdateInterpolation( 0.0f );
			}

			// Forces the tween to call its Update method
			m_previousDeltaTime = -1.0f;
		}

		public static TinyTween.ScaleFunc GetTweenFunction( TinyTweenScaleEnum ttse )
		{            
			switch ( ttse )
			{
			case TinyTweenScaleEnum.QuadraticEaseIn:
				return TinyTween.ScaleFuncs.QuadraticEaseIn;
			case TinyTweenScaleEnum.QuadraticEaseOut:
				return TinyTween.ScaleFuncs.QuadraticEaseOut;
			case TinyTweenScaleEnum.QuadraticEaseInOut:
				return TinyTween.ScaleFuncs.QuadraticEaseInOut;
			case TinyTweenScaleEnum.CubicEaseIn:
				return TinyTween.ScaleFuncs.CubicEaseIn;
			case TinyTweenScaleEnum.CubicEaseOut:
				return TinyTween.ScaleFuncs.CubicEaseOut;
			case TinyTweenScaleEnum.CubicEaseInOut:
				return TinyTween.ScaleFuncs.CubicEaseInOut;
			case TinyTweenScaleEnum.QuarticEaseIn:
				return TinyTween.ScaleFuncs.QuarticEaseIn;
			case TinyTweenScaleEnum.QuarticEaseOut:
				return TinyTween.ScaleFuncs.QuarticEaseOut;
			case TinyTweenScaleEnum.QuarticEaseInOut:
				return TinyTween.ScaleFuncs.QuarticEaseInOut;
			case TinyTweenScaleEnum.QuinticEaseIn:
				return TinyTween.ScaleFuncs.QuinticEaseIn;
			case TinyTweenScaleEnum.QuinticEaseOut:
				return TinyTween.ScaleFuncs.QuinticEaseOut;
			case TinyTweenScaleEnum.QuinticEaseInOut:
				return TinyTween.ScaleFuncs.QuinticEaseInOut;
			case TinyTweenScaleEnum.SineEaseIn:
				return TinyTween.ScaleFuncs.SineEaseIn;
			case TinyTweenScaleEnum.SineEaseOut:
				return TinyTween.ScaleFuncs.SineEaseOut;
			case TinyTweenScaleEnum.SineEaseInOut:
				return TinyTween.ScaleFuncs.SineEaseInOut;
			// Linear and any unknown value fall back to linear easing.
			default:
				return TinyTween.ScaleFuncs.Linear;
			}
		}

		public override void Trigger( Collider collider, GameObject sender )
		{
			if ( CanTrigger( collider ) )
			{
				RequestPlay(collider, tweenFunction );
			}
		}

		// Share this for testing
		internal void RequestPlay(Collider collider, TinyTweenScaleEnum tweenFunction, bool reverse = false)
		{
			// Inactive objects ignore play requests; the controller is never asked.
			if (gameObject == null || gameObject.activeInHierarchy == false)
			{
				return;
			}

			m_triggerCollider = collider;

			//Fallback if m_caController is still a null object reference
			if ( m_caController == null )
			{
				// Covers calls that arrive before Awake, which can happen with ExecuteInEditMode.
				m_caController = GetQuickAnimationController();
			}

			//The controller may send Play message after enqueuing it
			//from queue or for execution
			m_caController.RequestPlay(this, tweenFunction, reverse, m_overrideAnimationQueue);
		}

		public void Play(bool reverse, TinyTweenScaleEnum tweenFunction)
		{
			if (gameObject == null || gameObject.activeInHierarchy == false)
			{
				return;
			}

			// Forces the tween to call its Update method
			m_previousDeltaTime = -1.0f;

			if ( !reverse )
			{
				m_tweener.Start( 0.0f, 1.0f, duration, GetTweenFunction( tweenFunction ) );
			}
			else
			{
				//Reverse order to play animation backwards
				m_tweener.Start( 1.0f, 0.0f, duration, GetTweenFunction( tweenFunction ) );
			}

			// Interpolation is skipped when start and target are equal, so the transform is left
			// alone.
			m_requiresInterpolation = startPosition != targetPosition || startRotation != targetRotation || startScale != targetScale;

			//ensure that if we are trying to run this again, it won't automatically stop the second time we try to run
			m_running = true;
		}

		public void ForceStop()
		{
			// Forces the tween to call its Update method
			m_previousDeltaTime = -1.0f;

			// ForceComplete jumps the tween to its end value; m_running is cleared so no
			// completion handlers fire.
			m_tweener.Stop( TinyTween.StopBehavior.ForceComplete );
			m_running = false;
		}

		/// <summary>
		/// Update is called once per frame
		/// </summary>
		public override void Update()
		{
			base.Update();

			if ( m_tweener.State == TinyTween.TweenState.Running )
			{
				// Scaled time, so the animation pauses with the game.
				m_tweener.Update( Time.deltaTime );

				float delta = m_tweener.CurrentValue;

				if ( m_requiresInterpolation )
				{
					UpdateInterpolation( delta );
				}

				float time = m_tweener.CurrentTime;
				UpdateHandlers( time );
			}

			// Only forward plays reach an end value of 1 or more; a reverse play ending at 0 also
			// passes this test since its end value is 0.
			if ( m_running && m_tweener.State == TinyTween.TweenState.Stopped && m_tweener.CurrentValue >= m_tweener.EndValue )
			{
				// Handlers fire after the tween finishes, then the controller is told so it can
				// start a queued play.
				CallTriggers( m_handlersCallDelay, handlers, m_triggerCollider );
				m_running = false;

				//cleanup
				m_caController.Stop( this );
			}
		}

		public void UpdateInterpolation( float delta )
		{
			transform.localPosition = Vector3.Lerp( startPosition, targetPosition, delta );
			// Lerp between quaternions takes the short path, so rotations of more than 180 degrees
			// may not follow the authored direction.
			transform.localRotation = Quaternion.Lerp( startRotation, targetRotation, delta );
			transform.localScale = Vector3.Lerp( startScale, targetScale, delta );
		}
	}
}
