/*
 * Builds UI panels from prefabs that carry only their component names, wires by hand the fields
 * each test reaches, opens the panels through their static entry points and presses their buttons.
 * Each test then checks both the UI and the client state that the server replies change.
 * BlankPrefab supplies the prefabs, MapWorld supplies the map managers and a loaded cell, Admin
 * seeds server state, and NewSurvivor, FreeCouncilMember, PartyOf and BringHome supply troops and
 * send them back. Created objects are destroyed in finally blocks, and tests that can leave the UI
 * locked unlock it there too.
 */
using System.Collections.Generic;
using System.IO;
using ServerData.Commerce;
using ServerData.Items;
using ServerData.Map.Characters;
using ServerData.Map.Nodes;
using ServerData.Map.RaidingParties;
using TMPro;
using UI.FlagEditor;
using UI.Commerce;
using UI.Inventory;
using UI.Utility.Popups.Concrete;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The panels and launch contexts that join a screen to its job: a raid and a reinforcement sent from a map node, the
/// node panel's council slot listing the raidable council, an inventory item used, the flag editor's submit, the
/// fortifications' repair button, an empty plot's action, the upgrade panel's finish-now button, the cheat confirm of a
/// purchase in god mode, a new account's welcome Continue through to the name page, the reward reveal's close button
/// when no rewards came, an opened mail's expiry, a survivor's promote leaving the UI unlocked, a battle report mail's
/// health left shown as its whole percent, and the council unlock closed mid-reveal keeping its locked pose.
/// </summary>
public class PanelTests
{
	/// <summary>
	/// xUnit makes a new instance for every test, so each test starts signed in.
	/// </summary>
	public PanelTests()
	{
		TestGame.SignIn();
	}

	[Fact]
	public void RaidLaunchedFromANode_PutsARaidingPartyWithTheChosenTroopsInTheCharacter()
	{
		// Disposing the map world destroys only the managers it created.
		using (MapWorld map = new MapWorld())
		{
			INodeData node = map.NodeNearBase();
			// A fresh survivor and an available owned council member make up the raid loadout.
			int survivorId = NewSurvivor();
			int councilId = FreeCouncilMember();
			bool launched = false;

			// The launch sends the chosen survivor ids and the council id; the callback marks when
			// it is done.
			new RaidLaunchContext(node).Launch(new List<int> { survivorId }, councilId, () => launched = true);
			TestGame.Pump(() => launched);

			RaidingParty party = PartyOf(survivorId);
			Assert.Equal(RaidingPartyType.Raiding, party.type);
			Assert.Equal(node.Tile, party.TargetTile);
			// The party's loadout must carry the chosen council id.
			Assert.Equal(councilId, party.loadout.counciId);
			Assert.True(Character.Instance.FindSurvivor(survivorId).IsRaiding);
			// Recalling the party frees its slot for the next launch.
			BringHome(party);
		}
	}

	[Fact]
	public void ReinforcementLaunchedFromANode_WithTheSlotsTheServerGave_PutsAReinforcingPartyInTheCharacter()
	{
		using (MapWorld map = new MapWorld())
		{
			INodeData node = map.NodeNearBase();
			int survivorId = NewSurvivor();
			ServerData.ReinforcementSlots slots = new ServerData.ReinforcementSlots();
			// The context holds the same slots object that the reply below fills, so it sees the
			// server's numbers without being rebuilt.
			ReinforceLaunchContext context = new ReinforceLaunchContext(node, slots);
			// The slots are read from the reply's "slots" root before ok passes the reply on.
			TestGame.Call((ok, error) => RaidingPartyMessages.ReinforcementSlots(node.Id, r => { r.DeserializeInto("slots", slots); ok(r); }, error));
			Assert.True(slots.available > 0);
			bool launched = false;

			context.Launch(new List<int> { survivorId }, 0, () => launched = true);
			TestGame.Pump(() => launched);

			RaidingParty party = PartyOf(survivorId);
			Assert.Equal(RaidingPartyType.Reinforcing, party.type);
			Assert.Equal(node.Tile, party.TargetTile);
			BringHome(party);
		}
	}

