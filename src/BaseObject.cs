using UnityEngine;

namespace Sellaren
{
	/// <summary>
	/// Base of the game's behaviours. Unity's messages are forwarded to virtual methods so
	/// subclasses extend them with base calls, and Update drives DoUpdate.
	/// </summary>
	public class BaseObject : MonoBehaviour
	{
		private string m_fullName;

		/// <summary>
		/// The game object this behaviour lives on at runtime, kept even when code moves the
		/// component's references around.
		/// </summary>
		public GameObject runtimeBaseGameObject
		{
			get { return gameObject; }
		}

		/// <summary>
		/// Hierarchy path of the object, for log messages.
		/// </summary>
		public string fullName
		{
			get
			{
				if (m_fullName == null)
				{
					m_fullName = BuildFullName(transform);
				}
				return m_fullName;
			}
		}

		protected virtual void Awake()
		{
			m_fullName = null;
		}

		protected virtual void Start()
		{
		}

		protected virtual void OnEnable()
		{
		}

		protected virtual void OnDisable()
		{
		}

		protected virtual void OnDestroy()
		{
		}

		protected virtual void Update()
		{
			DoUpdate();
		}

		/// <summary>
		/// Per-frame work. Runs from Update, and owners may also call it directly while the object
		/// is driven by hand, such as a menu updated while the game is paused.
		/// </summary>
		public virtual void DoUpdate()
		{
		}

		public virtual void Initialize()
		{
		}

		/// <summary>
		/// Turns the object off through its game object; subclasses add their own teardown.
		/// </summary>
		protected virtual void Disable()
		{
			gameObject.SetActive(false);
		}

		/// <summary>
		/// Set-up done before Awake by a loader, in stages. Returns true once this object is ready.
		/// </summary>
		public virtual bool PreAwake(int stage)
		{
			return true;
		}

		public void SetActiveBaseObject(bool active)
		{
			if (gameObject.activeSelf != active)
			{
				gameObject.SetActive(active);
			}
		}

		private static string BuildFullName(Transform current)
		{
			string name = current.name;
			Transform parent = current.parent;
			while (parent != null)
			{
				name = parent.name + "/" + name;
				parent = parent.parent;
			}
			return name;
		}
	}
}
