using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text.Json.Nodes;
using GameServer;
using TalreRia;
using UnityEngine;
using UnityEngine.EventSystems;
using Wenzil.Console;
using Xunit;

/// <summary>
/// The start: the sign-in goals that the Login scene's AutoSignInPanel runs from its Start up to the game scene, the
/// in-game console's admin commands answered from the server, a guest's sign-in to an account through the switch
/// account panel, which tells its caller, a refused sign-in's error panel, whose retry runs the goals again, the launch
/// message the server stand-in serves, which waits on the error panel, the minimum version it names, which stops an
/// older client, and the game scene's bundle preload, which ends when a download fails.
/// </summary>
public class SignInTests
{
	/// <summary>
	/// What the Login scene holds for the sign-in: the panel under the UI root, and the audio singleton that the
	/// game-scene goal plays its music on.
	/// </summary>
	static List<GameObject> LoginScene()
	{
		// The game starts with no bundle manager: asset loads that earlier tests left waiting, for sprites whose
		// bundles no manifest held, go with the old one, and a finished sign-in leaves nothing loading.
		if (AssetBundleManager.exists)
		{
			Object.DestroyImmediate(AssetBundleManager.instance.gameObject);
		}
		GameObject uiRoot = new GameObject("UIRoot");
		uiRoot.AddComponent<Canvas>();
		GameObject panel = new GameObject("AutoSignInPanel");
		panel.transform.SetParent(uiRoot.transform, false);
		panel.AddComponent<AutoSignInPanel>();
		AudioGroupManager audio = new GameObject("AudioGroupManager").AddComponent<AudioGroupManager>();
		audio.mixerGroups = new AudioGroupManager.MixGroup[0];
		audio.mixBlends = new AudioGroupManager.MixBlend[0];
		audio.musicSets = new ClipSet { clips = new List<AudioClip> { null } };
		return new List<GameObject> { uiRoot, audio.gameObject };
	}

	/// <summary>The goal whose task is GameScene.LoadGame, the last one, has started.</summary>
	static bool AtGameSceneGoal()
	{
		Goal goal = GoalManager.instance.CurrentGoal;
		return goal != null && goal.Tasks[0].Action.GetType().DeclaringType == typeof(GameScene);
	}

	/// <summary>Stops the goals before the game scene replaces the tests' world, and puts back what they changed.</summary>
	static void EndSignIn(List<GameObject> scene)
	{
		GoalManager.instance.Clear();
		// A level load that the game-scene goal already asked for still goes through: it lands here, not in a later test.
		TestGame.Pump(() => !AssetBundleManager.exists || !AssetBundleManager.instance.isLoading);
		foreach (string task in new[] { "connecting_to_server", "preload_bundles" })
		{
			while (LoadingBarPanel.HasTask(task))
			{
				LoadingBarPanel.EndTask(task);
			}
		}
		AssetBundleManager.maxMsPerFrame = 10f;
		UIMgr.Instance.IsUILocked = false;
		scene.ForEach(Object.DestroyImmediate);
	}

	/// <summary>A new bundle manager, given the asset server as the sign-in goals give it, once it has read the manifest.</summary>
	static AssetBundleManager ReadyBundleManager()
	{
		if (AssetBundleManager.exists)
		{
			Object.DestroyImmediate(AssetBundleManager.instance.gameObject);
		}
		AssetBundleManager manager = AssetBundleManager.instance;
		manager.Init(new AssetConfig { assetServer = Config.GetString("asset_server"), assetBundleVersion = "1" });
		TestGame.Pump(() => manager.isReady);
		return manager;
	}

	static int Food(AccountState player)
	{
		lock (TestGame.Server.Store.Gate)
		{
			return Js.Int(player.Character, "food");
		}
	}

	[Fact]
	public void SignInGoals_FromTheSignInPanelsStart_LoadTheSavedGuestsPlayer_AndReachTheGameScene()
	{
		TestGame.SignIn();
		AccountState player = TestGame.Server.Store.Players[Account.Instance.dbid];
		int food = Food(player) + 7;
		lock (TestGame.Server.Store.Gate)
		{
			player.Character["food"] = food;
		}
		List<GameObject> scene = LoginScene();
		try
		{
			TestGame.Pump(AtGameSceneGoal, 20f);

			Assert.Equal(player.Dbid, Account.Instance.dbid);
			Assert.Equal(food, Character.Instance.Resources.GetResource(ResourceDescription.Type.Food));
		}
		finally
		{
			EndSignIn(scene);
		}
	}