	[Fact]
	public void NodePanelCouncilSlotTapped_ShowsTheTroopSelectorWithTheRaidableCouncil()
	{
		using (MapWorld map = new MapWorld())
		{
			INodeData node = map.NodeNearBase();
			// Wired as in the prefab: the party's stat cells, a council slot, and the selector's all-classes toggle,
			// scroll content and list cell, whose rank badge has no icon (its config asset is not loaded here).
			GameObject stat = BlankPrefab("StatItem", "StatItem");
			NodePanel panel = Object.Instantiate(BlankPrefab("NodePanel", "UnityEngine.Canvas", "NodePanel")).GetComponent<NodePanel>();
			panel.statItemObjs = new[]
			{
				Object.Instantiate(stat, panel.transform).GetComponent<StatItem>(),
				Object.Instantiate(stat, panel.transform).GetComponent<StatItem>(),
				Object.Instantiate(stat, panel.transform).GetComponent<StatItem>()
			};
			TroopSlotDisplay council = Object.Instantiate(BlankPrefab("TroopSlotDisplay", "TroopSlotDisplay"), panel.transform).GetComponent<TroopSlotDisplay>();
			// A council-type slot is the one whose empty button opens the selector on the council.
			council.type = TroopSlotDisplay.Type.Council;
			panel.troopSlotDisplays = new[] { council };
			SurvivorSelector selector = panel.survivorSelector;
			// A single toggle stands for the selector's all-classes button.
			selector.typeToggleBtns = new[] { selector.gameObject.AddComponent<Toggle>() };
			selector.list.scrollRect.gameObject.AddComponent<RectTransform>();
			// The scroll rect gets a content rect of its own, parented under it, for the list
			// cells.
			selector.list.scrollRect.content = new GameObject("content").AddComponent<RectTransform>();
			selector.list.scrollRect.content.SetParent(selector.list.scrollRect.transform, false);
			selector.list.prefab = BlankPrefab("TroopSelectItem", "UnityEngine.RectTransform", "TroopSelectItem");
			selector.list.prefab.GetComponent<TroopSelectItem>().rarityDisplay.ClassIcon = null;
			try
			{
				NodePanel.View(node);
				// One frame lets the panel's components run their first-frame setup before the
				// slot is tapped.
				FramePump.RunFrame();

				council.emptySelectBtn.onClick.Invoke();

				Assert.True(selector.gameObject.activeSelf);
				// The selector must list exactly the council members the character can raid with.
				Assert.Equal(Character.Instance.RaidableCouncil().Count, selector.Count);
			}
			finally
			{
				// The panel is closed before it is destroyed.
				panel.Close();
				Object.DestroyImmediate(panel.gameObject);
			}
		}
	}

	[Fact]
	public void InventoryItemUsed_LeavesOneLessInTheCharacter_AndTheInventoryViewShowsIt()
	{
		// Three crates are given, so at least one is left after using one.
		Admin("give", "symbol", "crate_food_500", "amount", "3");
		GameObject root = new GameObject("inventory");
		// The cell made here is the template the view copies for each item.
		InventoryItemDisplay cell = NewItemCell(root.transform);
		InventoryView view = root.AddComponent<InventoryView>();
		view.ItemPrefab = cell;
		view.ItemRoot = new GameObject("items").transform;
		view.ItemRoot.SetParent(root.transform, false);
		// The model reads the character's inventory through a filter, and the controller joins
		// that model to the view.
		InventoryModel model = new InventoryModel(new InventoryFilter(Character.Instance.ItemInventory));
		InventoryController controller = new InventoryController(model, view);
		try
		{
			IInventoryItem crate = FindItem("crate_food_500");
			int before = crate.Quantity;
			List<ItemType> crates = new List<ItemType> { crate.Type };
			controller.ShowView();
			controller.SetFilters(crates);
			// Filtered to the crate's type, the view shows a single cell with the held quantity.
			Assert.Equal(new[] { before.ToString() }, ShownQuantities(view));

			TestGame.Call((ok, error) => ConsumableMessages.UseConsumable(crate.Symbol, ok, error));
			// Filters are set again after the use, so the cells are read after the view is
			// refreshed from the changed inventory.
			controller.SetFilters(crates);

			Assert.Equal(before - 1, FindItem("crate_food_500").Quantity);
			Assert.Equal(new[] { (before - 1).ToString() }, ShownQuantities(view));
		}
		finally
		{
			// Model and controller are disposed before the objects they use are destroyed.
			model.Dispose();
			controller.Dispose();
			Object.DestroyImmediate(root);
		}
	}

