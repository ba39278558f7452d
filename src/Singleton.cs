using UnityEngine;

namespace Sellaren
{
	/// <summary>
	/// One live instance per type. The first object to wake becomes Instance; a later copy
	/// destroys itself. Instance is cleared when the live object is destroyed.
	/// </summary>
	public class Singleton<T> : BaseObject where T : BaseObject
	{
		private static T s_instance;

		public static T Instance
		{
			get
			{
				if (s_instance == null)
				{
					// Covers calls that arrive before the object's Awake has run.
					s_instance = Object.FindObjectOfType<T>();
				}
				return s_instance;
			}
		}

		public static bool HasInstance
		{
			get { return s_instance != null; }
		}

		protected override void Awake()
		{
			base.Awake();

			if (s_instance != null && s_instance != this)
			{
				Debug.LogWarning("Singleton<" + typeof(T).Name + "> already has an instance; destroying " + name);
				Destroy(this);
				return;
			}

			s_instance = this as T;
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();

			if (s_instance == this)
			{
				s_instance = null;
			}
		}
	}
}