	[Fact]
	public void MinimumVersionAboveTheClients_StopsTheSignInGoalsOnAnErrorPanelWithNoWayOn()
	{
		TestGame.SignIn();
		string file = Path.Combine(TestGame.Server.Store.DataDir, "launch", "minimum_version.txt");
		string met = File.ReadAllText(file);
		File.WriteAllText(file, "1.0.1\n");
		List<GameObject> scene = LoginScene();
		try
		{
			TestGame.Pump(() => GoalManager.instance.IsRunning);
			TestGame.Pump(() => !GoalManager.instance.IsRunning);
			ErrorPanel error = ErrorPanel.instance;
			scene.Add(error.gameObject);
			TestGame.Pump(() => error.isInitialized);

			Assert.True(error.Entered);
			Assert.Equal(LanguageManager.Get("ErrorBelowMinimum"), error.Title.text);
			Assert.False(error.ExitButton.gameObject.activeInHierarchy);
			Assert.False(AtGameSceneGoal());
		}
		finally
		{
			File.WriteAllText(file, met);
			EndSignIn(scene);
		}
	}

	[Fact]
	public void LaunchMessageForThisEnvironment_StopsTheSignInGoalsOnTheErrorPanel_WhoseButtonLetsThemGoOn()
	{
		TestGame.SignIn();
		string file = Path.Combine(TestGame.Server.Store.DataDir, "launch", "game-status-message.txt");
		string none = File.ReadAllText(file);
		File.WriteAllText(file, "{\"enabledEnvironments\": [\"local\"], \"message\": {\"en\": {\"title\": \"Maintenance tonight\", "
			+ "\"text\": \"The servers go down at 22:00 for one hour.\"}}}");
		List<GameObject> scene = LoginScene();
		try
		{
			TestGame.Pump(() => UIMgr.Instance.FindPanel<ErrorPanel>() != null && ErrorPanel.instance.Entered);
			ErrorPanel error = ErrorPanel.instance;
			scene.Add(error.gameObject);
			TestGame.Pump(() => error.isInitialized);
			// The goals wait on the panel.
			FramePump.RunUntil(() => false, 0.2f);
			Task check = GoalManager.instance.CurrentGoal.Tasks[1];

			Assert.Equal("Maintenance tonight", error.Title.text);
			Assert.Equal("The servers go down at 22:00 for one hour.", error.ErrorLabel.text);
			Assert.Contains("TaskCheckLaunchMessage", check.Action.GetType().Name);
			Assert.True(check.IsRunning);

			error.ExitButton.OnPointerClick(new PointerEventData(EventSystem.current));

			TestGame.Pump(AtGameSceneGoal, 20f);
		}
		finally
		{
			File.WriteAllText(file, none);
			EndSignIn(scene);
		}
	}

	[Fact]
	public void ConsoleGiveCommand_AsksTheServer_AndThePlayersFoodRisesByItsReply()
	{
		TestGame.SignIn();
		AccountState player = TestGame.Server.Store.Players[Account.Instance.dbid];
		GameObject console = new GameObject("Console");
		AlvaTraCommands commands = console.AddComponent<AlvaTraCommands>();
		commands.UI = console.AddComponent<ConsoleUI>();
		console.AddComponent<TWDCommands>();
		try
		{
			ConsoleCommandsDatabase.ClearAll();
			ConsoleCommand give;
			TestGame.Pump(() => ConsoleCommandsDatabase.TryGetCommand("GIVE", out give));
			int food = Food(player);

			Assert.Equal("Giving 500 food...", ConsoleCommandsDatabase.ExecuteCommand("give", "food", "500"));
			TestGame.Pump(() => !commands.asynchCommandInProcess);

			Assert.Equal("Request succeeded", Wenzil.Console.Console.ReadLog()[Wenzil.Console.Console.ReadLog().Count - 1]);
			Assert.Equal(food + 500, Food(player));
			Assert.Equal(food + 500, Character.Instance.Resources.GetResource(ResourceDescription.Type.Food));
		}
		finally
		{
			Object.DestroyImmediate(console);
		}
	}

