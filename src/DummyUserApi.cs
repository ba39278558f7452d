namespace Sellaren {
	/// <summary>
	/// User API implementation for non XB1 builds.
	/// </summary>
	internal class DummyUserApi {
		private User m_currentUser;

		//--------------------------------------------------------------------//
		// INSTANCE METHODS													  //
		//--------------------------------------------------------------------//
		/// <summary>
		/// Constructor.
		/// </summary>
		public DummyUserApi() {
			m_currentUser = new User (0, "GenericID", "Player");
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
		public void Init() {}

		public void Update() {}

		/// <summary>
		/// Launch the user change menu (only on XB1).
		/// </summary>
		public void ShowUserChangeMenu() {}

		public void CheckUser() {}

		public bool IsControllerPairWithCurrentUser(ulong padID) { return true;}

		public void SetUserByControllerID(ulong padID) {}

		public int usersCount {
			get {
				// Always 1, because the constructor sets m_currentUser and nothing clears it.
				return m_currentUser != null ? 1 : 0;
			}
		}

		/// <summary>
		/// Returns the gamepad id using for the current user
		/// </summary>
		/// <returns>The controller used by current user.</returns>
		public ulong GetControllerUsedByCurrentUser() {
			// Every user maps to controller 0.
			return 0;
		}
	}
}
