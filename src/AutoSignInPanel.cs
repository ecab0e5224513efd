/*
 * Runs the game's startup sequence from this panel. It registers a chain of goals with the shared
 * TalreRia.GoalManager, each opening with a task that sets the loading header, and runs them while
 * a loading-bar task mirrors their progress. Each task is a coroutine that reports through Success
 * or Failed, mostly waiting afterwards until the manager stops running it. Together they check for
 * a launch message, load config, enforce a minimum client version, load, refresh or provision an
 * access token, start asset bundles, fetch the player and register purchasing, notifications, chat
 * and crash reporting. Most failures show an error panel whose callback calls InitiateGoals to
 * restart the chain.
 */
using System;
using System.Collections;
using UnityEngine;

public class AutoSignInPanel : UIPanel {
	/// <summary>
	/// Key for the loading-bar task, passed as both id and label to StartTask and reused by
	/// SetTaskProgress and EndTask, so all three calls must see the same string.
	/// </summary>
	private const string taskName = "connecting_to_server";

	/// <summary>
	/// Rebuilt by each step that talks to the account service (refresh, guest provisioning, reset),
	/// so it holds whichever client was created last.
	/// </summary>
	private TalreRia.AccountAuthService oauth2Client;
	private AssetConfig assetConfig;

	/// <summary>
	/// Category attached to every analytics event this panel sends.
	/// </summary>
	public static string ANALYTICS_CATEGORY = "enter_game";

	public override UIConfig.LayerNames Layer {
		get {
			return UIConfig.LayerNames.Panel;
		}
	}

	protected override bool ForceSortOrder {
		get {
			return false;
		}
	}

	/// <summary>
	/// Builds and starts the goal chain before navigating to this panel.
	/// </summary>
	private void Start() {
		this.InitiateGoals();

		UIMgr.Instance.GotoPanel(typeof(AutoSignInPanel));
	}

	private void InitiateGoals() {
		this.assetConfig = new AssetConfig();

		// Leftover goals are cleared only while the manager is not running, so in that case a
		// retry starts from an empty queue.
		if (!TalreRia.GoalManager.instance.IsRunning) {
			TalreRia.GoalManager.instance.Clear();
		}

		// Whole seconds since TimeUtil.epoch, rounded by Convert.ToInt32 (a span of 1000.6 s gives
		// 1001); it tags every analytics event of this run so they can be grouped.
		int startup_identifier = Convert.ToInt32(DateTime.UtcNow.Subtract(TalreRia.TimeUtil.epoch).TotalSeconds);

		LoadingBarPanel.StartTask(taskName, taskName, true, true);

		// Goal order matters because later tasks read state that earlier ones produce, such as
		// assetConfig.assetBundleVersion and the loaded access token.
		TalreRia.GoalManager.instance.AddGoalWithTasks(TaskSetHeader("Load_CheckLaunchMessage", startup_identifier), this.TaskCheckLaunchMessage);
		TalreRia.GoalManager.instance.AddGoalWithTasks(TaskSetHeader("Load_LoadConfig", startup_identifier), this.TaskLoadAssetBundleVersion, this.TaskRequestServerConfig, this.TaskFetchReferrer, this.TaskCheckMinimumVersion);
		TalreRia.GoalManager.instance.AddGoalWithTasks(TaskSetHeader("Load_LoadAccessToken", startup_identifier), this.TaskLoadAccessToken);
		TalreRia.GoalManager.instance.AddGoalWithTasks(TaskSetHeader("Load_Middle", startup_identifier), this.TaskInitAssetBundles, this.TaskRefreshToken, this.TaskCreateNewAccount);
		TalreRia.GoalManager.instance.AddGoalWithTasks(TaskSetHeader("Load_Player", startup_identifier), this.TaskRequestPlayer);
		TalreRia.GoalManager.instance.AddGoalWithTasks(TaskSetHeader("Load_NotificationsPlus", startup_identifier), this.TaskInitIAP, this.TaskRegisterNotifications, this.TaskSubscribeToGameEventsAndChat);
		TalreRia.GoalManager.instance.AddGoalWithTasks(TaskSetHeader("Load_ThirdParty", startup_identifier), this.TaskConfigure3rdPartyPlugins);
		// The last goal has no header task; GameScene.LoadGame gets this panel as its
		// MonoBehaviour plus the run identifier.
		TalreRia.GoalManager.instance.AddGoalWithTasks(TaskLoadGame(this, startup_identifier));

		// Goal progress drives the same loading-bar task, and OnFinished closes it after the end
		// event whether or not the run succeeded.
		TalreRia.GoalManager.instance.OnProgress += (progress) => { LoadingBarPanel.SetTaskProgress(taskName, progress); };
		TalreRia.GoalManager.instance.OnFinished += (success) => {
			new TalreRia.CustomEvent(this, "load: end_goal_manager")
				.Category(ANALYTICS_CATEGORY).Subcategory("goal_manager").Value(startup_identifier).Send();

			LoadingBarPanel.EndTask(taskName);
		};

		new TalreRia.CustomEvent(this, "load: begin_goal_manager")
			.Category(ANALYTICS_CATEGORY).Subcategory("goal_manager").Value(startup_identifier).Send();

		TalreRia.GoalManager.instance.Run();
	}