	[Fact]
	public void FlagEditorSubmit_ChangesTheCharactersFlag_OnlyWhenTheServerAnswers()
	{
		GameObject root = new GameObject("flag editor");
		// The root stays inactive while its fields are wired, so Unity calls no Awake or OnEnable
		// on its components until root.SetActive(true) below.
		root.SetActive(false);
		GameObject panelObject = NewPanelObject(root.transform);
		FlagEditorPanel panel = panelObject.AddComponent<FlagEditorPanel>();
		panel.EscapeButton = NewButton(panelObject.transform);
		panel.submitButton = NewButton(panelObject.transform);
		GameObject viewObject = new GameObject("view");
		viewObject.transform.SetParent(panelObject.transform, false);
		FlagEditorView view = viewObject.AddComponent<FlagEditorView>();
		Button iconMode = NewButton(view.transform);
		view.ModeButtons = new[] { new FlagEditorView.ModeButton { mode = Mode.Icon, button = iconMode } };
		view.ItemRoot = new GameObject("items").transform;
		view.ItemRoot.SetParent(view.transform, false);
		FlagEditorLoader loader = panelObject.AddComponent<FlagEditorLoader>();
		loader.View = view;
		loader.Panel = panel;
		root.SetActive(true);
		try
		{
			// One frame lets the loader and panel run their setup.
			FramePump.RunFrame();
			FlagData flag = Character.Instance.FlagData;
			int textures = flag.textureChoices;
			int palettes = flag.paletteChoices;
			// Steps the icon index by one and wraps it with % 8; for example, 3 becomes 4 and 7
			// becomes 0.
			int icon = (flag.iconTextureIndex + 1) % 8;
			// Setting the new icon on a FlagData built from the current choices gives the
			// textureChoices the server should end up holding.
			FlagData expected = new FlagData(textures, palettes);
			expected.iconTextureIndex = icon;

			FlagEditorPanel.View(flag);
			iconMode.onClick.Invoke();
			panel.Controller.ChooseItem(null, icon);
			// Choosing the icon alone leaves the character's flag as it was.
			Assert.Equal(textures, Character.Instance.FlagData.textureChoices);
			panel.submitButton.onClick.Invoke();

			// Waits for the server's answer, which is the only thing that changes the character's
			// flag.
			TestGame.Pump(() => Character.Instance.FlagData.textureChoices != textures);
			Assert.Equal(expected.textureChoices, Character.Instance.FlagData.textureChoices);
			Assert.Equal(palettes, Character.Instance.FlagData.paletteChoices);
			// After the answer the panel is no longer entered.
			Assert.False(panel.Entered);
		}
		finally
		{
			Object.DestroyImmediate(root);
		}
	}

	[Fact]
	public void FortificationsRepairButton_RestoresTheFortifications_ThenWaitsOutTheCooldown()
	{
		// Ten fortification points are taken away and the repair cooldown set to 0, so the button
		// starts usable.
		Admin("add_fortifications", "amount", "-10");
		Admin("set_fortification_repair_cooldown", "seconds", "0");
		ServerData.Fortifications fortifications = Character.Instance.fortifications;
		GameObject root = new GameObject("fortifications");
		// Kept inactive while wiring, as in the flag editor test.
		root.SetActive(false);
		GameObject panelObject = NewPanelObject(root.transform);
		FortificationsPanel panel = panelObject.AddComponent<FortificationsPanel>();
		panel.EscapeButton = NewButton(panelObject.transform);
		panel.repairBtn = NewButton(panelObject.transform);
		panel.fortificationsBar = new GameObject("bar").AddComponent<ProgressItem>();
		panel.fortificationsBar.transform.SetParent(panelObject.transform, false);
		panel.repairCooldownObj = new GameObject("cooldown");
		panel.repairCooldownObj.transform.SetParent(panelObject.transform, false);
		panel.repairCooldownTimer = panel.repairCooldownObj.AddComponent<TimerDisplay>();
		root.SetActive(true);
		try
		{
			FortificationsPanel.View(fortifications);
			Assert.True(fortifications.IsDamaged);
			// The repair button is enabled while the fortifications are damaged.
			Assert.True(panel.repairBtn.interactable);

			panel.repairBtn.onClick.Invoke();
			// Waits until the UI lock taken during the repair is released.
			TestGame.Pump(() => !UIMgr.Instance.IsUILocked);

			Assert.Equal(fortifications.max, fortifications.current);
			// After the repair the button is disabled and the cooldown timer shows.
			Assert.False(panel.repairBtn.interactable);
			Assert.True(panel.repairCooldownObj.activeSelf);
			panel.Close();
		}
		finally
		{
			// Unlocks the UI even if the repair never answered, so a failure here does not block
			// other tests.
			UIMgr.Instance.IsUILocked = false;
			Object.DestroyImmediate(root);
		}
	}

