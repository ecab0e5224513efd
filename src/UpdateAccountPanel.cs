/*
 * A popup panel that links an email and password, or a Facebook login, to the player's account by
 * sending a UserUpdateRequest through AccountAuthService with the loaded access token. Both submit
 * paths lock the UI, and both callbacks unlock it. A reply containing "id" counts as success: the
 * panel closes, a welcome popup shows, the current user reloads and the player may be subscribed
 * to Insiders. Any other reply goes to HandleErrors. OnTokenRetrieved saves a token and signs in,
 * sending the outcome to the handler set through Builder, or to a standard error panel when none
 * was set.
 */
using TalreRia;
using Facebook.Unity;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using UnityEngine;
using UnityEngine.UI;
using AccessToken = TalreRia.AccessToken;

using TMPro;

public class UpdateAccountPanel : UIPanel
{
    public TMP_InputField emailField;
    public TMP_InputField passwordField;

    public Button submitBtn;
    public Button facebookBtn;
    public Button closeBtn;
    public Button backBtn;
    public TextMeshProUGUI versionDisplay;
    public TextMeshProUGUI facebookTitleTxt;

    public Toggle skyboundInsiderToggle;

    /// <summary>
    /// Recreated on every submit, so each request reads the current platform and client_id config
    /// values.
    /// </summary>
    AccountAuthService oauth2Client;

    /// <summary>
    /// Set only by Builder.Show. While it is null, OnSigninSuccess and OnSigninFail report through
    /// ErrorPanel instead.
    /// </summary>
    private CompletionHandler _onComplete;
    public delegate void CompletionHandler(bool success, NetMsg.Response response);

    private static UpdateAccountPanel _instance = null;
    public override UIConfig.LayerNames Layer { get { return UIConfig.LayerNames.Popup; } }
    /// <summary>
    /// Lazily instantiates the panel prefab from Resources and caches its component. Later calls
    /// return that same object until Start replaces it.
    /// </summary>
    public static UpdateAccountPanel instance { get {

            if (_instance != null) { return _instance; }

            var prefab = Resources.Load("UI/UpdateAccountPanel");
            if (prefab == null) { Debug.LogError("Cannot find UpdateAccountPanel in Resources"); }

            var obj = Instantiate(prefab, Vector3.zero, Quaternion.identity) as GameObject;
            _instance = obj.GetComponent<UpdateAccountPanel>();
            if (_instance == null) { Debug.LogError("Loading bar loaded, but UpdateAccountPanel class not found"); }

            return _instance;
		}}


    void Start()
    {
        // Keeps a single live panel. If another panel is cached, its GameObject is destroyed and
        // this one takes its place. A panel created by the instance getter is already _instance,
        // so nothing is destroyed in that case.
        if (_instance != this)
        {
            if (_instance != null)
                Destroy(_instance.gameObject);

            _instance = this;
        }
        submitBtn.onClick.AddListener(OnSubmit);
        facebookBtn.onClick.AddListener(OnFacebookSignup);
        closeBtn.onClick.AddListener(Close);
        backBtn.onClick.AddListener(Back);
        // The localized "RevisionNumber" text is a format template; the build revision fills its
        // placeholder.
        versionDisplay.text = string.Format(LanguageManager.Get("RevisionNumber"),BuildVersion.Revision);
    }

    protected override void OnEnter()
    {
        base.OnEnter();

        // Refreshes the Facebook title each time the panel is entered, so it reflects any login
        // made since the last visit.
        CheckLoggedInStatus();
    }

    public void CheckLoggedInStatus()
    {
        if (FB.IsLoggedIn)
        {
            // The Graph call is asynchronous. The title changes only when the call succeeds; on
            // error it keeps its previous text.
            FB.API("me?fields=name", HttpMethod.GET, (IGraphResult fbResult) =>
            {
                if (fbResult.Error == null)
                {
                    IDictionary<string,object> fbResultDictionary = fbResult.ResultDictionary;
                    string name = fbResultDictionary["name"].ToString();
                    facebookTitleTxt.text = LanguageManager.Get("LoggedInName", name);
                }
            }, null); 
        }
        else
        {
            facebookTitleTxt.text = LanguageManager.Get("FacebookTitle");
        }
    }

    void Back()
    {
        // Closes this popup before moving to SwitchAccountPanel, so the two are not stacked.
        Close();
        UIMgr.Instance.GotoPanel(typeof(SwitchAccountPanel));
    }