	[Fact]
	public void SwitchAccountSignIn_OfAGuestIntoAnAccountWithoutAPlayer_MergesTheGuestsPlayerIntoIt_AndTellsTheCallerItSucceeded()
	{
		TestGame.SignIn();
		AccessToken shared = AccessToken.TokenInstance;
		AccountAuthService auth = new AccountAuthService(Config.GetString("platform"), Config.GetString("client_id"));
		string email = "merged" + System.Guid.NewGuid().ToString("N") + "@example.com";
		AccessToken guest = null;
		AccessToken registered = null;
		auth.ProvisionGuest(t => guest = t, r => { });
		auth.RegisterUser(email, "secret", t => registered = t, r => { });
		TestGame.Pump(() => guest != null && registered != null);
		AccessToken.SaveInstance(guest);
		TestGame.Call((ok, error) => LoginMessages.Player(ok, error));
		AccountState guestPlayer = TestGame.Server.Store.Players[Account.Instance.dbid];
		long accountDbid = TestGame.Server.Store.ByName(email).Dbid;
		// Opened as AutoSignInPanel opens it, which goes on with the sign-in once the handler says it succeeded.
		bool? signedIn = null;
		SwitchAccountPanel.Build().OnComplete((success, response) => signedIn = success).Show();
		SwitchAccountPanel panel = SwitchAccountPanel.instance;
		try
		{
			TestGame.Pump(() => panel.isInitialized);
			panel.emailField.text = email;
			panel.passwordField.text = "secret";

			panel.submitBtn.onClick.Invoke();
			TestGame.Pump(() => Account.Instance.dbid == accountDbid && !UIMgr.Instance.IsUILocked);

			Assert.Equal("Welcome", ErrorPanel.instance.Title.text);
			Assert.Null(guestPlayer.Character);
			Assert.True(signedIn);
		}
		finally
		{
			UIMgr.Instance.IsUILocked = false;
			Object.DestroyImmediate(panel.gameObject);
			Object.DestroyImmediate(ErrorPanel.instance.gameObject);
			AccessToken.SaveInstance(shared);
			TestGame.Call((ok, error) => LoginMessages.Player(ok, error));
		}
	}

	[Fact]
	public void GameScenePreload_OfABundleWhoseDownloadFails_FinishesAndEndsItsLoadingBarTask()
	{
		TestGame.SignIn();
		string name = "gone" + System.Guid.NewGuid().ToString("N");
		// The asset server builds its manifest when first asked; the next manager reads it with the bundle listed,
		// which the server then stops serving.
		ReadyBundleManager();
		JsonObject bundles;
		lock (TestGame.Server.Store.Gate)
		{
			bundles = Js.Obj(TestGame.Server.Store.Manifest, "bundles");
			bundles[name] = new JsonObject { ["hash"] = "0123456789abcdef0123456789abcdef", ["deps"] = new JsonArray() };
		}
		try
		{
			AssetBundleManager manager = ReadyBundleManager();
			lock (TestGame.Server.Store.Gate)
			{
				bundles.Remove(name);
			}
			bool preloaded = false;
			IEnumerator LoadGame() { yield return new AssetBundlePreloader().BeginPreload(new[] { name }); preloaded = true; }

			manager.StartCoroutine(LoadGame());
			TestGame.Pump(() => preloaded);

			string error;
			manager.GetLoadedAssetBundle(name, out error);
			Assert.Contains("404", error);
			Assert.False(LoadingBarPanel.HasTask("preload_bundles"));
		}
		finally
		{
			lock (TestGame.Server.Store.Gate)
			{
				bundles.Remove(name);
			}
			while (LoadingBarPanel.HasTask("preload_bundles"))
			{
				LoadingBarPanel.EndTask("preload_bundles");
			}
			// The failed load stays in progress in the manager, and goes with it.
			if (AssetBundleManager.exists)
			{
				Object.DestroyImmediate(AssetBundleManager.instance.gameObject);
			}
		}
	}

	[Fact]
	public void RefusedSignIn_ShowsTheErrorPanel_WhoseRetryRunsTheGoalsAgainToTheGameScene()
	{
		TestGame.SignIn();
		string server = Config.GetString("server");
		string platform = Config.GetString("platform");
		TcpListener closed = new TcpListener(IPAddress.Loopback, 0);
		closed.Start();
		string down = "http://127.0.0.1:" + ((IPEndPoint)closed.LocalEndpoint).Port + "/";
		closed.Stop();
		// The raids that other tests left on the shared guest refresh on in-game notification timers, and a refresh
		// refused while the server is down would put its own error, without the retry, on the same panel: they wait.
		NotificationManager timers = NotificationManager.instance;
		timers.enabled = false;
		Config.SetString("server", down + "game/");
		Config.SetString("platform", down + "platform/");
		List<GameObject> scene = LoginScene();
		try
		{
			TestGame.Pump(() => GoalManager.instance.IsRunning);
			TestGame.Pump(() => !GoalManager.instance.IsRunning);
			Config.SetString("server", server);
			Config.SetString("platform", platform);
			timers.enabled = true;
			ErrorPanel error = ErrorPanel.instance;
			scene.Add(error.gameObject);
			TestGame.Pump(() => error.isInitialized);
			Assert.True(error.Entered);
			Assert.True(error.ExitButton.gameObject.activeInHierarchy);

			error.ExitButton.OnPointerClick(new PointerEventData(EventSystem.current));

			Assert.False(error.Entered);
			Assert.True(GoalManager.instance.IsRunning);
			TestGame.Pump(AtGameSceneGoal, 20f);
		}
		finally
		{
			Config.SetString("server", server);
			Config.SetString("platform", platform);
			timers.enabled = true;
			EndSignIn(scene);
		}
	}
}