	[Fact]
	public void EmptyPlotsAction_OpensThePlotSelectorOnTheBuildingThatOwnsThePlot()
	{
		// The selector's labels are TMP_Text, which no blank placeholder can be: they are wired as the prefab's are.
		GameObject prefab = BlankPrefab("PlotSelectorPanel", "UnityEngine.Canvas", "PlotSelectorPanel", "PlotterLoader");
		PlotterView view = prefab.GetComponent<PlotterLoader>().view;
		// TMP label components are added where the prefab has them; description and available text
		// share one component.
		view.plotButtonPrefab.nameLabel = view.plotButtonPrefab.gameObject.AddComponent<TextMeshProUGUI>();
		view.constructionDisplay.descriptionText = view.constructionDisplay.avaliableText = view.constructionDisplay.gameObject.AddComponent<TextMeshProUGUI>();
		PlotSelectorPanel panel = Object.Instantiate(prefab).GetComponent<PlotSelectorPanel>();
		try
		{
			Building plot = (Building)Character.Instance.BuildingManager.GetBuilding("empty_plot");

			// GetBuildingAction returns the plot's action, which is invoked at once.
			plot.GetBuildingAction()();

			Assert.True(panel.Entered);
			// The selector must be opened for the rv as the building that owns the plot.
			Assert.Same(Character.Instance.BuildingManager.GetBuilding("rv"), panel.plotterController.OwnerBuilding);
		}
		finally
		{
			Object.DestroyImmediate(panel.gameObject);
		}
	}

	[Fact]
	public void UpgradeFinishNowButton_PricesTheTimersSpeedup_AndSpendingItCompletesTheUpgrade()
	{
		ServerData.Buildings.IBuilding rv = Character.Instance.BuildingManager.GetBuilding("rv");
		// Level 1 and enough salvage, lumber and ammo let a normal, timed upgrade start.
		Admin("set_building_level", "id", rv.Id().ToString(), "level", "1");
		Admin("give", "symbol", "salvage", "amount", "200");
		Admin("give", "symbol", "lumber", "amount", "200");
		Admin("give", "symbol", "ammo", "amount", "10");
		// The false argument starts a timed upgrade, so the rv has a running timer for finish-now
		// to price.
		TestGame.Call((ok, error) => BuildingMessages.UpgradeBuilding(rv.Id(), false, false, ok, error));
		// Its exit clears upgradeRoot's RectTransform, which a blank GameObject lacks: it gets one, as in the prefab.
		GameObject prefab = BlankPrefab("UpgradeBuildingPanel", "UnityEngine.Canvas", "UpgradeBuildingPanel");
		prefab.GetComponent<UpgradeBuildingPanel>().upgradeRoot.AddComponent<RectTransform>();
		UpgradeBuildingPanel panel = Object.Instantiate(prefab).GetComponent<UpgradeBuildingPanel>();
		try
		{
			UpgradeBuildingPanel.Upgrade(Character.Instance.builders[0], rv, rv.GetBuildingState());
			TestGame.Pump(() => panel.isInitialized);

			string speedup = rv.GetTimer().MakeCompleteCost().ToString();
			// The button must show a single cost item whose text is the timer's completion cost.
			Assert.Equal(speedup, Assert.Single(panel.finishNowBtn.costRoot.GetComponentsInChildren<CostItem>()).value.text);

			// Pressing finish-now opens the confirmation, and confirming it spends the price; the
			// pump then waits for level 2.
			panel.finishNowBtn.GetComponent<Button>().onClick.Invoke();
			ConfirmationPopupPanel spend = ConfirmationPopupPanel.instance;
			TestGame.Pump(() => spend.Entered && spend.isInitialized);
			spend.normalConfirm.confirmBtn.GetComponent<Button>().onClick.Invoke();
			TestGame.Pump(() => rv.Level() == 2);
		}
		finally
		{
			Object.DestroyImmediate(panel.gameObject);
		}
	}

	[Fact]
	public void GodModePurchaseShortOfSalvage_ShowsTheCheatConfirm_WhoseConfirmGivesTheSalvageAndGoesOn()
	{
		Character character = Character.Instance;
		int salvage = character.Resources.GetResource(ResourceDescription.Type.Salvage);
		// The cost is 50 salvage more than the character holds, so the purchase falls short.
		ICommerceCost cost = new CommerceCost(GameData.Instance.GetResource(ResourceDescription.Type.Salvage), salvage + 50);
		bool bought = false;
		// God mode is turned on for this purchase only and turned off in finally.
		character.GodMode = true;
		try
		{
			CommercePurchaseUtility.StartPurchase(character, new[] { cost }, () => bought = true);
			ConfirmationPopupPanel popup = ConfirmationPopupPanel.instance;
			TestGame.Pump(() => popup.isInitialized);
			Assert.True(popup.Entered);
			// The popup shown is the cheat confirm, with its Confirm label.
			Assert.Equal("Confirm", popup.normalConfirm.confirmBtn.actionTxt.text);

			popup.normalConfirm.confirmBtn.GetComponent<Button>().onClick.Invoke();
			TestGame.Pump(() => bought);

			Assert.False(popup.Entered);
			// After confirming, the held salvage equals the cost; for example, holding 120 makes
			// the cost 170, and 170 is held once bought is set.
			Assert.Equal(salvage + 50, character.Resources.GetResource(ResourceDescription.Type.Salvage));
		}
		finally
		{
			character.GodMode = false;
		}
	}