	// Sets the header text in the loading bar task
	private IEnumerator TaskSetHeaderInternal(string header, TalreRia.Task task, int startup_identifier) {
		// header is a localization key: LanguageManager.Get turns it into display text, while the
		// raw key goes into the analytics event name.
		LoadingBarPanel.SetHeader(LanguageManager.Get(header));
		string str = string.Format("load: Set Header {0}", header);
		new TalreRia.CustomEvent(this, str)
			.Category(ANALYTICS_CATEGORY).Subcategory("goal_manager").Value(startup_identifier).Send();
		// Succeeds at once without waiting for the manager, unlike most tasks here.
		task.Success();
		yield break;
	}

	/// <summary>
	/// Wraps the header step in a PerformTask closure that captures header and identifier, so it
	/// can be queued like the other task methods.
	/// </summary>
	private TalreRia.GoalManager.PerformTask TaskSetHeader(string header, int startup_identifier) {
		return task => TaskSetHeaderInternal(header, task, startup_identifier);
	}

	private TalreRia.GoalManager.PerformTask TaskLoadGame(MonoBehaviour mb, int startup_identifier) {
		return task => GameScene.LoadGame(task, mb, startup_identifier);
	}

	/// <summary>
	/// Starts the referrer lookup without waiting for its result; OnSigninSuccess requests the
	/// referrer again.
	/// </summary>
	private IEnumerator TaskFetchReferrer(TalreRia.Task task) {
		task.LogAudit("Fetching install referrer string.");
		ReferrerLinkService.instance.GetReferrer();
		task.Success();
		while (task.IsRunning) yield return null;
		// Reached only once the manager no longer reports the task as running; most tasks here end
		// with this wait-then-log pattern.
		task.LogAudit("Done requesting referrer.");
	}

	private IEnumerator TaskCheckLaunchMessage(TalreRia.Task task) {
		TalreRia.ServerLaunchMessageStatus serverLaunchStatus = new TalreRia.ServerLaunchMessageStatus();
		var platform = TalreRia.ServerLaunchMessageStatus.GetMessagePlatform();
		// Asks for a launch message for this device's platform first.
		yield return StartCoroutine(serverLaunchStatus.RequestMessageDataAsCoroutine(platform));
		var message = serverLaunchStatus.GetMessage();

		// try again with nil platform if we didnt find anything
		if (message == null && platform != null) {
			yield return StartCoroutine(serverLaunchStatus.RequestMessageDataAsCoroutine(null));
			message = serverLaunchStatus.GetMessage();
		}

		// Check if a valid launch message was returned
		if (message != null) {
			Debug.Log("Message Recieved");
			// The task succeeds only from the panel's callback, so loading pauses until the player
			// dismisses the message.
			ErrorPanel.DoStandardError(message.title, message.text, () => task.Success());
		} else {
			task.Success();
		}

		while (task.IsRunning) yield return null;
		task.LogAudit("Launch Message Check Complete");
	}

