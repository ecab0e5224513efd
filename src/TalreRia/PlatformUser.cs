namespace TalreRia {
	using System;
	using System.Collections.Generic;
	using UnityEngine;

	[Serializable]
	public class PlatformUser : JsonSerializable.ISerializable{
		private static PlatformUser sCurrentUser;
	
		public long _dbid; 		   //DBId -- using same name for JsonSerializer 'id'
		public string _email; 	   //Email  
		public string _screenName; //Screen Name -- using same name for JsonSerializer 'username'
		public string _firstName;  //First name
		public string _lastName;   //Last name
		public bool _isGuest = true;

		private PlatformUser()
		{
		}

        public PlatformUser(long dbid, string email, string screenName, string firstName, string lastName)
        {
            _dbid = dbid;
            _email = email;
            _screenName = screenName;
            _firstName = firstName;
            _lastName = lastName;

			_isGuest = _email == string.Format("{0}@jalvolio.com", _dbid.ToString());
        }

		public delegate void CurrentUserChangedDelegate();

		private static CurrentUserChangedDelegate currentUserChanged = null;

		/// <summary>
		/// Add a listener for when the current user changes from a change in login state
		/// </summary>
		/// <param name="listener"></param>
		public static void AddCurrentUserChangedListener(CurrentUserChangedDelegate listener) {
			// Listeners are tracked in a list as well as the delegate so Reset can unsubscribe all
			// of them.
			currentUserChangedListeners.Add (listener);
			currentUserChanged += listener;
		}

		/// <summary>
		/// Remove a listener for when the current user changes from a change in login state
		/// </summary>
		/// <param name="listener"></param>
		public static void RemoveCurrentUserChangedListener(CurrentUserChangedDelegate listener) {
			currentUserChangedListeners.Remove (listener);
			currentUserChanged -= listener;
		}

		private static void RemoveAllCurrentUserChangedListeners() {
			// Removing each listener from the delegate one by one; a listener added twice appears
			// twice in the list and is removed twice.
			for (int i = 0; i < currentUserChangedListeners.Count; i++) {
				currentUserChanged -= currentUserChangedListeners[i];
			}

			currentUserChangedListeners.Clear ();
		}

		/// <summary>
		/// Reset any stored information about the current user: this is intended for core-system use only
		/// </summary>
		public static void Reset() {
			// Clears listeners before the user, and raises no change notification.
			RemoveAllCurrentUserChangedListeners ();
			sCurrentUser = null;
		}

		/// <summary>
		/// Declared after its use in static methods but initialized with the class, so it is ready
		/// before any call.
		/// </summary>
		private static List<CurrentUserChangedDelegate> currentUserChangedListeners = new List<CurrentUserChangedDelegate>();

		/// <summary>
		/// Returns the current logged in user, null if we are logged out
		/// </summary>
		/// <value>The current user.</value>
		public static PlatformUser CurrentUser
		{
			get
			{
				return sCurrentUser;
			}
		}

		/// <summary>
		/// Returns true if the the platform service has recieved data about the currently logged in user, false if it has not been loaded yet using LoadCurrentUser
		/// </summary>
		/// <value><c>true</c> if the platform service has recieved data about the currently logged in user; otherwise, <c>false</c>.</value>
		public static bool IsCurrentUserLoaded
		{
			get
			{
				return sCurrentUser != null;
			}
		}

		/// <summary>
		/// Returns true if the platform service has recieved data about the currently logged in user and if the user is a user
		/// </summary>
		/// <value><c>true</c> if this instance is current user logged in; otherwise, <c>false</c>.</value>
		public static bool IsCurrentUserLoggedIn
		{
			get
			{
				// Guests count as loaded but not logged in.
				return IsCurrentUserLoaded && !PlatformUser.CurrentUser.IsGuest;
			}
		}
		
		
		public delegate void PlatformUserLoaded(PlatformUser platformUser);

		public static void LoadCurrentUser (MonoBehaviour o, PlatformUserLoaded success = null, NetMsg.CallbackDelegate error = null) {
			
			// Without a loaded token nothing happens and neither callback is called.
			if (AccessToken.IsTokenLoaded) {
				AccountAuthService authService = new AccountAuthService (o, Config.GetString ("platform"), Config.GetString ("client_id"));
				authService.PerformTokenRequest (new UserInfoRequest (), AccessToken.TokenInstance,
				                                 delegate(Dictionary<string, object> userData) {
					long dbid = 0;
					// A non-numeric id leaves dbid at 0 instead of failing.
					long.TryParse(userData["id"].ToString(), out dbid);

					// Throws if any of the keys is missing or null in the response.
					PlatformUser platformUser = new PlatformUser(dbid, userData["email"].ToString(), userData["username"].ToString(),  userData["firstName"].ToString(), userData["lastName"].ToString());

					// The current user is set before listeners run, so they can read CurrentUser.
					sCurrentUser = platformUser;

					if(currentUserChanged != null)
					{
						currentUserChanged();
					}

					if(success != null) {
						success(platformUser);
					}
				},
				delegate(NetMsg.Response errorResponse) {
					if(error != null) {
						error(errorResponse);
					}
				} );
			}
		}

		/// <summary>
		/// Event to be called whenever the state of PlatformUser properties change
		/// </summary>
		public event System.Action OnChanged;

		/// <summary>
		/// Returns true if the user is currently a guest with no account, or false otherwise
		/// </summary>
		/// <value><c>true</c> if this instance is guest; otherwise, <c>false</c>.</value>
		public bool IsGuest
		{
			get
			{
				return _isGuest;
			}
		}

		/// <summary>
		/// Serialize into or out of the given stream, used from ISerializable interface
		/// </summary>
		/// <param name="s">The S.</param>
		public void Serialize ( JsonSerializable.IStreamSerializer s )
		{
			s.Serialize( "id", ref _dbid );
			s.Serialize( "email", ref _email);
			s.Serialize( "username", ref _screenName);
			s.Serialize( "firstName", ref _firstName);
			s.Serialize( "lastName", ref _lastName);
			// Recomputed after reading, since the guest flag is not itself serialized.
			_isGuest = _email == string.Format("{0}@jalvolio.com", _dbid.ToString());

			// If successfully serialized User object, notify any listeners
			if( OnChanged != null )
				OnChanged();
		}
	}
}
