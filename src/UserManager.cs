/*
 * Tracks the current user reported by DummyUserApi and raises OnUserChanged when it changes. User
 * is a read-only record of local id, global id and name. Init must run before Update to seed the
 * current user, and each Update then polls the API and compares the old and new users. The
 * remaining members pass straight through to the API.
 */
namespace Sellaren {
	public class User {
		private int m_localId;
		private string m_globalId;
		private string m_name;

		public User(int localId, string globalId, string name){
			m_localId = localId;
			m_globalId = globalId;
			m_name = name;
		}

		public int localId { get { return m_localId; } }
		public string globalId { get { return m_globalId; } }
		public string name { get { return m_name; } }
	}

	/// <summary>
	/// Manages user related events and data.
	/// </summary>
	public class UserManager: IPlatformDependent {
		private DummyUserApi m_api;
		private User m_currentUser;

		public delegate void OnUserChangeHandler(User oldUSer, User newUSer);
		public event OnUserChangeHandler OnUserChanged;

		//--------------------------------------------------------------------//
		// INSTANCE METHODS													  //
		//--------------------------------------------------------------------//
		/// <summary>
		/// Constructor.
		/// </summary>
		public UserManager() {
			// The API object exists from construction, but the current user stays null until Init
			// runs.
			m_api = new DummyUserApi();
		}

		//--------------------------------------------------------------------//
		// GETTERS / SETTERS												  //
		//--------------------------------------------------------------------//
		/// <summary>
		/// Returns the current user
		/// </summary>
		public User currentUser {
			get { return m_currentUser; }
		}

		//--------------------------------------------------------------------//
		// GENERIC METHODS													  //
		//--------------------------------------------------------------------//
		/// <summary>
		/// Launch the user change menu (only on XB1).
		/// </summary>
		public void ShowUserChangeMenu() {
			m_api.ShowUserChangeMenu();
		}

		public int usersCount {
			get {
				return m_api.usersCount;
			}
		}

		public void Init() {
			m_api.Init();
			m_currentUser = m_api.currentUser;
		}

		public void Update() {
			m_api.Update();

			User newUser = m_api.currentUser;
			// && binds tighter than ||, so this returns when both users are non-null with equal
			// global ids, or when both are the same reference, including both null. Example: old
			// null and new user with global id GenericID falls through and fires the event.
			if(m_currentUser != null && newUser != null && m_currentUser.globalId==newUser.globalId || m_currentUser == newUser) {
				return;
			}

			User userBeforeChange = m_currentUser;

			// The detailed user line is logged only in debug builds; the change line below is
			// logged in every build.
			if (UnityEngine.Debug.isDebugBuild) {
				if (newUser == null) {
					UnityEngine.Debug.Log("New NULL user!!!!");
				} else {
					UnityEngine.Debug.Log("New user: localID " + newUser.localId + ", globalID " + newUser.globalId + ", name " + newUser.name);	
				}
			}

			m_currentUser = newUser;
			UnityEngine.Debug.Log("UsersManager::Update | Users have changed " + " From: " + userBeforeChange + "\t to: " + m_currentUser);

			// Handlers get the previous user first, then the new one, and either may be null.
			if (OnUserChanged != null) {
				OnUserChanged(userBeforeChange, newUser);
			}
		}

		public void CheckUser() {
			m_api.CheckUser();
		}

		public bool IsControllerPairWithCurrentUser(ulong padID) {
			return m_api.IsControllerPairWithCurrentUser(padID);
		}

		public void SetUserByControllerID(ulong padID) {
			m_api.SetUserByControllerID(padID);
		}

		/// <summary>
		/// Returns the gamepad id using for the current user
		/// </summary>
		/// <returns>The controller used by current user.</returns>
		public ulong GetControllerUsedByCurrentUser() {
			return m_api.GetControllerUsedByCurrentUser();
		}
	}
}