	private IEnumerator TaskRequestServerConfig(TalreRia.Task task) {
		string msg = "Config Variables:";
		foreach (string key in Config.GetAllValueNames()) {
			msg += "\n   " + key + " = " + Config.GetString(key);

		}

		// On success the task completes and a PerformanceManager is made to exist.
		LoginMessages.Config(
			delegate(NetMsg.Response response) // Success
			{
				task.Success();
				PerformanceManager.EnsureExists();

			},
			delegate(NetMsg.Response response) // Failure
			{
				// Acts only while the task is still running, so a failure reported after it ended
				// neither fails it again nor opens another panel; the panel's callback restarts
				// the chain.
				if (task.IsRunning) {
					task.Failed();
					ErrorPanel.DoStandardErrorUnlockUI(response, () => {this.InitiateGoals();});
				}
			});
		while (task.IsRunning) yield return null;

		task.LogAudit("Request Server Config Complete!");
	}

	private IEnumerator TaskCheckMinimumVersion(TalreRia.Task task) {
		// Skipped unless an asset version URL is configured and check_minimum_version is true,
		// which defaults to false when absent.
		if (!Config.HasKey("asset_version_url") || !Config.GetBool("check_minimum_version", false)) {
			task.Success();
			task.LogAudit("No asset version url, falling back...");
			yield break;
		}

		string baseUrl = Config.GetString("asset_version_url");
		// baseUrl is concatenated directly, so it must end with a path separator.
		string url = baseUrl + "minimum_version.txt";
		WWW request = new WWW(url);

		yield return request;

		if (!string.IsNullOrEmpty(request.error)) {
			Debug.LogWarning("Failed to load minimum version from: " + url);
			task.Failed();
			ErrorPanel.DoStandardError(LanguageManager.Get("ErrorServer"), LanguageManager.Get("ErrorServerText"), () => {this.InitiateGoals();});
			yield break;
		}

		string minimumVersionText = request.text.Trim();
		Version minimumVersion;
		
		try {
			// System.Version needs two to four dot-separated integers: "2.3" or "2.3.1" parse,
			// while "2" or "2.3-beta" throw and land in the catch.
			minimumVersion = new Version(minimumVersionText);
		} catch (Exception) {
			Debug.LogError("Could not parse minimum version: " + minimumVersionText);
			task.Failed();
			ErrorPanel.DoStandardError("Could not Parse Version", "Failed to parse Minimum Version: " + minimumVersionText, () => {this.InitiateGoals();});
			yield break;
		}

		Version currentVersion = new Version(BuildVersion.ClientVersion);

		// Components compare numerically, so a minimum of 1.10.0 beats a client at 1.9.3; an
		// absent component ranks below any given one, so a minimum of 1.2 does not block 1.2.0.
		if (minimumVersion > currentVersion) {
			task.Failed();
			task.LogAudit("client version is too low");
			// No retry callback is passed and the buttons are hidden, so a client below the
			// minimum stays on this error panel.
			ErrorPanel.DoStandardError(LanguageManager.Get("ErrorBelowMinimum"), LanguageManager.Get("ErrorBelowMinimumText", minimumVersionText, BuildVersion.ClientVersion));
			ErrorPanel.instance.HideButtons();
		} else {
			task.LogAudit("client version is valid");
			task.Success();
		}
	}