	[Fact]
	public void PlayerNameWelcomeContinue_LeadsThroughTheIntro_ToTheNamePage()
	{
		PlayerNamePanel panel = Object.Instantiate(BlankPrefab("PlayerNamePanel", "UnityEngine.Canvas", "PlayerNamePanel")).GetComponent<PlayerNamePanel>();
		try
		{
			PlayerNamePanel.View();
			TestGame.Pump(() => panel.isInitialized);
			Assert.True(panel.welcomepage.activeSelf);

			// Three Continue presses go through the welcome page and the intro to the name page.
			for (int i = 0; i < 3; i++)
			{
				panel.continueBtn.GetComponent<Button>().onClick.Invoke();
			}

			Assert.False(panel.welcomepage.activeSelf);
			Assert.True(panel.namePage.activeSelf);
		}
		finally
		{
			Object.DestroyImmediate(panel.gameObject);
		}
	}

	[Fact]
	public void ExcitingPanelOpenedForAsyncRewardsThatAreNone_ShowsTheCloseButtonOnceTheBoxHasDropped()
	{
		// The box drops by its RectTransform along its curve, neither of which a blank prefab holds: it gets both.
		ExcitingPanel blank = BlankPrefab("ExcitingPanel", "UnityEngine.Canvas", "ExcitingPanel").GetComponent<ExcitingPanel>();
		blank.boxBtn.gameObject.AddComponent<RectTransform>();
		// A linear curve from 0 to 1 gives the drop a path to follow.
		blank.boxDropCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
		ExcitingPanel panel = Object.Instantiate(blank.gameObject).GetComponent<ExcitingPanel>();
		try
		{
			ExcitingPanel.OpenForAsyncRewards(0, 10f);
			// The box button turns off once the box has dropped, which is when the close button
			// should show.
			TestGame.Pump(() => !panel.boxBtn.enabled);

			Assert.True(panel.closeBtn.gameObject.activeSelf);
		}
		finally
		{
			Object.DestroyImmediate(panel.gameObject);
		}
	}

	[Fact]
	public void DetailsMailOpened_ShowsTheMailsOwnExpiry()
	{
		// The item goes as one items[food] parameter through Admin's flat pairs.
		Admin("give_by_mail", "items[food]", "1");
		Mailbox.Category messages = Account.Instance.mailbox.CategoryForStore("GAME.MESSAGE");
		TestGame.Call((ok, error) => MailboxMessages.ListWithBody("received", messages.store, 0, 15, ok, error));
		// The delivery mail is found by its subject.
		Mailbox.MessageDetails mail = messages.messages.Find(m => m.subject == "A delivery");
		GameObject prefab = BlankPrefab("DetailsMailPanel", "UnityEngine.Canvas", "DetailsMailPanel");
		// A factory holding only the simple mail prefab is enough for this mail.
		MailPrefabFactory factory = ScriptableObject.CreateInstance<MailPrefabFactory>();
		factory.simpleMailPrefab = BlankPrefab("SimpleMailPrefab", "SimpleMailPrefab").GetComponent<SimpleMailPrefab>();
		prefab.GetComponent<DetailsMailPanel>().prefabFactory = factory;
		DetailsMailPanel panel = Object.Instantiate(prefab).GetComponent<DetailsMailPanel>();
		try
		{
			DetailsMailPanel.Open(mail, null);

			// The expected text converts the mail's expires value through TimeSinceEpoch to local
			// time and formats it as yyyy-MM-dd HH:mm.
			Assert.Equal(TalreRia.TimeUtil.TimeSinceEpoch(mail.expires).ToLocalTime().ToString("yyyy-MM-dd HH:mm"), panel.expirationTxt.text);
		}
		finally
		{
			Object.DestroyImmediate(panel.gameObject);
		}
	}