    public void OnSubmit()
    {
        // If either field is empty or no token is loaded, the method does nothing and shows no
        // message.
        if (emailField.text != string.Empty && passwordField.text != string.Empty &&
            AccessToken.IsTokenLoaded)
        {

            // Stays locked until one of the two callbacks below runs; each one unlocks first.
            UIMgr.Instance.IsUILocked = true;

            oauth2Client = new AccountAuthService(this, Config.GetString("platform"), Config.GetString("client_id"));

            NameValueCollection nvc = new NameValueCollection();

            nvc.Add("email", emailField.text);
            // The panel has one password input, so the same text fills both the password and its
            // confirmation field.
            nvc.Add("password.password1", passwordField.text);
            nvc.Add("password.password2", passwordField.text);


            UserUpdateRequest uur = new UserUpdateRequest(nvc);
            oauth2Client.PerformTokenRequest(uur, AccessToken.TokenInstance,
                data =>
                {
                    UIMgr.Instance.IsUILocked = false;

                    object userId;
                    // Only the presence of "id" marks success. Any other reply dictionary is
                    // treated as a map of field errors.
                    if(data.TryGetValue("id", out userId))
                    {
                        //New user was created!
                        Close();
                        ConfirmationPopupPanel.Build()
                            .TTitle("WelcomeToDisruptorBeam")
                            .TMessage("AlvatraAccountCreation")
                            .ConfirmText(LanguageManager.Get("Dismiss"))
                            .Show();

                        PlatformUser.LoadCurrentUser(this);

                        // Subscription runs only when the toggle is assigned and checked.
                        if (skyboundInsiderToggle != null && skyboundInsiderToggle.isOn)
                        {
                            SkyboundDelegate.SubscribeToInsiders((long)userId,emailField.text);
                        }
                    }
                    else
                    {
                        HandleErrors(data);
                    }
                },
                (response) =>
                {
                    // Failure path for the request itself, which shows a generic localized error
                    // instead of field errors.
                    UIMgr.Instance.IsUILocked = false;
                    //Handle error
                    ConfirmationPopupPanel.Build()
                    .TTitle("ErrorTitle")
                    .TMessage("ErrorText")
                    .ConfirmText(LanguageManager.Get("Dismiss"))
                    .Show();
                });
        }
    }

    public void OnFacebookSignup()
    {
        var permissions = new[] { "email", "user_friends" };
        // Success is judged by FB.IsLoggedIn after the login callback runs, not by the result
        // object.
        FB.LogInWithReadPermissions(permissions, result =>
        {
            if(FB.IsLoggedIn)
            {
                UIMgr.Instance.IsUILocked = true;
                
                oauth2Client = new AccountAuthService(this, Config.GetString("platform"), Config.GetString("client_id"));

                NameValueCollection nvc = new NameValueCollection();

                Facebook.Unity.AccessToken fbToken = Facebook.Unity.AccessToken.CurrentAccessToken;
                // These third-party fields identify the Facebook account to the account server,
                // and the client_id is also sent in the body.
                nvc.Add("thirdparty.name", "facebook");
                nvc.Add("thirdparty.uid", fbToken.UserId);
                nvc.Add("thirdparty.access_token", fbToken.TokenString);
                nvc.Add("client_id", Config.GetString("client_id"));

                UserUpdateRequest uur = new UserUpdateRequest(nvc);
                oauth2Client.PerformTokenRequest(uur, AccessToken.TokenInstance,
                    data =>
                    {
                        object userId;
                        UIMgr.Instance.IsUILocked = false;
                        if (data.TryGetValue("id", out userId))
                        {
                            //New user was created!
                            Close();
                            ConfirmationPopupPanel.Build()
                                .TTitle("WelcomeToDisruptorBeam")
                                .TMessage("AlvatraAccountCreation")
                                .ConfirmText(LanguageManager.Get("Dismiss"))
                                .Show();

                            PlatformUser.LoadCurrentUser(this);

                            if (skyboundInsiderToggle != null && skyboundInsiderToggle.isOn)
                            {
                                // No email field is used on this path, so the address is fetched
                                // from Facebook. The subscription is skipped if the call errors or
                                // returns an empty email.
                                FB.API("me?fields=email", HttpMethod.GET, (IGraphResult fbResult) =>
                                {
                                    if (fbResult.Error == null)
                                    {
                                        IDictionary<string, object> fbResultDictionary = fbResult.ResultDictionary;
                                        string email = fbResultDictionary["email"].ToString();
                                        if(!string.IsNullOrEmpty(email))
                                        {
                                            SkyboundDelegate.SubscribeToInsiders((long)userId, email);
                                        }
                                        
                                    }
                                }, null);
                            }
                        }
                        else
                        {
                            HandleErrors(data);
                        }
                    },
                    (response) =>
                    {
                        UIMgr.Instance.IsUILocked = false;
                        //Handle error
                        ConfirmationPopupPanel.Build()
                        .TTitle("ErrorTitle")
                        .TMessage("ErrorText!")
                        .ConfirmText(LanguageManager.Get("Dismiss"))
                        .Show();
                    });
            }
            else
            {
                Debug.Log(@"Facebook user was NOT signed in!");
            }
        });
    }

