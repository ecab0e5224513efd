/*
 * A popup panel where the player signs in with email and password or with Facebook, or resets to a
 * new guest session. Each path locks the UI, creates a fresh AccountAuthService and runs
 * asynchronous callbacks. On success the token is stored, the player is reloaded through
 * LoginMessages.Player, the UI is unlocked and the panel closes. Builder copies an optional
 * CompletionHandler onto the panel before opening it, and each result handler either reports to
 * that handler or shows an ErrorPanel message. The panel itself is a lazily loaded singleton;
 * Start makes the component that actually starts the registered one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using Facebook.Unity;
using TalreRia;
using MiniJSON;
using static NetMsg;
using AccessToken = TalreRia.AccessToken;

public class SwitchAccountPanel : UIPanel {
	/// <summary>
	/// Filled by the instance getter when it loads the prefab, and replaced in Start by whichever
	/// panel starts.
	/// </summary>
	private static SwitchAccountPanel _instance = null;

	public TMP_InputField emailField;
	public TMP_InputField passwordField;
	public Button submitBtn;
	public Button closeBtn;
	public Button facebookBtn;
	public Button newAccountBtn;
	public Button resetAccountBtn;
	public Button forgotPasswordBtn;
	public TextMeshProUGUI versionDisplay;
	public TextMeshProUGUI alvatraTitleTxt;
	public TextMeshProUGUI facebookTitleTxt;
	/// <summary>
	/// Replaced at the start of every sign-in, reset and merge, so the callbacks that follow use
	/// the most recently created client.
	/// </summary>
	private AccountAuthService oauth2Client;


	public override UIConfig.LayerNames Layer
	{
		get
		{
			return UIConfig.LayerNames.Popup;
		}
	}

	public static SwitchAccountPanel instance
	{
		get
		{
			if (SwitchAccountPanel._instance != null)
			{
				return SwitchAccountPanel._instance;
			}
			// The prefab is only loaded on first access; after that the cached component is
			// returned.
			UnityEngine.Object @object = Resources.Load("UI/SwitchAccountPanel");
			if (@object == null)
			{
				Debug.LogError("Cannot find SwitchAccountPanel in Resources");
			}
			GameObject gameObject = UnityEngine.Object.Instantiate(@object, Vector3.zero, Quaternion.identity) as GameObject;
			SwitchAccountPanel._instance = gameObject.GetComponent<SwitchAccountPanel>();
			if (SwitchAccountPanel._instance == null)
			{
				Debug.LogError("Loading bar loaded, but SwitchAccountPanel class not found");
			}
			return SwitchAccountPanel._instance;
		}
	}
	private void Start()
	{
		// Start can run on a panel that the getter did not create, so the previously registered
		// panel's object is destroyed and only one stays registered.
		if (SwitchAccountPanel._instance != this)
		{
			if (SwitchAccountPanel._instance != null)
			{
				UnityEngine.Object.Destroy(SwitchAccountPanel._instance.gameObject);
			}
			SwitchAccountPanel._instance = this;
		}

		submitBtn.onClick.AddListener(OnSubmit);

		// With an existing Facebook session the SDK login dialog is skipped and the token is
		// exchanged at once; otherwise OnFacebookAuth continues once the SDK login finishes.
		facebookBtn.onClick.AddListener(() => {
            if(FB.IsLoggedIn) {
                LoginWithFacebook();
            } else {
    			string[] readPermissions = { "email", "user_friends" };
    			FB.LogInWithReadPermissions(readPermissions, OnFacebookAuth);
            }
		});
		resetAccountBtn.onClick.AddListener(OnResetAccount);
		forgotPasswordBtn.onClick.AddListener(() => {
			// The URL is formed by appending "auth/reset" directly to the configured platform
			// value, so that value must end with a slash for the path to join correctly.
			string forgotUri = string.Format("{0}auth/reset", Config.GetString("platform"));
			Application.OpenURL(forgotUri);
		});
		closeBtn.onClick.AddListener(Close);

		versionDisplay.text = string.Format("Revision {0}", BuildVersion.Revision);
	}

	/// <summary>
	/// The Facebook name arrives asynchronously and is only written when the Graph call returns no
	/// error; on error the title keeps its previous text.
	/// </summary>
	public void CheckLoggedInStatus()
    {
        if (FB.IsLoggedIn) {
            FB.API("me?fields=name", HttpMethod.GET, (IGraphResult fbResult) => {
                if (fbResult.Error == null)
                {
                    IDictionary<string, object> objects = fbResult.ResultDictionary;
                	string facebookName = objects["name"].ToString();
    				facebookTitleTxt.text = LanguageManager.Get("LoggedInName", facebookName);
                }
            }, null);
        } else {
			facebookTitleTxt.text = LanguageManager.Get("FacebookTitle");
        }

		if (PlatformUser.IsCurrentUserLoggedIn) {
			alvatraTitleTxt.text = LanguageManager.Get("LoggedInName", PlatformUser.CurrentUser._email);
			newAccountBtn.gameObject.SetActive(false);
		} else {
			alvatraTitleTxt.text = LanguageManager.Get("LoginTitle");
			newAccountBtn.gameObject.SetActive(true);
			// Removing the listener before adding it stops repeated opens from stacking duplicate
			// OnNewAccount listeners on the button.
			newAccountBtn.onClick.RemoveListener(OnNewAccount);
			newAccountBtn.onClick.AddListener(OnNewAccount);
		}
	}
	public void OnNewAccount()
	{
		Close();
		UIMgr.Instance.GotoPanel(typeof(UpdateAccountPanel));
	}
	/*
	 * Requests confirmation for account reset. Will actually reset when user selects
	 * confirm button.
	 */
	public void OnResetAccount()
	{
		ConfirmationPopupPanel.Build()
			.TTitle("AccountReset")
			.TMessage("AccountResetMessage")
			.ConfirmText(LanguageManager.Get("ResetAccount"))
			.OnConfirm(DoResetAccount)
			.Show();
	}

    protected override void OnEnter()
    {
        base.OnEnter();
        // Status is rechecked on every enter, not only in Start, so the titles reflect logins that
        // happened while the panel was closed.
        CheckLoggedInStatus();
    }
	/*
	 * Actual reset of the account, takes the existing token and uses it to retrieve
	 * all new access tokens and a new guest session.
	 */
	private void DoResetAccount()
	{
		oauth2Client = new AccountAuthService(this,
			Config.GetString("platform"),
			Config.GetString("client_id"));

		// This lock is released through OnSigninSuccess or OnSigninFail after OnTokenRetrieved, or
		// through OnGuestSigninFail if provisioning fails.
		UIMgr.Instance.IsUILocked = true;
		oauth2Client.ProvisionGuest(OnTokenRetrieved, OnGuestSigninFail);

		// The reset_account event is sent as soon as the guest request starts, without waiting for
		// its result.
		new CustomEvent(this, "reset_account")
			.Send();
	}
    public void OnFacebookAuth(ILoginResult result)
    {
		Debug.Log("OnFacebookAuth: Callback executing!");
		if(FB.IsLoggedIn)
        {
			LoginWithFacebook();
		} else {
			Debug.Log("Facebook user was NOT signed in!");
		}
	}
	public void LoginWithFacebook()
    {
 		if(FB.IsLoggedIn)
        {
        	UIMgr.Instance.IsUILocked = true;
            oauth2Client = new AccountAuthService(this,
    			Config.GetString("platform"),
    			Config.GetString("client_id"));
             // The Facebook SDK token type is named in full because AccessToken in this file
             // refers to TalreRia.AccessToken through the using alias.
             Facebook.Unity.AccessToken aToken = Facebook.Unity.AccessToken.CurrentAccessToken;
        	Debug.Log(string.Format("LoginWithFacebook: User Logged in -> fbUserId={0},fbPerms={1}",aToken.UserId,aToken.Permissions.ToString()));
        	// On success the flow goes through OnPreSignIn, like the email path, so a stored guest
        	// session can be merged into the Facebook-linked account.
        	oauth2Client.LoginThirdParty("facebook",
        		aToken.TokenString,
                aToken.UserId,
        		OnPreSignIn, OnFacebookSigninFail);
        } else {
        	Debug.Log("Facebook user is NOT signed in!");
        }

    }
	/*
	 * Submitting the email/password fields.
	 */
    public void OnSubmit()
	{
		UIMgr.Instance.IsUILocked = true;
		oauth2Client = new AccountAuthService(this,
			Config.GetString("platform"),
			Config.GetString("client_id"));
		// The field text is passed exactly as typed; empty values are not checked here.
		oauth2Client.LoginUser(emailField.text, passwordField.text, OnPreSignIn, OnSigninFail);
	}

    /// <summary>
    /// When a token is already stored, its user info decides the outcome. If the stored email
    /// equals an address built from the local dbid and a fixed domain, PerformMerge runs with the
    /// stored token as the guest token. In every other case (another email, no email or no stored
    /// token), the new token goes straight to OnTokenRetrieved. For example, dbid 42 matches only
    /// the stored email "42@" followed by that domain.
    /// </summary>
    private void OnPreSignIn(AccessToken token)
    {
        if (AccessToken.IsTokenLoaded)
        {
            // The lookup uses the stored token, not the new one, so it describes the account
            // currently saved on the device.
            oauth2Client.PerformTokenRequest(new UserInfoRequest(), AccessToken.TokenInstance, delegate(Dictionary<string, object> userData) {
                if (userData.ContainsKey("email"))
                {
                    string email = userData["email"].ToString();
                    long dbid = Account.Instance.dbid;
                    if (email == string.Format("{0}@jalvolio.com", dbid.ToString()))
                    {
                        PerformMerge(AccessToken.TokenInstance, token);
                    }
                    else
                    {
                        this.OnTokenRetrieved(token);
                    }
                }
                else
                {
                    this.OnTokenRetrieved(token);
                }
            }, OnPlatformRequestFail);
        }
        else
        {
            this.OnTokenRetrieved(token);
        }
    }
    /// <summary>
    /// The new account's id is looked up, and the server is asked whether a player already exists
    /// for it. If one does, the user must confirm before OnTokenRetrieved switches to that player.
    /// If none does, MergeAccount is called with the new token and OnMergeSuccessful finishes the
    /// switch.
    /// </summary>
    private void PerformMerge(AccessToken guestToken, AccessToken dbidToken)
    {
    	oauth2Client = new AccountAuthService(this,
			Config.GetString("platform"),
			Config.GetString("client_id"));
        oauth2Client.PerformTokenRequest(new UserInfoRequest(), dbidToken, delegate(Dictionary<string, object> userData) {
            if (userData.ContainsKey("id"))
            {
                // Convert.ToInt64 accepts the id whether the JSON parser produced an integer, a
                // floating value or a numeric string.
                long dbid = Convert.ToInt64(userData["id"]);

                LoginMessages.CheckPlayerExists(dbid, delegate(NetMsg.Response existSuccess) {

                    Dictionary<string, object> existResponse = Json.Deserialize(existSuccess.rawRequest.text) as Dictionary<string, object>;
                    if (existResponse.ContainsKey("player_exists"))
                    {
                        bool dbExists = Convert.ToBoolean(existResponse["player_exists"]);
                        if (dbExists)
                        {
                            // The lock is lifted while the choice is shown. Confirming locks the
                            // UI again and switches accounts; dismissing leaves the stored token
                            // unchanged, because nothing in this path has saved the new one.
                            UIMgr.Instance.IsUILocked = false;
                            ConfirmationPopupPanel.Build()
                                .Title("Disruptor Beam Account")
                                .Message("We've detected an existing The Walking Dead: March To War game in this account. Would you like to continue, or cancel and remain in the current game?")
                                .ConfirmText("Continue")
                                .OnConfirm(delegate {
                                        UIMgr.Instance.IsUILocked = true;
                                        OnTokenRetrieved(dbidToken);
                                }).Show();
                        }
                        else
                        {
                            // Only a response whose "success" value is true proceeds. A false
                            // value or a missing key both unlock the UI and show a dismiss-only
                            // error.
                            LoginMessages.MergeAccount(dbidToken.Token, delegate(NetMsg.Response mergeSuccess) {
                                Dictionary<string, object> mergeResponse = Json.Deserialize(mergeSuccess.rawRequest.text) as Dictionary<string, object>;
                                if (mergeResponse.ContainsKey("success"))
                                {
                                    bool success = Convert.ToBoolean(mergeResponse["success"]);
                                    if (success)
                                    {
                                        // userData is the new account's info captured by the outer
                                        // callback, and it is expected to contain "username".
                                        this.OnMergeSuccessful(dbidToken, dbid, userData["username"].ToString());
                                    }
                                    else
                                    {
                                        UIMgr.Instance.IsUILocked = false;
                                        ConfirmationPopupPanel.Build()
                                            .Title("Disruptor Beam Account")
                                            .Message("Un unknown error occurred. Please try again later.")
                                            .ConfirmText("Dismiss")
                                            .Show();
                                    }
                                }
                                else
                                {
                                    UIMgr.Instance.IsUILocked = false;
                                    ConfirmationPopupPanel.Build()
                                        .Title("Disruptor Beam Account")
                                        .Message("An unknown error occurred. Please try again later.")
                                        .ConfirmText("Dismiss")
                                        .Show();
                                }
                            }, delegate(NetMsg.Response mergeError) {
                                this.OnSigninFail(mergeError);
                            });
                        }
                    }
                }, delegate(NetMsg.Response existError) {
                    this.OnSigninFail(existError);
                });
            }
            else
            {
                UIMgr.Instance.IsUILocked = false;
            }
        }, delegate(NetMsg.Response userError) {
            this.OnSigninFail(userError);
        });
    }
    /// <summary>
    /// Saves the merged account's token and reloads the player before closing with a welcome
    /// message, and tells a completion handler set through Builder that the sign-in succeeded.
    /// </summary>
    private void OnMergeSuccessful(AccessToken token, long dbid, string userName)
    {
        AccessToken.SaveInstance(token);
        // Failures are routed to OnSigninFail. On success the welcome message is shown even when a
        // completion handler is set, unlike OnSigninSuccess, which uses either the handler or a
        // message.
        LoginMessages.Player(delegate(NetMsg.Response response) {
            UIMgr.Instance.IsUILocked = false;
            this.Close();
            ErrorPanel.DoStandardError("Welcome", string.Format("Welcome {0}! You are now signed in to The Walking Dead: March To War.", userName), null, null);
            if (_onComplete != null)
            {
                _onComplete(true, response);
            }
        }, this.OnSigninFail);
    }
    /*
     * Handler for the Login Success state.
     */
    private void OnTokenRetrieved(AccessToken token)
    {
        // The token is stored before the player load, so it stays stored even if that load then
        // fails through OnSigninFail.
        AccessToken.SaveInstance(token);
        LoginMessages.Player(OnSigninSuccess, OnSigninFail);
    }
    /// <summary>
    /// Reached when the user-info lookup for the stored token fails. The panel closes and either
    /// the handler is called or a generic error is shown.
    /// </summary>
    private void OnPlatformRequestFail(NetMsg.Response response)
    {
        UIMgr.Instance.IsUILocked = false;
        Close();
        if (_onComplete != null)
		{
			_onComplete(false, response);
		} else {
			ErrorPanel.DoStandardError("Error", "An unknown error occurred, please try again later.");
		}
    }

    private void OnGuestSigninFail(NetMsg.Response response)
	{
		UIMgr.Instance.IsUILocked = false;
		Close();
		if (_onComplete != null)
		{
			_onComplete(false, response);
		} else {
			ErrorPanel.DoStandardError("Account Reset", "An error occurred while resetting the account. Please try again later.");
		}
	}
	private void OnFacebookSigninFail(NetMsg.Response response)
	{
		UIMgr.Instance.IsUILocked = false;
		Close();
		if (_onComplete != null)
		{
			_onComplete(false, response);
		} else {
			Debug.Log(string.Format("OnFacebookSigninFail: response={0}",response.rawRequest.text));
			ErrorPanel.DoStandardError("Facebook", "An error occurred while signing you in with Facebook. Please try again later.");
		}
	}
	/// <summary>
	/// This handler also receives failures from the existence check, the merge, the user-info
	/// lookup in PerformMerge and the player load, so the credentials message appears for those
	/// too. Unlike the other failure handlers, it closes the panel only when a completion handler
	/// is set.
	/// </summary>
	private void OnSigninFail(NetMsg.Response response)
	{
		UIMgr.Instance.IsUILocked = false;

		if (_onComplete != null)
		{
			_onComplete(false, response);
			Close();
		} else {
			ErrorPanel.DoStandardError("Invalid Credentials", "Unable to sign in. Please check your email or password and try again.");
		}
	}
	/*
	 * Handler for the Login Success state.
	 */
	private void OnSigninSuccess(NetMsg.Response response)
	{
		UIMgr.Instance.IsUILocked = false;
		Close();
		if (_onComplete != null)
		{
			_onComplete(true, response);
		} else {
			// Without a completion handler, the user is told to restart the application for the
			// switch to take effect.
			ErrorPanel.DoStandardError("Account Switched", "Your account has been changed, please quit the application and restart.");
		}
	}

	/// <summary>
	/// success is true only when reached from OnSigninSuccess or OnMergeSuccessful.
	/// </summary>
	public delegate void CompletionHandler(bool success, NetMsg.Response response);

	/// <summary>
	/// Copied from the Builder in Show. Nothing in this class clears it when the panel closes.
	/// </summary>
	private CompletionHandler _onComplete;

	/* Launches a new SwitchAccountPanel and sets the given handlers for completion events.
	 *
	 * Example usage;
	 *
	 * SwitchAccountPanel.Build()
	 *    .OnComplete(delegate (bool success, NetMsg.Response response) 
	 *    {
	 *        Debug.Log("Login status=" + success);
	 *    }).Show();
	 */
	public static Builder Build()
	{
		// Going through the instance getter means the prefab is loaded if no panel exists yet.
		SwitchAccountPanel switchAccount = instance;
		return new Builder(switchAccount);
	}

	public class Builder
	{
		/// <summary>
		/// Kept here until Show, so the panel is unaffected if Show is never called.
		/// </summary>
		private CompletionHandler _onComplete;
		private readonly SwitchAccountPanel _panel;

		public Builder(SwitchAccountPanel panel)
		{
			_panel = panel;
		}

		public Builder OnComplete(CompletionHandler onComplete)
		{
			_onComplete = onComplete;

			return this;
		}

		public void Show()
		{
			// Assigned before Open so that OnEnter and later callbacks see it; a Builder without
			// OnComplete sets null and clears any handler left by an earlier Show.
			_panel._onComplete = _onComplete;

			_panel.Open();
		}
	}
}