	[Fact]
	public void SurvivorPromote_ForAnAvailableUnwoundedSurvivor_LeavesTheUIUnlocked()
	{
		// A fresh survivor, so it is idle and unhurt.
		SurvivorBase survivor = Character.Instance.FindSurvivor(NewSurvivor());
		// Its Start looks for a selection handler from its parent up, so the display has a parent; the manuals
		// balance, which a survivor without a manual cannot fill, is left out, as the display allows.
		SurvivorDisplay blank = BlankPrefab("SurvivorDisplay", "SurvivorDisplay").GetComponent<SurvivorDisplay>();
		blank.manualsBalance = null;
		GameObject root = new GameObject("survivor details");
		SurvivorDisplay display = Object.Instantiate(blank.gameObject, root.transform).GetComponent<SurvivorDisplay>();
		try
		{
			// One frame lets the display's Start run before it is filled.
			FramePump.RunFrame();
			display.Set(survivor);
			Assert.True(survivor.Available);
			Assert.False(survivor.Wounded);

			// Promoting must not leave the UI locked; the finally block unlocks it anyway for the
			// tests that follow.
			display.OnPromote();

			Assert.False(UIMgr.Instance.IsUILocked);
		}
		finally
		{
			UIMgr.Instance.IsUILocked = false;
			Object.DestroyImmediate(root);
		}
	}

	[Fact]
	public void BattleReportMailOpened_ShowsTheHealthLeftAsItsWholePercent()
	{
		// A battle report mail whose body lists the player's side first, then the other side, which kept 60 % of its
		// health.
		string body = "{\"version\":1,\"report_type\":\"Battle\",\"role\":\"Attacker\",\"outcome\":\"Victory\",\"resources\":[],\"outcomes\":["
			+ BattleSide(Character.Instance.id, "me", 100) + "," + BattleSide(7, "them", 60) + "]}";
		Mailbox.MessageDetails mail = new Mailbox.MessageDetails();
		// The body is deserialized into the mail as its other fields are, replacing any lists.
		JsonSerializable.Deserialize(mail, new Dictionary<string, object> { { "subject", "Battle against them" }, { "state", "read" }, { "body", body } }, JsonSerializable.ListMode.kReplace);
		// Each side shows its troops in slots, slot 0 the council's; the prefab gets one slot a side.
		BattleReportPrefab report = BlankPrefab("BattleReportPrefab", "BattleReportPrefab").GetComponent<BattleReportPrefab>();
		// Each side gets a single troop slot, slot 0, for its council.
		foreach (BattleReportPrefab.PlayerOutcome outcome in new[] { report.thisPlayerOutcome, report.otherPlayerOutcome })
		{
			SurvivorIconDisplay slot = new GameObject("council").AddComponent<SurvivorIconDisplay>();
			slot.transform.SetParent(report.transform, false);
			outcome.troopDisplays = new[] { slot };
		}
		GameObject prefab = BlankPrefab("DetailsMailPanel", "UnityEngine.Canvas", "DetailsMailPanel");
		MailPrefabFactory factory = ScriptableObject.CreateInstance<MailPrefabFactory>();
		factory.battleReportPrefab = report;
		prefab.GetComponent<DetailsMailPanel>().prefabFactory = factory;
		DetailsMailPanel panel = Object.Instantiate(prefab).GetComponent<DetailsMailPanel>();
		try
		{
			DetailsMailPanel.Open(mail, null);

			BattleReportPrefab shown = panel.reportList.GetComponentInChildren<BattleReportPrefab>();
			// The other side's stat labels are read in their display order.
			BattleReportLabel[] stats = shown.otherPlayerOutcome.statsList.root.GetComponentsInChildren<BattleReportLabel>();
			// The fourth stat is the health left.
			Assert.Equal(0.6f.ToString("p"), stats[3].text.text);
		}
		finally
		{
			Object.DestroyImmediate(panel.gameObject);
		}
	}