	// Load the asset bundle version from the server
	private IEnumerator TaskLoadAssetBundleVersion(TalreRia.Task task) {
		// Without the URL the version stays null and TaskInitAssetBundles takes the
		// server-provided one instead.
		if (!Config.HasKey("asset_version_url")) {
			task.Success();
			task.LogAudit("No asset version url, falling back...");
			yield break;
		}

		string baseUrl = Config.GetString("asset_version_url");
		// For a platform folder of Android and client version 1.4.2 this requests baseUrl +
		// "Android_1.4.2.txt".
		string url = baseUrl + AssetBundleManager.GetPlatformFolderForAssetBundles() + "_" + BuildVersion.ClientVersion + ".txt";
		WWW request = new WWW(url);

		yield return request;

		if (string.IsNullOrEmpty(request.error)) {
			// Trim drops surrounding whitespace such as a trailing newline in the file.
			assetConfig.assetBundleVersion = request.text.Trim();
			task.LogAudit("Got asset bundle version");
			task.Success();
		} else {
			Debug.LogWarning("Failed to load version from: " + url);
			task.Failed();
			ErrorPanel.DoStandardError(LanguageManager.Get("ErrorAssetVersion"), LanguageManager.Get("ErrorAssetVersionText"), () => {this.InitiateGoals();});
		}

	}

	private IEnumerator TaskLoadAccessToken(TalreRia.Task task) {
		// Polls once per frame until cloud initialization is reported, and only then loads the
		// stored token.
		while (!CloudOnceDelegate.IsCloudInitialized) {yield return null;}
		TalreRia.AccessToken.LoadInstance();
		task.Success();
		task.LogAudit("Access Token Load Complete!");
		while (task.IsRunning) { yield return null; }
	}

	private IEnumerator TaskInitAssetBundles(TalreRia.Task task) {
		ConfigFromServer configFromServer = ConfigFromServer.Instance;
		// A version fetched earlier in this run wins; the server config's version is used only
		// when that left it null.
		assetConfig.assetBundleVersion = assetConfig.assetBundleVersion ?? configFromServer.assetBundleVersion;
		// A locally configured asset_server overrides the one from the server config.
		assetConfig.assetServer = Config.HasKey("asset_server") ? Config.GetString("asset_server") : configFromServer.asset_server;

		AssetBundleManager.instance.Init(assetConfig);

		// Success is reported only once the asset bundle manager is ready.
		while (!AssetBundleManager.instance.isReady) { yield return null; }
		task.LogAudit("Init Asset Bundles Complete!");
		task.Success();
		while (task.IsRunning) { yield return null; }
	}

	private IEnumerator TaskRefreshToken(TalreRia.Task task) {
		// Refreshes only a loaded, expired token; a missing token is left for TaskCreateNewAccount
		// and a valid one passes straight through.
		if (TalreRia.AccessToken.IsTokenLoaded && TalreRia.AccessToken.TokenInstance.IsExpired) {
			oauth2Client = new TalreRia.AccountAuthService(this, Config.GetString("platform"), Config.GetString("client_id"));
			// The UI stays locked until the refresh answers; the failure path unlocks it through
			// OnSigninFail.
			UIMgr.Instance.IsUILocked = true;
			TalreRia.AccessToken.TokenInstance.Refresh(
				oauth2Client,
				token => {
					UIMgr.Instance.IsUILocked = false;
					TalreRia.AccessToken.SaveInstance(token);
					task.Success();
				},
				response => {
					this.OnSigninFail(response);
					task.Failed();
				}
			);
			while (task.IsRunning) { yield return null; }
			task.LogAudit("Refresh Token Complete!");
		} else {
			task.Success();
		}
		while (task.IsRunning) { yield return null; }
	}

	private IEnumerator TaskCreateNewAccount(TalreRia.Task task) {
		// Provisions a guest account only when no token could be loaded, saving the new token
		// through AccessToken.SaveInstance.
		if (!TalreRia.AccessToken.IsTokenLoaded) {
			Debug.Log("CreateNewAccount: Requesting new account");
			oauth2Client = new TalreRia.AccountAuthService(this, Config.GetString("platform"), Config.GetString("client_id"));
			UIMgr.Instance.IsUILocked = true;
			oauth2Client.ProvisionGuest(
				token => {
					UIMgr.Instance.IsUILocked = false;
					Debug.Log("CreateNewAccount: Saving Access Token");
					TalreRia.AccessToken.SaveInstance(token);
					task.Success();
				},
				response => {
					this.OnSigninFail(response);
					task.Failed();
				}
			);
			while (task.IsRunning) { yield return null; }
			task.LogAudit("Create Account Complete!");
		} else {
			Debug.Log("CreateNewAccount : Token already available!");
			task.Success();
		}
		while (task.IsRunning) { yield return null; }
	}

