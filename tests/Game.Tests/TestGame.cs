using System;
using System.IO;
using TalreRia;
using UnityEngine;
using Xunit;

/// <summary>
/// The world the tests play in: the game-server stand-in started in process on a free port, the client's settings
/// pointed at it, and one guest signed in through the game's own auth and login calls, shared by the tests.
/// </summary>
public static class TestGame
{
	static GameServer.Server sServer;
	static bool sSignedIn;

	public static GameServer.Server Server
	{
		get
		{
			StartServer();
			return sServer;
		}
	}

	public static void StartServer()
	{
		if (sServer != null)
		{
			return;
		}
		Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N")));
		sServer = new GameServer.Server();
		int port = sServer.Start(0);
		Config.SetString("server", "http://127.0.0.1:" + port + "/game/");
		Config.SetString("platform", "http://127.0.0.1:" + port + "/platform/");
		Config.SetString("asset_server", "http://127.0.0.1:" + port + "/assets/");
		Config.SetString("launch_message_url", "http://127.0.0.1:" + port + "/assets/launch/");
		Config.SetString("asset_version_url", "http://127.0.0.1:" + port + "/assets/launch/");
	}

	/// <summary>Provisions a guest and loads its player and the game data, as the sign-in goals do; once per test run.</summary>
	public static void SignIn()
	{
		StartServer();
		if (sSignedIn)
		{
			return;
		}
		AccessToken token = null;
		NetMsg.Response failed = null;
		new AccountAuthService(Config.GetString("platform"), Config.GetString("client_id")).ProvisionGuest(t => token = t, r => failed = r);
		Pump(() => token != null || failed != null);
		Assert.True(failed == null, "guest refused: " + Describe(failed));
		AccessToken.SaveInstance(token);
		Call((ok, error) => LoginMessages.Player(ok, error));
		Call((ok, error) => GameDataMessages.Index(ok, error));
		sSignedIn = true;
	}

	/// <summary>Connects the push subscription manager, as the map does, unless it already is; true when connected here.</summary>
	public static bool ConnectPubsub(PubnubSubscriptionManager pubsub)
	{
		if (pubsub.PubnubIsConnected)
		{
			return false;
		}
		pubsub.SubscribeToProvider(details => { });
		Pump(() => pubsub.PubnubIsConnected);
		return true;
	}

	public static void Pump(Func<bool> condition, float seconds = 10f)
	{
		Assert.True(FramePump.RunUntil(condition, seconds), "timed out");
	}

	/// <summary>Sends one request and pumps frames until its reply; an error reply fails the test.</summary>
	public static NetMsg.Response Call(Action<NetMsg.CallbackDelegate, NetMsg.CallbackDelegate> send)
	{
		NetMsg.Response ok = null;
		NetMsg.Response failed = null;
		send(r => ok = r, r => failed = r);
		Pump(() => ok != null || failed != null);
		Assert.True(failed == null, "error reply: " + Describe(failed));
		return ok;
	}

	/// <summary>Sends one request that must fail, and returns the error reply.</summary>
	public static NetMsg.Response CallFailing(Action<NetMsg.CallbackDelegate, NetMsg.CallbackDelegate> send)
	{
		NetMsg.Response ok = null;
		NetMsg.Response failed = null;
		send(r => ok = r, r => failed = r);
		Pump(() => ok != null || failed != null);
		Assert.True(ok == null, "the request succeeded");
		return failed;
	}

	static string Describe(NetMsg.Response r)
	{
		return r == null || r.rawRequest == null ? "" : r.rawRequest.error + " " + r.rawRequest.text;
	}
}