	[Fact]
	public void CouncilUnlockClosedDuringTheSummon_KeepsTheLockedPose_WhileTheRevealWouldRunOn()
	{
		// The art's background material and sprites, and the council body's rect and tinted image, are wired as in
		// the prefab.
		CouncilUnlockPanel blank = BlankPrefab("CouncilUnlockPanel", "UnityEngine.Canvas", "CouncilUnlockPanel").GetComponent<CouncilUnlockPanel>();
		blank.artManager.bgMaterial = new Material(Shader.Find("UI/Default"));
		blank.artManager.bgSprites = new[] { Sprite.Create(null, new Rect(0f, 0f, 1f, 1f), Vector2.zero) };
		blank.unlockAnimation.councilBody.gameObject.AddComponent<RectTransform>();
		blank.unlockAnimation.councilBody.personIcon.gameObject.AddComponent<RectTransform>();
		CouncilUnlockPanel panel = Object.Instantiate(blank.gameObject).GetComponent<CouncilUnlockPanel>();
		CouncilUnlockAnimation animation = panel.unlockAnimation;
		try
		{
			// The panel has to be initialized before ShowCouncilUnlock uses it.
			TestGame.Pump(() => panel.isInitialized);
			CouncilUnlockPanel.ShowCouncilUnlock();

			// Summon starts the reveal, and escape closes the panel at once while the reveal would
			// still be running.
			panel.summonCouncilBtn.onClick.Invoke();
			panel.EscapeButton.onClick.Invoke();
			// Past 1.1 s, when the reveal shows the floating comics, and 1.6 s, when it fades the effects in.
			FramePump.RunFor(1.8f);

			Assert.False(panel.Entered);
			Assert.False(animation.comicFloatingParticle.gameObject.activeSelf);
			Assert.False(animation.effects.gameObject.activeSelf);
			// The effects stay hidden with alpha 0, the locked pose's value.
			Assert.Equal(0f, animation.effects.alpha);
		}
		finally
		{
			Object.DestroyImmediate(panel.gameObject);
		}
	}