	private IEnumerator TaskRequestPlayer(TalreRia.Task task) {
		// Unlocked later by OnSigninSuccess once its platform config request returns, or by
		// OnSigninFail.
		UIMgr.Instance.IsUILocked = true;

		// The player request is sent only after the advertising identifier callback fires; until
		// then the task keeps waiting.
		AdvertisingIdentifierService.instance.GetIdentifier(
			advertisingIdentifier => {
				LoginMessages.Player(
					response => { // Success
						// The task succeeds before OnSigninSuccess issues its follow-up platform
						// config request.
						task.Success();
						this.OnSigninSuccess(response);
					},
					response => { // Failure
						task.Failed();
						this.OnSigninFail(response);
					}
				);
			}
		);

		while (task.IsRunning) { yield return null; }
		task.LogAudit("Request Player Data Complete!");
	}

	private IEnumerator TaskInitIAP(TalreRia.Task task) {
		PurchaseDelegate.InitPurchasableItems();
		task.Success();
		while (task.IsRunning) { yield return null; }
		task.LogAudit("IAP System initialized and is ready for purchases!");
	}

	private IEnumerator TaskRegisterNotifications(TalreRia.Task task) {
		TalreRia.NotificationManager.instance.RegisterForNotifications();
		task.Success();
		while (task.IsRunning) { yield return null; }
		task.LogAudit("Notification Registration Complete!");
	}

	private IEnumerator TaskConfigure3rdPartyPlugins(TalreRia.Task task) {
		try {
			// Reads Account.Instance and Character.Instance; any exception is swallowed, so this
			// setup cannot fail the task.
			Fabric.Crashlytics.Crashlytics.SetUserIdentifier(Account.Instance.dbid.ToString());
			Fabric.Crashlytics.Crashlytics.SetKeyValue("player_id", Account.Instance.id.ToString());
			Fabric.Crashlytics.Crashlytics.SetKeyValue("display_name", Character.Instance.displayName);
		} catch {
		}

		task.Success();
		while (task.IsRunning) { yield return null; }
		task.LogAudit("Notification Registration Complete!");
	}

	private IEnumerator TaskSubscribeToGameEventsAndChat(TalreRia.Task task) {
		TalreRia.PubnubSubscriptionManager subscriptionManager = TalreRia.PubnubSubscriptionManager.instance;
		subscriptionManager.AddErrorListener(GameNotificationChat.Notification.ProcessError);
		subscriptionManager.AddPresenceListener(GameNotificationChat.Chat.ProcessPresence);
		subscriptionManager.AddChannelStatusListener(GameNotificationChat.Chat.ProcessChannelStatus);
		subscriptionManager.AddFriendStatusListener(GameNotificationChat.Chat.ProcessFriendStatus);
		// The task succeeds only when the subscription manager reports ready, not when
		// SubscribeToProvider returns.
		subscriptionManager.AddSubscriptionReadyListener(
			owner => {
				task.LogAudit("Pubnub Subscription Ready!");
				task.Success();
			}
		);

		TalreRia.ChatManager.instance.AddChatReceivedListener(GameNotificationChat.Chat.ProcessChat);

		subscriptionManager.SubscribeToProvider(
			subscriberDetails => {
				// One game-event handler instance is shared by every channel below.
				TalreRia.GameEventMessageHandler gameEventMsgHandler = new TalreRia.GameEventMessageHandler(GameNotificationChat.Notification.ProcessReceived);

				// The player-for-realm channel gets both a chat handler and the game-event
				// handler; the global notification channel is optional and skipped when null.
				subscriptionManager.AddMessageHandlerForChannel(subscriberDetails.playerForRealmChannel, new TalreRia.ChatMessageHandler());
				subscriptionManager.AddMessageHandlerForChannel(subscriberDetails.playerForRealmChannel, gameEventMsgHandler);
				subscriptionManager.AddMessageHandlerForChannel(subscriberDetails.gameNotificationChannel, gameEventMsgHandler);
				if (subscriberDetails.gameGlobalNotificationChannel != null)
					subscriptionManager.AddMessageHandlerForChannel(subscriberDetails.gameGlobalNotificationChannel, gameEventMsgHandler);
			}
		);

		while (task.IsRunning) { yield return null; }
	}

