/*
 * Signs in once per test, then drives the client's network message wrappers against
 * TestGame.Server and checks what the replies leave in Character.Instance and Account.Instance.
 * Most tests first seed server state through admin routes, then make one call inside
 * TestGame.Call, then assert on the client's merged copy. TestGame.CallFailing collects replies
 * that reach the error callback instead. Several tests change shared state: the access token, the
 * server config string, the store's Misdirect field, account entitlements and the push manager
 * singleton. They put it back in a finally block, so the next test starts from the signed-in
 * state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GameNotificationChat;
using Mailbox;
using ServerData;
using ServerData.Buildings;
using ServerData.Map.Characters;
using ServerData.Map.Nodes;
using ServerData.Map.RaidingParties;
using ServerData.Power;
using TalreRia;
using TalreRia.Net;
using UnityEngine;
using Xunit;

/// <summary>
/// The network layer against the server stand-in: sign-in (a guest, its token refreshed, the player loaded), one
/// request of each *Messages group seen through the client's own merge of the reply's roots, error replies reaching
/// the error callback with the server's message, and the rules NetMsg rests on (the 421 redirect of the player
/// call, SendAndGetLast, array and dictionary parameters, the entitlement refresh a push asks for), and the push
/// subscription manager's operation queue, kept in order by a channel status reply and an unreadable private history.
/// </summary>
public class NetworkTests
{
	/// <summary>
	/// xUnit makes a new instance of the class for every test method, so each test starts by
	/// signing in again.
	/// </summary>
	public NetworkTests()
	{
		TestGame.SignIn();
	}

	/// <summary>
	/// Sends a GET to the named admin route, with keyValues given as alternating keys and values,
	/// and goes through TestGame.Call so the reply is in before the test goes on.
	/// </summary>
	static void AdminGet(string action, params string[] keyValues)
	{
		TestGame.Call((ok, error) => NetMsg.Get("admin/" + action, ok, error, keyValues));
	}

	/// <summary>
	/// Same as AdminGet but as a POST, for the objective routes that the test sends that way.
	/// </summary>
	static void AdminPost(string action, params string[] keyValues)
	{
		TestGame.Call((ok, error) => NetMsg.Post("admin/" + action, ok, error, keyValues));
	}

	/// <summary>
	/// Reads the client's count from Character.Instance, not the server's, so it reflects only what
	/// replies have already merged.
	/// </summary>
	static int Resource(ResourceDescription.Type type)
	{
		return Character.Instance.GetResource(type);
	}

	[Fact]
	public void SignIn_AGuestsTokenIsRefreshed_AndThePlayerCallFillsCharacterAndAccount()
	{
		AccessToken signedIn = AccessToken.TokenInstance;
		AccessToken refreshed = null;
		NetMsg.Response failed = null;
		// Refresh reports through one of two callbacks, and the pump below stops at whichever
		// fires first; a failure leaves refreshed null, which the next assertion catches.
		signedIn.Refresh(new AccountAuthService(Config.GetString("platform"), Config.GetString("client_id")), t => refreshed = t, r => failed = r);
		TestGame.Pump(() => refreshed != null || failed != null);
		Assert.Null(failed);
		// The refresh has to return a new access token and a new refresh token, not hand back the
		// signed-in pair.
		Assert.NotEqual(signedIn.Token, refreshed.Token);
		Assert.NotEqual(signedIn.RefreshToken, refreshed.RefreshToken);
		Assert.False(refreshed.IsExpired);
		// Saving makes the refreshed token the instance that later requests, including the player
		// call below, carry.
		AccessToken.SaveInstance(refreshed);

		TestGame.Call((ok, error) => LoginMessages.Player(ok, error));

		// The account dbid and the character id come from the same player reply, so they must
		// match.
		Assert.True(Account.Instance.dbid > 0);
		Assert.Equal(Account.Instance.dbid, Character.Instance.id);
		Assert.NotEmpty(Character.Instance.BuildingManager.Buildings);
		Assert.NotEmpty(Character.Instance.survivors);
		Assert.NotEmpty(Account.Instance.mailbox.categories);
		Assert.NotEmpty(Account.Instance.offers.stores);
	}

	[Fact]
	public void Buildings_AnImmediateUpgradeRaisesTheLevelAndTakesTheAmmoItsInstantButtonShows()
	{
		IBuilding rv = Character.Instance.BuildingManager.GetBuilding("rv");
		// Level 1 is forced first so the expected result is level 2, whatever earlier tests did to
		// the rv.
		AdminGet("set_building_level", "id", rv.Id().ToString(), "level", "1");
		// The upgrade panel's instant price, from the game data: the time's speedup premium and the resources in ammo.
		ITimedActionStarter upgrade = Character.Instance.builders[0].MakeProducer(rv);
		// ProductionCosts fills the list through the ref argument, so it starts null.
		IList<ServerData.Commerce.ICommerceCost> costs = null;
		upgrade.ProductionCosts(ref costs);
		// The instant price adds the premium for skipping the whole production time to every
		// resource cost converted to premium; for example, a time premium of 5 and converted
		// resources of 12 give 17.
		int price = TimerFormulae.premium_cost_for_speedup(upgrade.ProductionTime()) + ServerData.Commerce.CommerceConversionUtility.CalculateTotalPremiumConversionCost(costs);
		// Gives exactly the computed price on top of what is held, so the upgrade is affordable
		// and its cost can be checked as a difference.
		AdminGet("give", "symbol", "ammo", "amount", price.ToString());
		int ammo = Resource(ResourceDescription.Type.Ammo);
		int salvage = Resource(ResourceDescription.Type.Salvage);

		// The true argument asks for the immediate upgrade this test is about, paid for in ammo.
		TestGame.Call((ok, error) => BuildingMessages.UpgradeBuilding(rv.Id(), true, false, ok, error));

		Assert.Equal(2, Character.Instance.BuildingManager.GetBuilding(rv.Id()).Level());
		Assert.Equal(ammo - price, Resource(ResourceDescription.Type.Ammo));
		// Unchanged salvage shows the resource part of the cost was charged in ammo too.
		Assert.Equal(salvage, Resource(ResourceDescription.Type.Salvage));
	}

	[Fact]
	public void Survivors_RecruitsOfTheAskedClassesAreFound_AndOneJoins()
	{
		// Tier 1's recruit cooldown and count are reset so the search does not depend on earlier
		// tests.
		AdminGet("set_recruit_cooldown", "tier", "1", "seconds", "0");
		AdminGet("set_recruit_count", "tier", "1", "amount", "0");
		AdminGet("give", "symbol", "food", "amount", "50");

		// TestGame.Call returns the reply, and the recruit list is read from it with
		// DeserializeInto.
		NetMsg.Response found = TestGame.Call((ok, error) => SurvivorMessages.FindRecruits(1, new[] { SurvivorBase.Class.Sniper }, ok, error));
		RecruitResponse offered = new RecruitResponse();
		found.DeserializeInto(offered);
		Assert.NotEmpty(offered.recruits);
		// Every offered recruit must be of the one class asked for, Sniper.
		Assert.All(offered.recruits, recruit => Assert.Equal(SurvivorBase.Class.Sniper, recruit.Clazz()));

		Survivor chosen = offered.recruits[0];
		int count = Character.Instance.survivors.Count;
		bool sent = false;
		// Acquire returns whether it sent a request; the lambda stores that so the test can check
		// it.
		TestGame.Call((ok, error) => sent = chosen.Acquire(1, ok, error));
		Assert.True(sent);
		Assert.Equal(count + 1, Character.Instance.survivors.Count);

		SurvivorBase joined = Character.Instance.FindSurvivor(chosen.id);
		// Deleting the survivor that joined puts the survivor count back for the tests that
		// follow.
		TestGame.Call((ok, error) => ((Survivor)joined).Delete(ok, error));
		Assert.Null(Character.Instance.FindSurvivor(chosen.id));
	}

	[Fact]
	public void Hospital_AnUnhurtSurvivorIsNotWounded_AndAHurtOneIsTreatedForTheTimeTheHospitalPlans()
	{
		Hospital hospital = Character.Instance.BuildingManager.Hospital();
		// Picks the first unassigned survivor, so the test does not take one out of another job.
		Survivor survivor = Character.Instance.survivors.OfType<Survivor>().First(s => s.status == SurvivorBase.Status.unassigned);
		Assert.False(survivor.Wounded);

		AdminGet("apply_damage", "id", survivor.id.ToString(), "amount", "30");
		AdminGet("give", "symbol", "salvage", "amount", "100");
		// The admin reply has already been merged, so the client's survivor shows as wounded.
		Assert.True(survivor.Wounded);
		WellnessCenter.WellnessPlan plan = hospital.PlanFor(survivor);
		// The plan's amount equals the damage applied above, 30.
		Assert.Equal(30, plan.Amount);
		TestGame.Call((ok, error) => hospital.Produce(survivor, false, ok, error));
		// The hospital timer must run for the first time entry of the plan computed before
		// treatment started.
		Assert.Equal(plan.Time[0].Amount, hospital.GetTimer().originalDuration);

		// Ejecting and healing everyone leave the hospital free and the survivor unhurt for other
		// tests.
		TestGame.Call((ok, error) => hospital.Eject(ok, error));
		AdminGet("heal_all_survivors");
		Assert.False(survivor.Wounded);
	}

	[Fact]
	public void Items_AnItemBoughtInTheStoreForAmmoReachesTheInventory()
	{
		AdminGet("give", "symbol", "ammo", "amount", "20");
		// Loading the description puts speedup_1h into ItemArchetypeCache, which FindArchetype
		// reads on the next line.
		TestGame.Call((ok, error) => ItemMessages.Description(new[] { "speedup_1h" }, ok, error));
		ItemArchetype speedup = ItemArchetypeCache.Instance.FindArchetype("speedup_1h");
		Listing listing = speedup.DirectPurchaseListing();
		Assert.NotNull(listing);
		int held = Character.Instance.GetItemQuantity(speedup);
		int ammo = Resource(ResourceDescription.Type.Ammo);

		TestGame.Call((ok, error) => CommerceMessages.BuyOfferInGame(listing.symbol, listing.offers[0].symbol, ok, error));

		Assert.Equal(held + 1, Character.Instance.GetItemQuantity(speedup));
		// Only the first offer is bought, so exactly its price in ammo is taken.
		Assert.Equal(ammo - listing.offers[0].price.amount, Resource(ResourceDescription.Type.Ammo));
	}

	[Fact]
	public void Mail_ANewMailIsListed_MarkedAsRead_AndItsAttachmentAccepted()
	{
		// Built with the fluent builder because the items go as a dictionary parameter, food 7 and
		// speedup_1h 2.
		TestGame.Call((ok, error) => NetMsg.Get("admin/give_by_mail")
			.DictionaryParam("items", new Dictionary<string, string> { { "food", "7" }, { "speedup_1h", "2" } })
			.OnSuccess(ok).OnError(error).Send());
		Category messages = Account.Instance.mailbox.CategoryForStore("GAME.MESSAGE");

		TestGame.Call((ok, error) => MailboxMessages.ListWithBody("received", messages.store, 0, 15, ok, error));
		// The highest msgId is taken as the newest mail, the one this delivery just made.
		MessageDetails mail = messages.messages.OrderBy(m => m.msgId).Last();
		Assert.Equal("A delivery", mail.subject);
		Assert.True(mail.IsUnread);
		// Attachments keep the order they were given in, so each is compared as "symbol quantity".
		Assert.Equal(new[] { "food 7", "speedup_1h 2" }, Array.ConvertAll(mail.attachments, a => a.spec.symbol + " " + a.spec.quantity));

		TestGame.Call((ok, error) => MailboxMessages.MarkAsRead(messages.id, mail.msgId, null, ok, error));
		Assert.True(mail.IsRead);

		int food = Resource(ResourceDescription.Type.Food);
		Attachment attachment = mail.attachments[0];
		// The attachment id is held as a string and is parsed to the long that AcceptAttachment
		// takes.
		TestGame.Call((ok, error) => MailboxMessages.AcceptAttachment(mail.msgId, long.Parse(attachment.id), ok, error));
		Assert.Equal(food + 7, Resource(ResourceDescription.Type.Food));
		Assert.Equal("Accepted", mail.attachments[0].state);
		// Accepting the first attachment leaves the second one untouched.
		Assert.Equal("New", mail.attachments[1].state);
	}

	[Fact]
	public void Guild_ACreatedGuildIsTheAccountsWithItsCreatorLeading()
	{
		// Eight hex characters of a new GUID give a name that no earlier run has used.
		string name = "Net " + Guid.NewGuid().ToString("N").Substring(0, 8);

		// The tag is the three characters after the four-character "Net " prefix; for "Net
		// 1a2b3c4d" it is "1a2".
		TestGame.Call((ok, error) => GuildMessages.CreateGuild(name, "A test guild", "badge1", "OPEN", name.Substring(4, 3), ok, error));

		Assert.True(Account.Instance.InGuild());
		Assert.True(Account.Instance.IsGuildLeader());
		Assert.Equal(name, Account.Instance.guildInfo.guildName);

		// Disbanding leaves the account outside any guild for the tests that follow.
		TestGame.Call((ok, error) => GuildMessages.DisbandGuild(Account.Instance.GetGuildId(), ok, error));
		Assert.False(Account.Instance.InGuild());
	}

	[Fact]
	public void Leaderboard_ThePlayerBoardListsThePlayerWithItsPower()
	{
		NetMsg.Response reply = TestGame.Call((ok, error) => PowerLeaderboardMessages.GetPlayerLeaderboard(true, 0, ok, error));

		LeaderboardResponse<PlayerLBEntry> board = LeaderboardResponse<PlayerLBEntry>.ParseResponse(reply);
		// The player's own row is found by matching the entry identifier to the account dbid.
		PlayerLBEntry me = board.view.leaderboard.Find(entry => entry.identifier == Account.Instance.dbid);
		Assert.NotNull(me);
		Assert.Equal(Character.Instance.displayName, me.name);
		Assert.Equal(Character.Instance.power, me.value);
	}

	[Fact]
	public void Raids_AScoutSentToANodeOfTheLoadedMapIsARaidingPartyOfTheCharacter()
	{
		// The map managers that map replies fill live on one object made here and destroyed in
		// finally, so they do not outlive the test.
		GameObject managers = new GameObject("Map managers");
		managers.AddComponent<NodeDataManager>();
		managers.AddComponent<RaidingPartyManager>();
		managers.AddComponent<CharacterDataManager>();
		try
		{
			// The config is loaded before the area of interest is computed from the home tile.
			TestGame.Call((ok, error) => LoginMessages.Config(ok, error));
			WorldTile home = Character.Instance.worldTile;
			AreaOfInterestVector cell = new AreaOfInterestVector(ref home);
			int left, bottom, right, top;
			// GetRangeOfInterest gives the four bounds of the cell around home, and the map
			// request below uses them.
			cell.GetRangeOfInterest(out left, out bottom, out right, out top);
			TestGame.Call((ok, error) => MapMessages.GetMapDataForAOIRange(left, bottom, right, top, ok, error));
			// Takes the closest node that is both a resource node and scoutable.
			INodeData target = NodeDataManager.instance.ClosestNode(home, node => node.NodeType == NodeType.Resource && node.IsScoutable());
			Assert.NotNull(target);

			TestGame.Call((ok, error) => RaidingPartyMessages.LaunchScout(target.Id, ok, error));

			// The scout is the active scouting party aimed at the target's tile.
			RaidingParty scout = Character.Instance.raidingParties.Find(p => p.Active && p.type == RaidingPartyType.Scouting && p.TargetTile == target.Tile);
			Assert.NotNull(scout);
			Assert.True(scout.IsOutbound);

			AdminGet("give", "symbol", "recall", "amount", "1");
			// Using the recall on the scout must end the party, which the next assertion checks.
			TestGame.Call((ok, error) => ConsumableMessages.UseConsumeableOnRaidingParty("recall", 1, scout.id, ok, error));
			Assert.False(scout.Active);
		}
		finally
		{
			UnityEngine.Object.DestroyImmediate(managers);
		}
	}

	[Fact]
	public void Objectives_ClaimingACompletedObjectiveMovesTheChainOn()
	{
		// The objective is moved first and then faked complete, so its reward can be claimed at
		// once.
		AdminPost("move_to_objective", "chain", "main", "objective", "upgrade_rv");
		AdminPost("fake_complete_objective", "chain", "main");
		ObjectiveChain chain = Character.Instance.ObjectiveChainForSymbol("main");
		Assert.Equal("upgrade_rv", chain.activeObjective.symbol);

		TestGame.Call((ok, error) => chain.ClaimRewardForActiveObjective(ok, error));

		// Claiming the reward moves the main chain on from upgrade_rv to recruit_survivors.
		Assert.Equal("recruit_survivors", chain.activeObjective.symbol);
	}

	[Fact]
	public void Errors_AnUnauthorizedCallAndAnUnknownRouteReachTheErrorCallbackWithTheServersMessage()
	{
		AccessToken signedIn = AccessToken.TokenInstance;
		// A bad access token is saved with the real refresh token; the signed-in token comes back
		// in finally even if the call does not fail.
		AccessToken.SaveInstance(new AccessToken("not-a-token", signedIn.RefreshToken, 3600000));
		NetMsg.Response unauthorized;
		try
		{
			unauthorized = TestGame.CallFailing((ok, error) => LoginMessages.Player(ok, error));
		}
		finally
		{
			AccessToken.SaveInstance(signedIn);
		}
		// A route the server does not know must also reach the error callback.
		NetMsg.Response unknown = TestGame.CallFailing((ok, error) => NetMsg.Send("no/such/route", false, ok, error));

		string title, text;
		Assert.Equal(HttpStatusCode.Unauthorized, unauthorized.rawRequest.GetStatusCode());
		ErrorPanel.ExtractErrorFromResponse(unauthorized, out title, out text);
		// The extracted text ends with a newline, a dash and the server's message, so only that
		// ending is compared.
		Assert.EndsWith("\n- unauthorized", text);
		Assert.Equal(HttpStatusCode.NotFound, unknown.rawRequest.GetStatusCode());
		ErrorPanel.ExtractErrorFromResponse(unknown, out title, out text);
		Assert.EndsWith("\n- not implemented", text);
	}

	[Fact]
	public void PlayerCall_AMisdirectedReplyMovesTheServerSettingToTheOneNamed_AndRetries()
	{
		string home = Config.GetString("server");
		// The server setting is moved away from home while the store is told to misdirect to home,
		// so the player call is answered with a redirect.
		Config.SetString("server", home + "./");
		lock (TestGame.Server.Store.Gate)
		{
			TestGame.Server.Store.Misdirect = home;
		}
		try
		{
			TestGame.Call((ok, error) => LoginMessages.Player(ok, error));

			// Misdirect cleared and the setting back at home show the client followed the redirect
			// and retried.
			Assert.Null(TestGame.Server.Store.Misdirect);
			Assert.Equal(home, Config.GetString("server"));
		}
		finally
		{
			// Restores the setting and the store in case the call did not go as expected.
			Config.SetString("server", home);
			TestGame.Server.Store.Misdirect = null;
		}
	}

	[Fact]
	public void SendAndGetLast_OfOverlappingCallsOnlyTheLastIsDispatched()
	{
		int earlier = 0;
		int last = 0;

		// Two overlapping calls to the same route; only the second one's callbacks may run.
		NetMsg.SendAndGetLast("mailbox/count", false, r => earlier++, r => earlier++);
		NetMsg.SendAndGetLast("mailbox/count", false, r => last++, r => last++);
		TestGame.Pump(() => last > 0);
		// Frames keep running 0.2 s longer so that a late callback of the first call would show up
		// in earlier.
		FramePump.RunFor(0.2f);

		Assert.Equal(0, earlier);
		Assert.Equal(1, last);
	}

	[Fact]
	public void Notification_AnEntitlementUpdateRefreshesTheAccountsEntitlements()
	{
		GameServer.AccountState player = TestGame.Server.Store.ByDbid(Account.Instance.dbid);
		lock (TestGame.Server.Store.Gate)
		{
			// Grants test_pass in the store's account data while holding its Gate.
			player.Account["entitlements"] = System.Text.Json.Nodes.JsonNode.Parse("{\"granted\": [{\"symbol\": \"test_pass\", \"specialized\": null}], \"claimed\": []}");
		}
		// A push message whose context is the entitlement update, on the player's realm channel.
		PubnubMessage update = new PubnubMessage(new Dictionary<string, object> { { "context", Notification.NoteTypeEntitlementUpdate } }, 0, player.RealmChannel(TestGame.Server.Store));
		try
		{
			// Processing the push makes the client fetch entitlements again; the pump waits until
			// test_pass is owned.
			Notification.ProcessReceived(null, update);
			TestGame.Pump(() => Account.Instance.entitlements.GetOwned().Contains("test_pass"));
		}
		finally
		{
			lock (TestGame.Server.Store.Gate)
			{
				// Removing the grant and processing the same push again leave the account without
				// test_pass for later tests.
				player.Account.Remove("entitlements");
			}
			Notification.ProcessReceived(null, update);
			TestGame.Pump(() => !Account.Instance.entitlements.GetOwned().Contains("test_pass"));
		}
	}

	[Fact]
	public void ChannelStatusReply_LeavesThePushQueueAlone_SoASubscribesCallbackWaitsForTheSubscribe()
	{
		PubnubSubscriptionManager pubsub = PubnubSubscriptionManager.instance;
		// connectedHere records whether this test made the connection, so only then is the manager
		// destroyed afterwards.
		bool connectedHere = TestGame.ConnectPubsub(pubsub);
		string channel = pubsub.CustomChannelPrefix + "status_test";
		bool? subscribedWhenCalledBack = null;
		try
		{
			// The callback records whether the channel was active at the moment it ran; null means
			// it has not run yet.
			pubsub.SubscribeToCustomNotificationChannel("status_test", new GameEventMessageHandler((owner, message) => { }), () => subscribedWhenCalledBack = pubsub.HasActiveChannel(channel));
			// The status is answered at once, while the subscribe still waits for its connect.
			pubsub.ChannelStatus(channel);
			// Still null shows that the status reply did not run the subscribe's callback.
			Assert.Null(subscribedWhenCalledBack);

			TestGame.Pump(() => subscribedWhenCalledBack != null);
			// Once it runs, the channel is already active.
			Assert.True(subscribedWhenCalledBack);
		}
		finally
		{
			bool unsubscribed = false;
			// Unsubscribing and waiting for it leave no custom channel behind for other tests.
			pubsub.UnsubscribeToCustomNotificationChannel("status_test", () => unsubscribed = true);
			TestGame.Pump(() => unsubscribed);
			if (connectedHere)
			{
				UnityEngine.Object.DestroyImmediate(pubsub.gameObject);
			}
		}
	}

	[Fact]
	public void PrivateHistoryOfAChannelWithoutPlayerIds_StillMovesThePushQueueOnToTheNextOp()
	{
		PubnubSubscriptionManager pubsub = PubnubSubscriptionManager.instance;
		bool connectedHere = TestGame.ConnectPubsub(pubsub);
		try
		{
			// Private channels are named "playerHist.<dbid>.<dbid>"; these two are not, and their history is answered at once.
			foreach (string channel in new[] { "lobby", "guild.lobby.chat" })
			{
				bool ran = false;
				pubsub.EnqueueOperation(new PubNubOp(PubNubOp.PNO.OpPrivateHistory, channel));
				// The second operation only sets ran; it is checked right after being queued, with
				// no frames pumped in between.
				pubsub.EnqueueOperation(new PubNubOp(PubNubOp.PNO.OpNone, string.Empty, null, () => ran = true), true);
				Assert.True(ran, "the queue stopped at the private history of " + channel);
			}
		}
		finally
		{
			if (connectedHere)
			{
				UnityEngine.Object.DestroyImmediate(pubsub.gameObject);
			}
		}
	}
}