	/// <summary>
	/// A panel's prefab without its wiring, as src/Resources/UI's are: a prefab text asset naming the root's
	/// components, loaded from a folder of the test's own, each unset field a blank placeholder.
	/// </summary>
	static GameObject BlankPrefab(string name, params string[] components)
	{
		// Each call writes into a new GUID-named temporary folder, so same-named prefabs from
		// other calls never clash.
		string folder = Path.Combine(Path.GetTempPath(), "game-tests", System.Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(Path.Combine(folder, "UI"));
		// The prefab file holds one component name per line, the root's components in the order
		// given.
		File.WriteAllLines(Path.Combine(folder, "UI", name + ".prefab"), components);
		// RESOURCES_PATH is set just for the Load call and cleared right after, so later loads do
		// not see this folder.
		System.Environment.SetEnvironmentVariable("RESOURCES_PATH", folder);
		GameObject prefab = Resources.Load<GameObject>("UI/" + name);
		System.Environment.SetEnvironmentVariable("RESOURCES_PATH", null);
		return prefab;
	}

	/// <summary>The map managers a map reply fills, made for the test when the scene has none, and one AOI cell loaded.</summary>
	sealed class MapWorld : System.IDisposable
	{
		/// <summary>
		/// Holds only the managers this instance created, so Dispose leaves the scene's own
		/// managers alone.
		/// </summary>
		readonly List<GameObject> mMade = new List<GameObject>();

		public MapWorld()
		{
			Ensure<NodeDataManager>(NodeDataManager.exists);
			Ensure<RaidingPartyManager>(RaidingPartyManager.exists);
			Ensure<CharacterDataManager>(CharacterDataManager.exists);
		}

		void Ensure<T>(bool exists) where T : Component
		{
			// A manager is created only when none exists yet.
			if (!exists)
			{
				GameObject manager = new GameObject(typeof(T).Name);
				manager.AddComponent<T>();
				mMade.Add(manager);
			}
		}

		/// <summary>A resource node in the base's AOI cell, loaded through the map request.</summary>
		public INodeData NodeNearBase()
		{
			// Integer division by 16 gives the AOI cell; for example, tile (37, 5) gives cell (2,
			// 0), passed as both corners of the range.
			int ax = Character.Instance.worldTile.x / 16;
			int ay = Character.Instance.worldTile.y / 16;
			TestGame.Call((ok, error) => MapMessages.GetMapDataForAOIRange(ax, ay, ax, ay, ok, error));
			// Takes the resource node closest to the base; the assertion fails the test if the
			// cell holds none.
			INodeData node = NodeDataManager.instance.ClosestNode(Character.Instance.worldTile, n => n.NodeType == NodeType.Resource);
			Assert.NotNull(node);
			return node;
		}

		public void Dispose()
		{
			// Destroys only the objects listed in mMade.
			foreach (GameObject manager in mMade)
			{
				Object.DestroyImmediate(manager);
			}
		}
	}

	static void Admin(string action, params string[] pairs)
	{
		TestGame.Call((ok, error) =>
		{
			NetMsg.Builder builder = NetMsg.Get("admin/" + action).OnSuccess(ok).OnError(error);
			// The pairs are read two at a time as key and value; for example, "seconds", "0"
			// becomes one parameter.
			for (int i = 0; i < pairs.Length; i += 2)
			{
				builder.Param(pairs[i], pairs[i + 1]);
			}
			builder.Send();
		});
	}

	/// <summary>One side of a battle report body: the player with the character brief and the combat stats the view shows.</summary>
	static string BattleSide(int id, string name, int percentRemainingHealth)
	{
		// The character brief that the report's player block carries.
		string character = "{\"id\":" + id + ",\"display_name\":\"" + name + "\",\"avatar\":1,\"base_coords\":{\"x\":10,\"y\":20}}";
		return "{\"player\":{\"id\":" + id + ",\"display_name\":\"" + name + "\",\"character\":" + character + "},\"total_damage_dealt\":40,"
			+ "\"percent_remaining_health\":" + percentRemainingHealth + ",\"morale_percent\":1.0,"
			+ "\"combat_stats\":{\"accuracy\":5,\"attack\":40,\"avoidance\":5,\"defense\":5},\"survivors\":[]}";
	}

	/// <summary>A fresh idle survivor, so the launch never depends on what other tests did with the troops.</summary>
	static int NewSurvivor()
	{
		// Ids held before the gift let the new survivor be found as the one id that was not there.
		HashSet<int> known = new HashSet<int>();
		foreach (SurvivorBase survivor in Character.Instance.survivors)
		{
			known.Add(survivor.id);
		}
		Admin("give_survivor", "template", "assault_mara");
		SurvivorBase added = Character.Instance.survivors.Find(s => !known.Contains(s.id));
		Assert.NotNull(added);
		return added.id;
	}

	static int FreeCouncilMember()
	{
		// A council member counts as free when it is available and owned.
		SurvivorBase member = Character.Instance.council.Find(s => s.Available && ((Council)s).owned);
		Assert.NotNull(member);
		return member.id;
	}

	static RaidingParty PartyOf(int survivorId)
	{
		// The party is the active one whose loadout lists the survivor.
		RaidingParty party = Character.Instance.raidingParties.Find(p => p.Active && p.loadout != null && System.Array.IndexOf(p.loadout.survivorIDs, survivorId) >= 0);
		Assert.NotNull(party);
		return party;
	}

	/// <summary>Recalls the party so its slot is free for the next launch; a party already home needs nothing.</summary>
	static void BringHome(RaidingParty party)
	{
		Admin("give", "symbol", "recall", "amount", "1");
		bool answered = false;
		// Both callbacks set answered, so an error reply ends the wait too.
		ConsumableMessages.UseConsumeableOnRaidingParty("recall", 1, party.id, r => answered = true, r => answered = true);
		TestGame.Pump(() => answered);
	}

	static IInventoryItem FindItem(string symbol)
	{
		foreach (IInventoryItem item in Character.Instance.ItemInventory.Items)
		{
			if (item.Symbol == symbol)
			{
				return item;
			}
		}
		// Returns null when the character holds none of the symbol.
		return null;
	}

	/// <summary>The quantity texts of the cells the view shows.</summary>
	static List<string> ShownQuantities(InventoryView view)
	{
		List<string> shown = new List<string>();
		foreach (InventoryItemDisplay cell in view.ItemRoot.GetComponentsInChildren<InventoryItemDisplay>())
		{
			shown.Add(cell.QuantityTxt.text);
		}
		return shown;
	}

	static InventoryItemDisplay NewItemCell(Transform parent)
	{
		GameObject prefabs = new GameObject("prefabs");
		// The inactive parent keeps the template cell inactive in the hierarchy, so it shows
		// nothing itself.
		prefabs.SetActive(false);
		prefabs.transform.SetParent(parent, false);
		InventoryItemDisplay cell = new GameObject("cell").AddComponent<InventoryItemDisplay>();
		cell.transform.SetParent(prefabs.transform, false);
		// The UI graphics on the cell need a CanvasRenderer on the same object.
		cell.gameObject.AddComponent<CanvasRenderer>();
		cell.Icon = cell.gameObject.AddComponent<WebSprite>();
		cell.Button = cell.gameObject.AddComponent<Button>();
		cell.QuantityGroup = new GameObject("quantity");
		cell.QuantityGroup.transform.SetParent(cell.transform, false);
		cell.QuantityTxt = cell.QuantityGroup.AddComponent<TextMeshProUGUI>();
		return cell;
	}

	static GameObject NewPanelObject(Transform parent)
	{
		GameObject panelObject = new GameObject("panel");
		panelObject.transform.SetParent(parent, false);
		// A world-space canvas gives the panel a canvas without needing a camera.
		panelObject.AddComponent<Canvas>().renderMode = RenderMode.WorldSpace;
		return panelObject;
	}

	static Button NewButton(Transform parent)
	{
		Button button = new GameObject("button").AddComponent<Button>();
		button.transform.SetParent(parent, false);
		return button;
	}
}