	/// <summary>
	/// After confirmation, provisions a fresh guest token and saves it over the current one, then
	/// asks the player to restart instead of rerunning the chain.
	/// </summary>
	private void ResetAccount() {
		ErrorPanel.DoStandardError("Account Reset", "Are you sure you want to reset your account? All progress and data will be lost.",
			onConfirm: () => {
				UIMgr.Instance.IsUILocked = true;
				oauth2Client = new TalreRia.AccountAuthService(this, Config.GetString("platform"), Config.GetString("client_id"));
				oauth2Client.ProvisionGuest(
					token => {
						TalreRia.AccessToken.SaveInstance(token);
						ErrorPanel.DoStandardError("Account Reset", "Your account has been reset. Please exit and restart the app.");
						UIMgr.Instance.IsUILocked = false;
					}, this.OnSigninFail);
			},
			onCancel: () => {
				// noop
			}
		);
	}

	private void OnSigninSuccess(NetMsg.Response response) {
		// Need to regrab the client config in case the server platform changed
		NetMsg.Get("config/platform",
			platformConfigResponse => { 
				// Releases the UI lock set in TaskRequestPlayer only once the platform config has
				// arrived.
				UIMgr.Instance.IsUILocked = false;
				// Set the custom events server
				TalreRia.CustomEvent.SetServer(
					Config.GetString("platform"),
					ConfigFromServer.Instance.platform.realm.cid,
					ConfigFromServer.Instance.platform.realm.pid,
					ConfigFromServer.Instance.platform.shard,
					Account.Instance.dbid);

				// With that config in hand, the referrer, current platform user and analytics are
				// set up against the server's realm and shard.
				ReferrerLinkService.instance.GetReferrer();
				TalreRia.PlatformUser.LoadCurrentUser(this);
				TalreRia.Analytics.AnalyticsTracker.Instance.Initialize(
					Config.GetString("platform"),
					ConfigFromServer.Instance.platform.realm.cid,
					ConfigFromServer.Instance.platform.realm.pid,
					ConfigFromServer.Instance.platform.shard);
			},
			platformConfigResponse => {
				OnSigninFail(platformConfigResponse);
			});
	
		// Runs right after the request is sent, without waiting for its answer; an unassigned
		// label is skipped.
		if (DBIDnumberText != null) {
			DBIDnumberText.text = string.Format("DBID: {0}", Account.Instance.dbid.ToString());
			DBIDnumberText.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Optional label that shows the account's DBID after sign-in; public so it can be assigned on
	/// the panel.
	/// </summary>
	public TMPro.TextMeshProUGUI DBIDnumberText;

	private void OnSigninFail(NetMsg.Response response) {
		// Unlocks the UI first so the error panel can be used.
		UIMgr.Instance.IsUILocked = false;

		Debug.Log(response.rawRequest);
		Debug.Log(response.rawRequest.text);
		Debug.Log(response.rawRequest.error);

		string GenericSignInError = "Sign In";

		string GenericSignInDescText = "An error occurred during sign in. Please try again later.";

		// The first callback retries by rebuilding the goal chain; the second opens account
		// switching.
		ErrorPanel.DoStandardError(GenericSignInError, GenericSignInDescText, () => this.InitiateGoals(), () => this.SwitchAccount());
	}


	private void SwitchAccount() {
		// The switch panel's outcome is routed through the same success and failure handlers as a
		// normal sign-in.
		SwitchAccountPanel.Build()
			.OnComplete( (bool success, NetMsg.Response response) => {
				if(success) {
					OnSigninSuccess(response);
				} else {
					OnSigninFail(response);
				}
			})
			.Show();
	}
}