    //Displays errors received from the account server
    //to the user with an ErrorPanel
    private void HandleErrors(Dictionary<string,object> errors)
    {
        // Gathers errors only for the listed keys and ignores any other keys. Each value that is
        // enumerable adds one line per item. For example, {"email": ["taken"]} produces "Please
        // verify the following errors.\n - taken \n".
        string msg = "Please verify the following errors.\n";

        string[] keys = new[]
        {
            "email", "password.password1", "password.password2",
            "userName", "firstName", "lastName",
            "thirdparty.name", "thirdparty.uid", "thirdparty.access_token"
        };

        foreach (string key in keys)
        {
            if (errors.ContainsKey(key))
            {
                IEnumerable data = errors[key] as IEnumerable;

                if (data != null)
                {
                    foreach (var item in data)
                    {
                        msg += string.Format(" - {0} \n", item.ToString());

                    }
                }
            }
        }

        // The dismiss callback is empty, so the panel stays open and the player can edit the
        // fields and resubmit.
        ErrorPanel.DoStandardError("Brightleaf Studio Account", msg,
                () =>
                {
                    //Do nothing, let player try to modify post
                });
    }

    /// <summary>
    /// Saves the OAuth2 token issued by the account server
    /// and then signs the player in with it
    /// </summary>
    void OnTokenRetrieved(AccessToken token)
    {

        // The token is saved before the sign-in request starts. That request's success and failure
        // go to the two handlers below.
        AccessToken.SaveInstance(token);

        LoginMessages.Player(
            response => OnSigninSuccess(response),
            response => OnSigninFail(response));
        
    }

    void OnSigninFail(NetMsg.Response response)
    {
        UIMgr.Instance.IsUILocked = false;
        Close();

        // A handler supplied through Builder takes over reporting of the outcome; without one, the
        // standard error panel shows the response.
        if (_onComplete != null) { _onComplete.Invoke(false, response); }
        else { ErrorPanel.DoStandardErrorUnlockUI(response); }
    }

    void OnSigninSuccess(NetMsg.Response response)
    {
        UIMgr.Instance.IsUILocked = false;

        Close();

        // With no handler set, success is reported through the standard error panel, using a
        // localized confirmation message.
        if (_onComplete != null) { _onComplete.Invoke(true, response); }
        else { ErrorPanel.DoStandardError("Account Updated", LanguageManager.Get("AccountUpdatedMessage")); }
    }

    #region Builder
    public static Builder Build()
    {
        // Reuses a panel that UIMgr already tracks; otherwise it instantiates the prefab, and that
        // new panel's Start then registers it as _instance.
        var existing = UIMgr.Instance.FindPanel<UpdateAccountPanel>();
        if (existing == null)
        {
            GameObject panelObj = Instantiate(Resources.Load<GameObject>("UI/UpdateAccountPanel")) as GameObject;
            existing = panelObj.GetComponent<UpdateAccountPanel>();
        }

        return new Builder(existing);
    }

    public class Builder
    {
        private CompletionHandler _onComplete;
        private readonly UpdateAccountPanel _panel;

        public Builder(UpdateAccountPanel panel) { _panel = panel; }

        public Builder OnComplete(CompletionHandler onComplete)
        {
            _onComplete = onComplete;
            return this;
        }

        /// <summary>
        /// Copies the handler onto the panel before Open, so a later sign-in result reaches it.
        /// Showing without calling OnComplete sets the handler to null, clearing any handler left
        /// from an earlier Build.
        /// </summary>
        public void Show()
        {
            //Attach handlers
            _panel._onComplete = _onComplete;

            _panel.Open();
        }
    }
    #endregion
}
