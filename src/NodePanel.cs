/*
 * Shows a popup for one map node and lets the player act on it: enter their base, scout, attack or
 * scavenge, reinforce, recall a scavenging party, or start a mission. OpenWithNode stores the node
 * and builds a view model for it, then ShowNodeDetailsGroup chooses a layout Type from the view
 * model and node type, and UpdateLayoutsWithType shows or hides the UI groups for that Type. A
 * successful attack or reinforce request goes through SetupNodeAttackView, which stores a launch
 * context and switches to a party-forming view. In that view the troop slots and survivor selector
 * build a party, OnPartyChanged recomputes the party stats, and OnLaunchAttackClick checks the
 * party and hands it to the context. The node, view model, launch context, focused slot and
 * per-stat arrays are instance state shared by all these steps, so the node must be set before any
 * redraw.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using UI.Nodes;
using TalreRia;

using Core.Utility.GameEvents;
using static Talent;

using UnityEngine.EventSystems;
using UI.FloatyText;

/// <summary>
/// There is one panel instance, which UIMgr returns to the static entry points. Each newly opened
/// node therefore overwrites the per-node fields below.
/// </summary>
public class NodePanel : UIPanel
{
    public override UIConfig.LayerNames Layer { get { return UIConfig.LayerNames.Popup; } }

	/// <summary>
	/// Launch control of the party-forming view. ShowNodeDetailsGroup hides it on each details
	/// redraw, and only SetupNodeAttackView shows it again, once the roster has usable survivors.
	/// </summary>
	public BuyButton launchBtn;
	
	[Header("Major Layout")]
	public GameObject targetGroup;
	public GameObject occupierTitleGroup;
	public GameObject benefitsGroup;
	public GameObject containsGroup;
	public GameObject myRaidingStatsGroup;
	public GameObject myRaidingPartyGroup;
	public GameObject resourceCostGroup;
	public GameObject missionRewardsGroup;
	public GameObject boxContainer;
	public GameObject pickingPeopleGroup;

	[Header ("Node Details Group elements")]
	public Button attackNodeBtn;
	public Button scavengeBtn;
	public Button reinforceBtn;
	public Button scoutBtn;
	public Button returnBtn;
	public Button enterBaseBtn;
	public Button closePickerBtn;
	public BuyButton missionBtn;
	public Button missionLockedBtn;
	public Button classInfoBtn;

	[Space(5)]
	[Header ("Title Group")]
	public TMPro.TextMeshProUGUI titleTxt;
	public TMPro.TextMeshProUGUI levelTxt;
	public TMPro.TextMeshProUGUI positionTxt;

	[Header ("Target Group")]
	public GameObject targetPartyInfoGroup;

	[Header ("Occupying Survivors")]
	public GameObject occupyingObj;
	/// <summary>
	/// Slot 0 holds the council leader, whether from the player's occupying loadout or from a scout
	/// report. Slots 1 and up hold loadout survivors in loadout order.
	/// </summary>
	public SurvivorIconDisplay[] occupyingSurvivors;

	[Header ("Scouting Information")]
	public SurvivorIconDisplay scoutingCouncil;
	public GameObject scoutingObj;
	public TMPro.TextMeshProUGUI scoutTxt;
	public StatItem guardsObj ;
	public StatItem sniperObj;
	public StatItem scavengerObj;
	public StatItem assaultObj;

	[Header ("Target & Occupier Display")]
	public TMPro.TextMeshProUGUI targetTitleGroup;
	public TMPro.TextMeshProUGUI targetName;
	public TMPro.TextMeshProUGUI occupierName;
	public TMPro.TextMeshProUGUI containsHeader;
	public TMPro.TextMeshProUGUI myOccupyingTitle;
	public StatItem resourceItem;
	public StatItem powerItem;
	public StatItem xpItem;

	[Header ("Benefits")]
	public StatItem benefitsXpItem;
	public StatItem benefitsMarchSpeedItem;

	[Header("Stats Display")]
	public StatItem[] statItemObjs;
	public GridLayoutGroup myPartyStatsGroup;

	[Header("Cost Display")]
	public StatItem firstCostObj;

	[Header("Missions Display")]
	public RewardsView Rewards;

	public MissionChallengeView MissionChallenge;

	[Header("Landmark Battles")]
	public LandmarkBattleView LandmarkBattle;

    [Header("Raid Party Display")]
    public TMPro.TextMeshProUGUI myPartyTitle;
    public TMPro.TextMeshProUGUI selectorHeaderTxt;
    /// <summary>
    /// Party slots for the launch view. Each slot has a type (council or survivor) that decides
    /// which candidates the selector lists while the slot is focused.
    /// </summary>
    public TroopSlotDisplay[] troopSlotDisplays;
    public SurvivorSelector survivorSelector;
    /// <summary>
    /// The slot that selector picks and returns act on. ResetTroopSlots sets it to null, and the
    /// selector callbacks dereference it, so a slot must be focused before those callbacks fire.
    /// </summary>
    private TroopSlotDisplay _emphasizedTroop;
    /// <summary>
    /// Per-stat scratch arrays, indexed by SurvivorBase.Stat and sized by its Count member.
    /// OnPartyChanged clears and refills them on every party change, so no values carry over
    /// between parties. survivorBonus is cleared again for each troop.
    /// </summary>
    private float[] partyTotal = new float[(int)SurvivorBase.Stat.Count];
    private bool[] isStatBuffed = new bool[(int)SurvivorBase.Stat.Count];
    private int[] nodeMax = new int[(int)SurvivorBase.Stat.Count];
    private int[] characterBonus = new int[(int)SurvivorBase.Stat.Count];
    private int[] survivorBonus = new int[(int)SurvivorBase.Stat.Count];

    // Data
    private ServerData.Map.Nodes.INodeData _node;
    /// <summary>
    /// Built per node by NodePanelViewModelFactory. Its flags decide which action buttons appear,
    /// and the InfestedCache layout casts it to its concrete type.
    /// </summary>
    private INodePanelViewModel ViewModel;

    /// <summary>
    /// Computed at the end of each details redraw. It gates the attack path for every node type
    /// except landmarks, and it gates reinforcing.
    /// </summary>
    private bool _canScavenge;
    
    /// <summary>
    /// Set by SetupNodeAttackView, used by OnLaunchAttackClick, and cleared in OnExit. A launch
    /// therefore always goes through a context built for the node that is currently shown.
    /// </summary>
    private IPartyLaunchContext _launchContext;
    private bool _isRaidView;

    /// <summary>
    /// Layout modes for UpdateLayoutsWithType. StartSendingParty keeps the current details on
    /// screen and adds the party-picking groups. StopFormingParty applies only the shared resets
    /// and default hiding.
    /// </summary>
    public enum Type
    {
        Home,
        Resources,
        StartSendingParty,
        FormingPartyCouncil,
        StopFormingParty,
        Player,
        PlayerScouted,
        LandmarkEmpty,
        LandmarkOccupiedElse,
        LandmarkOccupiedMe,
        Mission,
        InfestedCache
    };

    /// <summary>
    /// Localization key for the launch button's normal label. UpdateRaidingPartyAvailability swaps
    /// the label out when no raiding party is free.
    /// </summary>
    private static readonly LanguageManager.Key LAUNCH_BUTTON = (LanguageManager.Key)"NodePanelLaunchButton";

    /// <summary>
    /// Static entry point: finds the shared panel instance and opens it on the given node.
    /// </summary>
    public static void View(ServerData.Map.Nodes.INodeData node)
    {
        NodePanel nodePanel = UIMgr.Instance.FindPanel<NodePanel>();

        nodePanel.OpenWithNode(node);
    }

    /// <summary>
    /// Passes a server leaderboard response to the landmark battle view of the shared panel. It
    /// neither opens the panel nor changes the stored node.
    /// </summary>
    public static void InjectWithLandmarkLeaderboard(ServerData.Map.Nodes.LandmarkNode node, NetMsg.Response response)
    {
        NodePanel nodePanel = UIMgr.Instance.FindPanel<NodePanel>();
        nodePanel.LandmarkBattle.SetLandmarkLeaderboard(node, response);
    }

    /// <summary>
    /// The node and view model have to be assigned before ShowNodeDetailsGroup, because that method
    /// reads both of them.
    /// </summary>
    public void OpenWithNode(ServerData.Map.Nodes.INodeData node)
    {
        _node = node;
        ViewModel = NodePanelViewModelFactory.CreateNodeViewModel(node);

        ShowNodeDetailsGroup();

        Open();
    }
    
    /// <summary>
    /// Wires every listener once. Attack and scavenge share one handler, which branches on node
    /// type. The initial launch label set here is overwritten by UpdateRaidingPartyAvailability on
    /// each details redraw.
    /// </summary>
    private void Start()
	{
        launchBtn.Set(LAUNCH_BUTTON.Resolved, null);
        EscapeButton.onClick.AddListener(OnBackClick);
        attackNodeBtn.onClick.AddListener(OnAttackNodeButtonClick);
        scavengeBtn.onClick.AddListener(OnAttackNodeButtonClick);
        scoutBtn.onClick.AddListener(OnScoutNodeButtonClick);
        reinforceBtn.onClick.AddListener(OnReinforceButtonClick);
        returnBtn.onClick.AddListener(OnRecallButtonClick);
        enterBaseBtn.onClick.AddListener(OnEnterBase);

		launchBtn.SetOnClick(OnLaunchAttackClick, false);
        
		missionBtn.SetOnClick(OnMissionBtnClick, false);
		missionLockedBtn.onClick.AddListener(OnMissionLockedBtnClick);
		classInfoBtn.onClick.AddListener(OnClassInfoClick);

        SetupTroopSlotButtons();
        survivorSelector.SurvivorChosen += OnSurvivorChosen;
        survivorSelector.SurvivorReturned += OnSurvivorReturned;
	}

	/// <summary>
	/// Redraws from the stored node, so OpenWithNode must already have set _node and ViewModel. The
	/// scout-report subscription made here is undone in OnExit.
	/// </summary>
	protected override void OnEnter()
	{
		base.OnEnter();
		ShowNodeDetailsGroup();
		Character.Instance.ScoutReportChanged += CheckScoutInfo;
	}

    protected override void OnExit()
    {
        base.OnExit();

		// Unsubscribing keeps scout-report updates from redrawing the panel while it is closed.
		Character.Instance.ScoutReportChanged -= CheckScoutInfo;
        // Drops the launch context, so a later launch has to pass through SetupNodeAttackView
        // again and build a fresh one.
        _launchContext = null;
    }

    /// <summary>
    /// Returns the panel to node-details mode. It refreshes raid availability, sets the title,
    /// action buttons and rewards, and then picks a layout. Scavenge eligibility is computed after
    /// the layout is applied, and the launch button is always left hidden.
    /// </summary>
    private void ShowNodeDetailsGroup()
    {
        UpdateRaidingPartyAvailability();
        
        _isRaidView = false;

        // One value decides two things: which landmark layout is used, and whether the recall
        // button appears.
        bool isScavenging = NodePanelUtility.IsNodeBeingScavenged(_node);

		#region Main Title Group
        ShowTitleGroupInfo();
		#endregion

        enterBaseBtn.gameObject.SetActive(ViewModel.IsHome);
        attackNodeBtn.gameObject.SetActive(ViewModel.IsAttackable);
        scoutBtn.gameObject.SetActive(ViewModel.IsScoutable);
        scavengeBtn.gameObject.SetActive(ViewModel.IsScavengeable);
        reinforceBtn.gameObject.SetActive(ViewModel.IsReinforceable);
        targetName.text = ViewModel.TargetName;

        Rewards.Hide();
        if (ViewModel.HasRewards)
        {
            Rewards.ShowRewards(ViewModel.Rewards);
        }

        // The home node takes precedence over node type. A NodeType with no matching case gets no
        // layout update, so the groups keep their previous state.
        if (ViewModel.IsHome)
        {
            UpdateLayoutsWithType(Type.Home);
        }
        else
        {
            switch (_node.NodeType)
            {
                case ServerData.Map.Nodes.NodeType.Resource:
                    UpdateLayoutsWithType(Type.Resources);
                    break;
                case ServerData.Map.Nodes.NodeType.Character:
                    UpdateLayoutsWithType(Type.Player);
                    break;
                case ServerData.Map.Nodes.NodeType.Landmark:
                    // A landmark the player is currently scavenging shows their own occupying
                    // party. Any other landmark uses the empty-landmark layout.
                    if (isScavenging)
                    {
                        UpdateLayoutsWithType(Type.LandmarkOccupiedMe);
                    }
                    else
                    {
                        UpdateLayoutsWithType(Type.LandmarkEmpty);
                    }
                    break;
                case ServerData.Map.Nodes.NodeType.Mission:
                    UpdateLayoutsWithType(Type.Mission);
                    break;
                case ServerData.Map.Nodes.NodeType.InfestedCache:
                    UpdateLayoutsWithType(Type.InfestedCache);
                    break;
            }
        }

        _canScavenge = NodePanelUtility.CanNodeBeScavenged(_node);

        returnBtn.gameObject.SetActive(isScavenging);
        launchBtn.gameObject.SetActive(false);
	}

	/// <summary>
	/// Hides every optional group. Each layout branch then re-enables only what it needs.
	/// targetGroup and the action buttons are left unchanged here.
	/// </summary>
	private void SetDefaultlayout()
	{
		targetPartyInfoGroup.SetActive( false );
		targetTitleGroup.gameObject.SetActive( false );
		scoutTxt.gameObject.SetActive( false );
		resourceItem.gameObject.SetActive( false );
		powerItem.gameObject.SetActive( false );
		xpItem.gameObject.SetActive( false );
		
		occupierTitleGroup.SetActive( false );
		myOccupyingTitle.gameObject.SetActive( false );
		containsGroup.gameObject.SetActive( false );
		containsHeader.gameObject.SetActive(false);
		resourceCostGroup.SetActive( false );
		missionRewardsGroup.gameObject.SetActive( false );
		myRaidingPartyGroup.SetActive( false );
		myRaidingStatsGroup.SetActive( false );
		boxContainer.SetActive( false );
		pickingPeopleGroup.SetActive( false );
		scoutTxt.gameObject.SetActive(false);
		missionBtn.gameObject.SetActive( false );
        missionLockedBtn.gameObject.SetActive(false);
		benefitsGroup.SetActive( false );
	}

	// Active buttons
	private void UpdateLayoutsWithType(Type layoutType)
	{
        // Shared reset run before every layout, StopFormingParty included. It hides the challenge
        // and battle views and returns the three stat cells to march speed, power and load at the
        // default cell width.
        MissionChallenge.Hide();
		LandmarkBattle.Hide();

        statItemObjs[0].SetStatIconNameWithType(SurvivorBase.Stat.MarchSpeed);
        statItemObjs[1].SetStatIconNameWithType(SurvivorBase.Stat.Power);
        statItemObjs[2].SetStatIconNameWithType(SurvivorBase.Stat.Load);

        statItemObjs[0].gameObject.SetActive(true);
        statItemObjs[1].gameObject.SetActive(true);
        statItemObjs[2].gameObject.SetActive(true);

        // 342 is the default stat cell width. The Mission branch widens the cells to 500 for its
        // requirement cells.
        Vector2 temp = myPartyStatsGroup.cellSize;
		temp.x = 342;
		myPartyStatsGroup.cellSize = temp;

        myPartyTitle.text = "My Party:";

		// Skipping the default hiding for StartSendingParty leaves the node details visible while
		// the picking groups are added.
		if( layoutType != Type.StartSendingParty)
		{
			SetDefaultlayout();
		}

		if (layoutType == Type.Home)
		{
			targetGroup.SetActive( true );
			containsGroup.SetActive( true );
			powerItem.gameObject.SetActive( true );
		}
        else if (layoutType == Type.Resources)
        {
            targetGroup.SetActive(true);
            targetTitleGroup.gameObject.SetActive( true );
            containsGroup.SetActive(true);
            containsHeader.gameObject.SetActive(true);
			resourceItem.gameObject.SetActive( true );
			xpItem.gameObject.SetActive( true );

            ShowResourcesInfo();
        }
        else if ( layoutType == Type.InfestedCache)
        {

			targetGroup.SetActive( true );
			targetTitleGroup.gameObject.SetActive( true );
            containsGroup.SetActive(false);
            containsHeader.gameObject.SetActive(true);

			missionRewardsGroup.SetActive(true);
            
			myPartyTitle.text = "Suggested Party Stats:";
			myRaidingStatsGroup.gameObject.SetActive(true);

			// This cast requires the factory to return an InfestedCacheNodeViewModel for this
			// node. Only the first stat cell stays visible, and it shows the scavenge time.
			statItemObjs[0].SetTime(((InfestedCacheNodeViewModel)ViewModel).ScavengeTime);
			for(int i=1; i<statItemObjs.Length; ++i)
			{
				statItemObjs[i].gameObject.SetActive(false);
			}
		}
		else if ( layoutType == Type.Player)
        {
            targetGroup.SetActive(true);
            containsGroup.SetActive(true);
            powerItem.gameObject.SetActive( true );

            // The scout report is shown only when the latest report's coordinates match this
            // node's tile.
            CheckScoutInfo();
        }
        else if (layoutType == Type.StartSendingParty)
        {
			missionRewardsGroup.gameObject.SetActive(false);

			attackNodeBtn.gameObject.SetActive(false);
			scavengeBtn.gameObject.SetActive(false);
			scoutBtn.gameObject.SetActive(false);
			missionBtn.gameObject.SetActive(false);
			reinforceBtn.gameObject.SetActive(false);
			returnBtn.gameObject.SetActive(false);
			myRaidingPartyGroup.SetActive( true );
			myRaidingStatsGroup.SetActive( true );
			boxContainer.SetActive( true );
			pickingPeopleGroup.SetActive( true );
			// Has an effect only on mission nodes, where the challenge view replaces the party
			// stats group.
			ShowMissionStatChallenge();
		}
		else if (layoutType == Type.StopFormingParty)
		{
			return;
		}
        else if (layoutType == Type.LandmarkEmpty)
        {
            targetGroup.SetActive( true );
            targetTitleGroup.gameObject.SetActive( true );
            occupierName.SetText("NONE");
			
			ShowBenefitsInfo();
			LandmarkBattle.Show(_node as ServerData.Map.Nodes.LandmarkNode);
			
        }
        else if (layoutType == Type.LandmarkOccupiedElse)
        {
			targetGroup.SetActive( true );
			targetTitleGroup.gameObject.SetActive( true );
            occupierName.SetText("One Name");
			containsGroup.SetActive(true);

			occupyingSurvivors[0].gameObject.SetActive(true);
            myOccupyingTitle.gameObject.SetActive( true );
			myOccupyingTitle.SetText("Current occupying raiding party");
            ShowOccupyingParty();

			ShowBenefitsInfo();
			LandmarkBattle.Show(_node as ServerData.Map.Nodes.LandmarkNode);
        }
        else if (layoutType == Type.LandmarkOccupiedMe)
        {
			targetGroup.SetActive( true );
			targetTitleGroup.gameObject.SetActive( true );
			// The player's own display name is used as the occupier, since this layout is chosen
			// only while they are scavenging here.
			occupierName.SetText(Character.Instance.displayName); 
			containsGroup.SetActive(true);

            myOccupyingTitle.gameObject.SetActive( true );
			myOccupyingTitle.SetText("My occupying raiding party");
            ShowOccupyingParty();

			ShowBenefitsInfo();
			LandmarkBattle.Show(_node as ServerData.Map.Nodes.LandmarkNode);

			myPartyTitle.text = "New Party:";
			// Fills the occupying slots from the player's scavenging loadout.
			SetupPlayerOccupyingLoadout();
        }
        else if ( layoutType == Type.Mission )
        {
            // The direct cast holds because ShowNodeDetailsGroup chooses the Mission layout only
            // for Mission node types.
            ServerData.Map.Nodes.MissionNode missionNode = (ServerData.Map.Nodes.MissionNode)_node;
            ServerData.GameData.MissionDescription missionDescription = missionNode.MissionDescription;
            MissionChallenge.ShowChallenge(missionDescription.Challenge.Requirements, false);
            targetGroup.SetActive(true);
			targetTitleGroup.gameObject.SetActive( true );
			containsHeader.gameObject.SetActive(true);
            containsGroup.gameObject.SetActive(true);
			xpItem.gameObject.SetActive( true );
            myPartyTitle.text = "Suggested Party Stats:";
            missionRewardsGroup.SetActive(true);
            resourceCostGroup.SetActive(false);

            MissionStamina missionStamina = Character.Instance.MissionStamina;
            firstCostObj.SetStaminaLabel(missionStamina.Balance);

            // Shows one stat cell per challenge requirement, in order. For example, with 2
            // requirements and 3 cells, cells 0 and 1 take the requirement stats and cell 2 is
            // hidden. Requirements beyond the number of cells are not shown.
            for (int i = 0; i < statItemObjs.Length; i++)
            {
                if (i < missionDescription.Challenge.Requirements.Count)
                {
                    statItemObjs[i].gameObject.SetActive(true);
                    statItemObjs[i].SetStatIconNameWithEmptyStatAndType(missionDescription.Challenge.Requirements[i].Stat);
                }
                else
                {
                    statItemObjs[i].gameObject.SetActive(false);
                }
            }

            Vector2 cellSize = myPartyStatsGroup.cellSize;
            cellSize.x = 500;
            myPartyStatsGroup.cellSize = cellSize;

            ServerData.MissionProgresses.MissionProgresses missionProgresses = Character.Instance.MissionProgresses;
            
            // Exactly one of the begin and locked buttons is shown. The locked button explains the
            // lock with floaty text.
            bool canAttemptMission = missionProgresses.CanAttemptMission(missionDescription.Mission, missionNode.Level);
            missionBtn.gameObject.SetActive(canAttemptMission);
            missionLockedBtn.gameObject.SetActive(!canAttemptMission);

            // The begin button is always labelled with the stamina cost, even when it is hidden.
            missionBtn.Set("Begin Mission", new List<ServerData.Commerce.ICommerceCost>() { missionDescription.StaminaCost }, false);
        }
	}

	/// <summary>
	/// Fills the title, position and level. positionTxt and levelTxt are optional and are skipped
	/// when unassigned. For character nodes, power comes from CharacterDataManager, and an unknown
	/// character shows the power icon with an empty value.
	/// </summary>
	private void ShowTitleGroupInfo()
	{
        titleTxt.text = ViewModel.Title;

		if( positionTxt != null )
            positionTxt.text = LanguageManager.Get("NodeDetailsPosition", _node.Tile.x.ToString(), _node.Tile.y.ToString());

        if ( _node.NodeType == ServerData.Map.Nodes.NodeType.Character)
        {
            ServerData.Map.Nodes.CharacterNode node = (ServerData.Map.Nodes.CharacterNode)_node;
            ServerData.Map.Characters.CharacterData characterData = ServerData.Map.Characters.CharacterDataManager.instance.GetCharacter(node.CharacterId);
            if (characterData != null)
            {
                powerItem.SetStatIconNameWithTypeValue(SurvivorBase.Stat.Power, characterData.Power);
            }
            else
            {
                powerItem.SetStatIconNameWithType(SurvivorBase.Stat.Power);
                powerItem.valueTxt.text = string.Empty;
            }
        }
		
        if(levelTxt!= null)
        {
			levelTxt.text = LanguageManager.Get("NodeDetailsLevel", ViewModel.Level.ToString());
        }
	}

	private void ShowResourcesInfo()
	{
        if ( resourceItem != null )
        {
            // The cast holds because this method is called only from the Resources layout, which
            // is chosen for Resource nodes.
            ServerData.Map.Nodes.ResourceNode node = (ServerData.Map.Nodes.ResourceNode)_node;
            resourceItem.SetStatIconNameWithResourceTypeValue(node.Resource, node.Value);
        }
    }

    #region Occupying Part
	/// <summary>
	/// Switches the target party area from the scouting view to the occupying view.
	/// </summary>
	void ShowOccupyingParty()
	{
		targetPartyInfoGroup.SetActive( true );
		scoutingObj.SetActive( false );
		occupyingObj.SetActive( true );
	}

    /// <summary>
    /// Fills slot 0 with the loadout's council member, and slot i (i ≥ 1) with survivorIDs[i-1].
    /// For example, with 2 survivor IDs and 4 slots, slots 1 and 2 are filled and slot 3 is hidden.
    /// With no loadout the slots are left as they were.
    /// </summary>
    void SetupPlayerOccupyingLoadout()
    {
        Loadout currentLoadout = NodePanelUtility.GetScavengingPartyLoadout(_node);
        if (currentLoadout == null)
        {
            return;
        }

        occupyingSurvivors[0].Set(Character.Instance.FindCouncilMember(currentLoadout.counciId));

        // Show all the remaining ones
        for (int i=1; i<occupyingSurvivors.Length; ++i)
        {
            // The comparison uses <= because slot i reads ID i-1, so the last ID lands in slot
            // survivorIDs.Length.
            if (i <= currentLoadout.survivorIDs.Length)
            {
                occupyingSurvivors[i].gameObject.SetActive(true);
                int survivorId = currentLoadout.survivorIDs[i - 1];
                occupyingSurvivors[i].Set(Character.Instance.FindSurvivor(survivorId));
            }
            else
            {
                occupyingSurvivors[i].gameObject.SetActive(false);
            }
        }
    }
    #endregion

    /// <summary>
    /// Sums the landmark's character buffs per stat. For example, XpPercent buffs of 10 and 5 give
    /// "+15%". Each benefit row appears only when its total is positive, and the group appears if
    /// either row does. The `as` cast assumes a landmark node, because only the landmark layouts
    /// call this method.
    /// </summary>
    private void ShowBenefitsInfo()
	{
        ServerData.Map.Nodes.LandmarkNode node = _node as ServerData.Map.Nodes.LandmarkNode;
        ServerData.Landmark.Landmark landmark = node.GetDescription();

        int characterStats = System.Enum.GetValues(typeof(SurvivorBase.Stat)).Length - 1;   // We don't want a Count stat
        int[] landmarkBonus = new int[characterStats];
        for (int i = 0; i < landmark.characterBuffs.Count; i++)
        {
            landmarkBonus[(int)landmark.characterBuffs[i].stat] += landmark.characterBuffs[i].value;
        }

        bool hasBenefits = false;
        int xpBonus = landmarkBonus[(int)SurvivorBase.Stat.XpPercent];
        int marchSpeedBonus = landmarkBonus[(int)SurvivorBase.Stat.MarchSpeedPercent];

        benefitsXpItem.gameObject.SetActive(xpBonus > 0);
        benefitsXpItem.valueTxt.text = "+" + xpBonus + "%";
        hasBenefits = hasBenefits || xpBonus > 0;

        benefitsMarchSpeedItem.gameObject.SetActive(marchSpeedBonus > 0);
        benefitsMarchSpeedItem.valueTxt.text = "+" + marchSpeedBonus + "%";
        hasBenefits = hasBenefits || marchSpeedBonus > 0;

        benefitsGroup.SetActive(hasBenefits);
	}

    /// <summary>
    /// Also runs as the ScoutReportChanged handler. Only the single latest report is checked, so a
    /// newer report for another tile stops this node's report from being shown.
    /// </summary>
    private void CheckScoutInfo()
    {
        ScoutReport latestScout = Character.Instance.aScoutReport;
        IntVector2 coords = new IntVector2(_node.Tile.x, _node.Tile.y);

        if (latestScout != null && latestScout.node != null && coords == latestScout.node.coords)
        {
            ShowScoutedInfo();
        }
    }

    /// <summary>
    /// Replaces the occupying view with the scout report: the leader, the report's age and the
    /// count of each enemy class.
    /// </summary>
    private void ShowScoutedInfo()
    {
        ScoutReport currentScout = Character.Instance.aScoutReport;

        if (Character.Instance.aScoutReport != null)
        {
            targetPartyInfoGroup.SetActive(true);
            scoutingObj.SetActive(true);
            occupyingObj.SetActive(false);

            SurvivorBase leader = Character.Instance.FindCouncilMember(currentScout.councilId);
			// If the council leader is not found, slot 0 keeps whatever it showed before.
			if(leader != null)
			{
	            occupyingSurvivors[0].Set(leader);
			}

            myOccupyingTitle.gameObject.SetActive(true);
			myOccupyingTitle.SetText("Scouting Report:");

            scoutTxt.gameObject.SetActive(true);
			// The report time is in the past, so its seconds-from-now value is negated to get the
			// age. For example, -120 becomes 120 seconds ago.
			scoutTxt.SetText("Scouted "+ TalreRia.TimeUtil.FormatTimeAgo(System.Convert.ToInt64(currentScout.time.RawSecondsFromNow * -1)));

            SetScoutClassInfo(currentScout.guardCount, guardsObj);
            SetScoutClassInfo(currentScout.assaultCount, assaultObj);
            SetScoutClassInfo(currentScout.scavengerCount, scavengerObj);
            SetScoutClassInfo(currentScout.sniperCount, sniperObj);
        }
    }

    /// <summary>
    /// A count of 0 hides the class row. A positive count shows it as, for example, "x3". A
    /// negative count shows the row without updating its text.
    /// </summary>
    private void SetScoutClassInfo(int count, StatItem classItem)
    {
        classItem.gameObject.SetActive(count != 0);
        if (count > 0)
        {
            classItem.valueTxt.text = "x" + count.ToString();
        }
    }

    /// <summary>
    /// In party-forming mode, mission nodes show the challenge view in its interactive form (flag
    /// true) instead of the generic party stats group.
    /// </summary>
    private void ShowMissionStatChallenge()
    {
        if (_node.NodeType == ServerData.Map.Nodes.NodeType.Mission)
        {
            myRaidingStatsGroup.SetActive(false);
            ServerData.Map.Nodes.MissionNode missionNode = (ServerData.Map.Nodes.MissionNode)_node;
            ServerData.GameData.MissionDescription missionData = missionNode.MissionDescription;
            MissionChallenge.ShowChallenge(missionData.Challenge.Requirements, true);
        }
    }

    /// <summary>
    /// Sets the launch label and interactivity from the free raid count. SetLaunchButtonInteraction
    /// later re-enables the button on every party change, so OnLaunchAttackClick checks the count
    /// again.
    /// </summary>
    private void UpdateRaidingPartyAvailability()
    {
        bool canLaunchAttack = Character.Instance.AvailableRaidingPartyCount() > 0;
        launchBtn.interactable = canLaunchAttack;
        launchBtn.Set(canLaunchAttack ? LAUNCH_BUTTON.Resolved : "No Available Raids", null);
    }
    
	/// <summary>
	/// Leaves the picker by applying the StopFormingParty layout, which hides the picking groups
	/// through the default layout.
	/// </summary>
	private void OnClosePicker()
	{
		UpdateLayoutsWithType(Type.StopFormingParty);
	}

	/// <summary>
	/// Closing also returns every slotted troop to the selector's candidates and cleans up the
	/// selector.
	/// </summary>
	private void OnBackClick()
	{
		Close();
        ResetRaidLaunchUI();
	}

	private void OnAllianceClick()
	{
	}

	/// <summary>
	/// Shared by the attack, scavenge and mission buttons. It runs these gates in order: already
	/// deployed here (landmarks skip this gate), target under a peace shield, free raid count,
	/// landmark guild and lock rules, and finally a confirmation if the player's own shield would
	/// drop. Each failed gate shows a message and stops.
	/// </summary>
	private void OnAttackNodeButtonClick()
	{
        if (!_canScavenge && _node.NodeType != ServerData.Map.Nodes.NodeType.Landmark)
        {
            HudMessagePanel.Build()
                .Title("Already Raiding")
                .Message("You have already deployed a raiding party to this location. You may only deploy one raiding party to a location at a time.")
                .Show();
            return;
        }

        // Present one last messagebox to clairify if a peaceshield will be dropped
        if (_node.NodeType == ServerData.Map.Nodes.NodeType.Character)
        {
            ServerData.Map.Nodes.CharacterNode characterNode = (ServerData.Map.Nodes.CharacterNode)_node;
            // A protected target blocks the attack outright. It shows a three-second message and
            // offers no way to confirm.
            if (characterNode.IsProtected)
            {
                var warningTitle = LanguageManager.Get("NodePanelPeaceShieldWarningTitle");
                var warningText = LanguageManager.Get("NodePanelPeaceShieldWarningBody");
                HudMessagePanel.Build().Title(warningTitle).Message(warningText).ShowTime(3).Show();
                return;
            }
        }

        if (!CheckAvailableRaidingParties())
        {
            return;
        }
        
        if(!CheckLandmarkInteraction(attackNodeBtn.transform.position))
        {
            return;
        }

        // present one last messagebox to clairify if a peaceshield will end up getting removed 
        if (IsAgressiveAttack() && Character.Instance.baseNodeProtectable.IsProtected())
        {
            var confirmTitle = LanguageManager.Get("NodePanelPeaceShieldEndWarningConfirmText");
            var warningTitle = LanguageManager.Get("NodePanelPeaceShieldEndWarningTitle");
            var warningText = LanguageManager.Get("NodePanelPeaceShieldEndWarningBody");
            // The raid view opens only if the player confirms. Cancelling leaves the panel in
            // details mode.
            ConfirmationPopupPanel.Build().Title(warningTitle).Message(warningText).ConfirmText(confirmTitle).OnConfirm(() =>
            {
                SetupNodeAttackView(new RaidLaunchContext(_node));
            }).Show();
        }
        else
        {
            SetupNodeAttackView(new RaidLaunchContext(_node));
        }
    }

    /// <summary>
    /// Blocked while the player is already reinforcing here. Otherwise the launch view opens at
    /// once with an empty slots object, and the server response is deserialized into that same
    /// object when it arrives.
    /// </summary>
    private void OnReinforceButtonClick()
    {
        if (!_canScavenge)
        {
            HudMessagePanel.Build()
                .Title("UL! Busy")
                .Message("Ul! Can't send reinforcements while already reinforcing here.")
                .Show();
            return;
        }
        if (CheckAvailableRaidingParties())
        {
            ServerData.ReinforcementSlots slots = new ServerData.ReinforcementSlots();
            SetupNodeAttackView(new ReinforceLaunchContext(_node, slots));
            RaidingPartyMessages.ReinforcementSlots(_node.Id, 
                (response) => OnReinforcementSlots(response, slots),
                ErrorPanel.DoStandardErrorUnlockUI);
        }
    }

    private void OnReinforcementSlots(NetMsg.Response response, ServerData.ReinforcementSlots slots)
    {
        response.DeserializeInto("slots", slots);
    }

    /// <summary>
    /// Shared gate for attack and reinforce. It shows a two-second message when no raiding party is
    /// free.
    /// </summary>
    private bool CheckAvailableRaidingParties()
    {
        if (Character.Instance.AvailableRaidingPartyCount() <= 0)
        {
            HudMessagePanel.Build()
                .Title("Max Raid Limit Reached")
                .Message("You've already deployed your maximum amount of raiding parties. Upgrade Headquarters to increase this limit.")
                .ShowTime(2.0f)
                .Show();

            return false;
        }
        return true;
    }

    /// <summary>
    /// Non-landmark nodes always pass. For landmarks, a player outside a guild gets a prompt that
    /// opens the guild panel. A locked or infested landmark shows floaty text at the pressed
    /// button's position. That text rises, doubles in size and fades to transparent.
    /// </summary>
    private bool CheckLandmarkInteraction(Vector3 floatyPos)
    {
        if (_node.NodeType == ServerData.Map.Nodes.NodeType.Landmark)
        {
            if (!Account.Instance.InGuild())
            {
                ConfirmationPopupPanel.Build()
                    .TTitle("NodePanelLandmarkNotAlliedWarningTitle")
                    .TMessage("NodePanelLandmarkNotAlliedWarningBody")
                    .ConfirmText(LanguageManager.Get("NodePanelLandmarkNotAlliedWarningConfirm"))
                    .OnConfirm(() => { UIMgr.Instance.TogglePanel(typeof(GuildPanel)); })
                    .Show();

                return false;
            }

            ServerData.Map.Nodes.LandmarkNode node = _node as ServerData.Map.Nodes.LandmarkNode;
            ServerData.Landmark.Landmark landmark = node.GetDescription();

            if (landmark.IsLocked)
            {
                string lockedText = LanguageManager.Get("NodePanelLandmarkLockedFloaty");
                FloatyTextManager.instance.ShowUIText(new FloatyTextData(lockedText, floatyPos, 0, new Vector3(0, 20, 0),
                    TextStylerTWD.StyleType.NormalBody,
                    new FloatyTextScaleEffect(Vector3.one, new Vector3(2, 2, 2))
                    , new FloatyTextColorEffect(Color.white, new Color(1, 1, 1, 0))
                    ));
                return false;
            }

            if (landmark.IsInfested)
            {
                string lockedText = LanguageManager.Get("NodePanelLandmarkClosedFloaty");
                FloatyTextManager.instance.ShowUIText(new FloatyTextData(lockedText, floatyPos, 0, new Vector3(0, 20, 0),
                    TextStylerTWD.StyleType.NormalBody,
                    new FloatyTextScaleEffect(Vector3.one, new Vector3(2, 2, 2))
                    , new FloatyTextColorEffect(Color.white, new Color(1, 1, 1, 0))
                    ));
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Character and landmark targets always count as aggressive. A resource node counts only if
    /// its tile has an occupying character. Missions, caches, and resource tiles with no tile data
    /// do not count.
    /// </summary>
    private bool IsAgressiveAttack()
    {
        if (_node.NodeType == ServerData.Map.Nodes.NodeType.Character)
        {
            return true;
        }

        if (_node.NodeType == ServerData.Map.Nodes.NodeType.Landmark)
        {
            return true;
        }

        if (_node.NodeType == ServerData.Map.Nodes.NodeType.Resource)
        {
            ServerData.Map.Tiles.ITileData tileData = ServerData.Map.Tiles.TileDataManager.instance.GetTileData(_node.Tile);
            if (tileData != null)
            {
                return tileData.OccupyingCharacter != null;
            }
        }
        return false;
    }

	/// <summary>
	/// Counts available survivors and critically wounded survivors across the whole roster. For
	/// example, 3 available and 1 critical opens the raid view, and 2 and 2 shows the infirmary
	/// prompt. Zero available, or fewer available than critical (for example 1 and 2), shows the
	/// recruit prompt.
	/// </summary>
	private void SetupNodeAttackView(IPartyLaunchContext context)
    {
        _launchContext = context;
        
        // Check if the player has any survivors at all before showing the launch piece
        // and update the selection view with their survivors if ready.
        int criticalCount = 0;
        int healthyCount = 0;

        for (int i = 0; i < Character.Instance.survivors.Count; ++i)
        {
            SurvivorBase survivor = Character.Instance.survivors[i];

            if(survivor.Available == true)
                ++healthyCount;

			if(survivor.IsCriticallyWounded == true)
            {
                ++criticalCount;
            }
        }
        if (healthyCount > 0 && criticalCount < healthyCount)
        {
            _isRaidView = true;
            launchBtn.gameObject.SetActive(true);

            // Slots are reset and focused before the layout switch. The StartSendingParty layout
            // then adds the picking groups on top of the current details.
            InitializeRaidLaunchUI();
            UpdateLayoutsWithType(Type.StartSendingParty);
        }
        else if (healthyCount > 0 && criticalCount == healthyCount)
        {
            // Show Messagebox pointing the user towards their survivor roster
            ConfirmationPopupPanel.Build()
                .Title("No Available Survivors")
                .Message("All of your Survivors are injured. Heal them at an Infirmary.")
                .ConfirmText("Show Me")
                .OnConfirm(OnSurvivorClick)
                .CancelText("Later").Show();
        }
        else
        {
            // Show Messagebox pointing the user towards a potential recruit
            ConfirmationPopupPanel.Build()
                .Title("No Survivors")
                .Message("You don't have any Survivors. Search for and recruit Survivors via the Broadcast Tower.")
                .ConfirmText("Show Me")
                .OnConfirm(OnRecruitClick)
                .CancelText("Later")
                .Show();
        }
    }

    private void OnSurvivorClick()
    {
        SurvivorsRosterPanel.View();
    }

    private void OnRecruitClick()
    {
        UIMgr.Instance.TogglePanel(typeof(RecruitPanel));
    }
	
    /// <summary>
    /// Asks the server to cancel scavenging here, and closes the panel only after a successful
    /// response.
    /// </summary>
    private void OnRecallButtonClick()
    {
        RaidingPartyMessages.CancelScavenging(_node.Id,
        (response) =>
        {
            OnBackClick();
        }, ErrorPanel.DoStandardError);
    }
	/// <summary>
	/// Missions take the same gated attack path as other nodes.
	/// </summary>
	private void OnMissionBtnClick()
	{
		OnAttackNodeButtonClick();
	}

	private void OnMissionLockedBtnClick()
	{
		
		string text = LanguageManager.Get("NodePanelMissionLocked", _node.Level - 1);
		
		// The locked-mission message rises from the locked button, doubles in size and fades to
		// transparent.
		FloatyTextManager.instance.ShowUIText(new FloatyTextData(text, missionLockedBtn.transform.position, 0, new Vector3(0, 20, 0),
            TextStylerTWD.StyleType.NormalBody,
            new FloatyTextScaleEffect(Vector3.one, new Vector3(2,2,2))
            ,new FloatyTextColorEffect(Color.white, new Color(1,1,1,0))
            ));
	}

	/// <summary>
	/// Raises the base fade event before closing the panel.
	/// </summary>
	private void OnEnterBase()
	{
        GameEventManager.Raise(GameViewEvent.BaseFade);
        Close();
	}

	private void OnClassInfoClick()
	{
		Debug.Log("info button click");
		ClassCounterPanel.ShowPanel();
	}
#region Troop Slots

    /// <summary>
    /// Returns the focused slot's current occupant first, so a swap puts that troop back among the
    /// candidates. It then places the chosen troop, moves focus to the next empty slot and
    /// recomputes the stats.
    /// </summary>
    void OnSurvivorChosen(SurvivorBase troop)
    {
        // return previous occupant if this will become a swap
        OnSurvivorReturned();
        _emphasizedTroop.SetTroop(troop);
        TryAdvanceToNextOpenSlot(_emphasizedTroop);
        OnPartyChanged();
    }

    /// <summary>
    /// Does nothing for an empty slot. Otherwise it returns the occupant to the selector's
    /// candidates, clears the slot and recomputes the stats.
    /// </summary>
    void OnSurvivorReturned()
    {
        if (_emphasizedTroop.Occupied)
        {
            survivorSelector.ReturnToCandidates(_emphasizedTroop.troop);
            _emphasizedTroop.SetTroop(null);
            OnPartyChanged();
        }
    }

    /// <summary>
    /// Makes one pass from slot 1 and moves each empty slot's right neighbour one step left. For
    /// example, [C, -, -, S] becomes [C, -, S, -], so a gap of two slots closes by only one
    /// position per call.
    /// </summary>
    void FillSurvivorSlotsFromLeft()
    {
        for (int i = 1; i < troopSlotDisplays.Length; ++i)
        {
            TroopSlotDisplay display = troopSlotDisplays[i];
            if (display.troop == null && i < troopSlotDisplays.Length - 1)
            {
                TroopSlotDisplay nextDisplay = troopSlotDisplays[i + 1];
                display.SetTroop(nextDisplay.troop);
                nextDisplay.SetTroop(null);
            }
        }
    }

    /// <summary>
    /// Clears every slot and makes each slot's buttons call SetTroopSlotFocus with that slot.
    /// </summary>
    void SetupTroopSlotButtons()
    {
        for (int i = 0; i < troopSlotDisplays.Length; ++i)
        {
            troopSlotDisplays[i].SetTroop(null);
            troopSlotDisplays[i].SetButtons(SetTroopSlotFocus);
        }
    }

    /// <summary>
    /// ReferenceEquals checks the plain reference and so bypasses Unity's overloaded null test. The
    /// previous slot type decides whether the selector has to be refilled.
    /// </summary>
    void SetTroopSlotFocus(TroopSlotDisplay displayToEmphasize)
    {
        TroopSlotDisplay.Type prevType = TroopSlotDisplay.Type.Invalid;
        if (!object.ReferenceEquals(null, _emphasizedTroop))
        {
            prevType = _emphasizedTroop.type;
        }

        _emphasizedTroop = displayToEmphasize;
        // Selected() still reflects the old selection here, because the loop below updates it.
        // Tapping a slot that is already focused and occupied therefore empties that slot.
        if (_emphasizedTroop.Occupied && _emphasizedTroop.Selected())
        {
            OnSurvivorReturned();
        }
        for (int i = 0; i < troopSlotDisplays.Length; ++i)
        {
            troopSlotDisplays[i].SetSelected(object.ReferenceEquals(troopSlotDisplays[i], displayToEmphasize));
            if (troopSlotDisplays[i].removeIcon != null)
            {
                troopSlotDisplays[i].removeIcon.SetActive(false);
            }
        }
        // The selector is refilled only when focus moves to a slot of a different type. Moving
        // between two survivor slots keeps the current candidate list.
        if (prevType != _emphasizedTroop.type)
        {
            InitializeTroopSelector(_emphasizedTroop.type);
        }

        // Only the focused slot, and only if occupied, shows its remove icon. The loop above hides
        // every other icon.
        if (_emphasizedTroop.Occupied && _emphasizedTroop.removeIcon != null)
        {
            _emphasizedTroop.removeIcon.SetActive(true);
        }
    }

    /// <summary>
    /// Fills the selector with raidable council or raidable survivors, along with the troops
    /// already slotted for that type. Any other type leaves the selector unchanged.
    /// </summary>
    void InitializeTroopSelector(TroopSlotDisplay.Type type)
    {
        if (type == TroopSlotDisplay.Type.Council)
        {
            selectorHeaderTxt.text = "Select Council";
            // The selector object is shown while a council slot is focused, filled with council
            // candidates.
            survivorSelector.gameObject.SetActive(true);
            survivorSelector.Set(Character.Instance.RaidableCouncil(), SlottedTroops(type), SurvivorBase.Class.Council);
        }
        else if (type == TroopSlotDisplay.Type.Survivor)
        {
            selectorHeaderTxt.text = "Select Survivors";
            survivorSelector.gameObject.SetActive(true);
            survivorSelector.Set(Character.Instance.RaidableSurvivors(), SlottedTroops(type), SurvivorBase.Class.Survivor);
        }
    }

    /// <summary>
    /// Returns every occupant to the candidates and clears focus. If initFocus is set, it then
    /// focuses the first empty slot, starting from slot 0. Stats are recomputed either way.
    /// </summary>
    void ResetTroopSlots(bool initFocus)
    {
        for (int i = 0; i < troopSlotDisplays.Length; ++i)
        {
            if (troopSlotDisplays[i].Occupied)
            {
                survivorSelector.ReturnToCandidates(troopSlotDisplays[i].troop);
                troopSlotDisplays[i].SetTroop(null);
            }
        }
        _emphasizedTroop = null;
        if (initFocus)
        {
            TryAdvanceToNextOpenSlot(troopSlotDisplays[0], true);
        }
        OnPartyChanged();
    }

    /// <summary>
    /// Scans at most Length-1 slots, starting just after afterSlot and wrapping at the end. For
    /// example, with 4 slots and afterSlot at index 1, it checks slots 2, 3 and 0. With initFocus
    /// it checks slots 0, 1 and 2. If afterSlot is not in the array, IndexOf gives -1 and the scan
    /// starts at 0. If no empty slot is found, focus does not change.
    /// </summary>
    void TryAdvanceToNextOpenSlot(TroopSlotDisplay afterSlot, bool initFocus=false)
    {
        int index = -1;
        if(afterSlot != null)
        {
            index = System.Array.IndexOf<TroopSlotDisplay>(troopSlotDisplays, afterSlot);
        }

        index++;
        if(initFocus)
        {
            index = 0;
        }

        bool advanced = false;
        for (int i = (troopSlotDisplays.Length-1); !advanced && i > 0; i--)
        {
            if(index == troopSlotDisplays.Length)
            {
                index = 0;
            }
            if(troopSlotDisplays[index].Empty)
            {
                advanced = true;
            }
            else
            {
                index++;
            }
        }
        if(advanced)
        {
            SetTroopSlotFocus(troopSlotDisplays[index]);
        }
    }

    /// <summary>
    /// True only for exactly one occupied council slot. Zero or two council slots both give false.
    /// </summary>
    bool PartyHasCouncil()
    {
        int count = 0;
        for (int i = 0; i < troopSlotDisplays.Length; ++i)
        {
            if (troopSlotDisplays[i].Occupied && troopSlotDisplays[i].IsCouncil)
            {
                count++;
            }
        }
        return (count == 1);
    }

    bool PartyHasSurvivor()
    {
        int count = 0;
        for (int i = 0; i < troopSlotDisplays.Length; ++i)
        {
            if (troopSlotDisplays[i].Occupied && troopSlotDisplays[i].IsSurvivor)
            {
                count++;
            }
        }
        return count > 0;
    }

    /// <summary>
    /// With includeCouncil false, only non-council occupied slots are counted.
    /// </summary>
    int PartySize(bool includeCouncil)
    {
        int count = 0;
        for (int i = 0; i < troopSlotDisplays.Length; ++i)
        {
            if (troopSlotDisplays[i].Occupied)
            {
                if (includeCouncil || !troopSlotDisplays[i].IsCouncil)
                {
                    ++count;
                }
            }
        }
        return count;
    }

    /// <summary>
    /// Returns the occupants of slots of the given type, in slot order.
    /// </summary>
    public List<SurvivorBase> SlottedTroops(TroopSlotDisplay.Type type)
    {
        List<SurvivorBase> slotted = new List<SurvivorBase>();
        for (int i = 0; i < troopSlotDisplays.Length; ++i)
        {
            if (troopSlotDisplays[i].Occupied && troopSlotDisplays[i].type == type)
            {
                slotted.Add(troopSlotDisplays[i].troop);
            }
        }
        return slotted;
    }
#endregion

    /// <summary>
    /// Recomputes the party stats. Talents from every party member go into one list, and each troop
    /// applies those it finds relevant, so one member's talent can boost another. For each stat,
    /// the troop's base value is multiplied by 1 + (talent bonus + character buff) / 100, and the
    /// results are summed across the party.
    /// </summary>
    void OnPartyChanged()
    {
        // Sum up the survivor's stat and the "All stats" bonus
        Blackboard blackboard = new Blackboard();
        // The blackboard, built from the attacker role and the node type, is passed to each
        // troop's talent collection.
        blackboard.role = TalentRole.Attacker;
        blackboard.location = _node.NodeType;

        System.Array.Clear(partyTotal,    0, (int)SurvivorBase.Stat.Count);
        System.Array.Clear(isStatBuffed,  0, (int)SurvivorBase.Stat.Count);
        System.Array.Clear(nodeMax,       0, (int)SurvivorBase.Stat.Count);
        System.Array.Clear(characterBonus, 0, (int)SurvivorBase.Stat.Count);
        
        // Calculate party totals
        List<Talent> talents = new List<Talent>();
        for (int i = 0; i < troopSlotDisplays.Length; ++i)
        {
            if (troopSlotDisplays[i].Occupied == false)
            {
                continue;
            }

            troopSlotDisplays[i].troop.CollectTalentsRelevantToBlackboard(ref talents, blackboard);
        }
        
        // Find character-level, what's getting a potential talent bonus
        List<CharacterBuff> characterBuffs = Character.Instance.buffs;
        for (int i = 0; i < characterBuffs.Count; ++i)
        {
            int statIdx = (int)characterBuffs[i].stat;
            // Buff stats at or beyond the Count member would fall outside the per-stat arrays, so
            // they are skipped.
            if (statIdx >= (int)SurvivorBase.Stat.Count)
            {
                continue;
            }
            isStatBuffed[statIdx] = true;
            characterBonus[statIdx] += characterBuffs[i].value;
        }

        for (int i = 0; i < troopSlotDisplays.Length; ++i)
        {
            if (troopSlotDisplays[i].Occupied == false)
            {
                continue;
            }

            SurvivorBase troop = troopSlotDisplays[i].troop;
            System.Array.Clear(survivorBonus, 0, (int)SurvivorBase.Stat.Count);

            // Calculate survivor talent bonus values..
            for (int t= 0; t < talents.Count; ++t)
            {
                int targetStat = (int)talents[t].stat;
                if (targetStat >= (int)SurvivorBase.Stat.Count)
                {
                    continue;
                }
                Talent talent = talents[t];
                if (troop.IsTalentRelevant(talent))
                {
                    // A stat is marked buffed once any relevant talent targets it, even if the
                    // bonus value adds up to zero.
                    isStatBuffed[targetStat] = true; 
                    survivorBonus[targetStat] += talent.value; 
                }
            }

            // Add the total of this survivor class to the group total
            // where the talent bonus are added.
            for (int t = 0; t < troop.stats.Count; ++t)
            {
                int statIdx = (int)troop.stats[t].stat;
                if (statIdx >= (int)SurvivorBase.Stat.Count)
                {
                    continue;
                }
                float baseValue = troop.stats[t].value;
                // For example, base power 50 with a 10 talent bonus and a 20 character bonus gives
                // 50 × 1.3 = 65.
                float bonusMult = (1 + ((float)(survivorBonus[statIdx] + characterBonus[statIdx])) / 100.0f);
                partyTotal[statIdx] += (baseValue * bonusMult);
            }
        }

        // Save limit values to clamp the node's party total 
        ServerData.Map.Nodes.ResourceNode resourceNode = _node as ServerData.Map.Nodes.ResourceNode;
        // Only resource nodes set a cap, which is the Load stat limited by the node's resource
        // value. Every other stat is passed a max of 0.
        if (resourceNode != null)
        {
            nodeMax[(int)SurvivorBase.Stat.Load] = resourceNode.Value;
        }

        SetStatItems(statItemObjs);
        // The challenge cells are updated only while the challenge view is active, which is the
        // case for missions in the launch view.
        if (MissionChallenge.gameObject.activeSelf == true)
        {
            SetStatItems(MissionChallenge.StatItemDisplays);
        }

        // Update UI with the values
        SetLaunchButtonInteraction();
    }

    /// <summary>
    /// March speed is shown as travel time: distance divided by speed, with speed floored at 1,
    /// rounded up. For example, distance 250 at speed 60 gives 4.17, shown as 5 seconds, and speed
    /// 0 gives 250 seconds. Gather speed uses its own display format, and every other stat shows
    /// its value against the node cap.
    /// </summary>
    void SetStatItems(StatItem[] statItems)
    {
        for (int i = 0; i < statItems.Length; ++i)
        {
            int statIdx = (int)statItems[i].Stat;
            if (statIdx >= (int)SurvivorBase.Stat.Count)
            {
                continue;
            }
            StatItem statItem = statItems[i];
            statItem.SetValueBuffState(isStatBuffed[statIdx]);
            if (statItem.Stat == SurvivorBase.Stat.MarchSpeed)
            {
                float travelDistance = _node.MarchDistanceToNode(Character.Instance.worldTile);
                float marchSpeed     = Mathf.Max(1, partyTotal[statIdx]);
                int secondsTravel    = Mathf.CeilToInt(travelDistance / marchSpeed);

				string valueString = Timestamp.FormatSecondsFromNow(secondsTravel);
                statItem.SetValue(valueString, string.Empty);
            }
            else if (statItem.Stat == SurvivorBase.Stat.GatherSpeed)
                statItem.SetStatIconnameWithTypeValueStr(SurvivorBase.Stat.GatherSpeed, StatEntry.ToDisplayValueString(SurvivorBase.Stat.GatherSpeed, partyTotal[statIdx]));
            else
                statItem.SetValue(partyTotal[statIdx], (float)nodeMax[statIdx]);
        }
    }
    
    /// <summary>
    /// Always enables the launch button. Party validity and the raid limit are checked only when it
    /// is pressed.
    /// </summary>
    private void SetLaunchButtonInteraction()
    {
        launchBtn.interactable = true;
    }

    /// <summary>
    /// The survivor selector is set up first. ResetTroopSlots then clears focus, so focusing the
    /// first empty slot sees a type change and refills the selector for that slot's type.
    /// </summary>
    private void InitializeRaidLaunchUI()
    {
        InitializeTroopSelector(TroopSlotDisplay.Type.Survivor);
        ResetTroopSlots(true);
    }

    /// <summary>
    /// Returns all slotted troops without moving focus, then lets the selector clean up.
    /// </summary>
    private void ResetRaidLaunchUI()
    {
        ResetTroopSlots(false);
        survivorSelector.Cleanup();
    }

    /// <summary>
    /// Collects the slotted council ID (if several council slots are filled, the last one wins) and
    /// the survivor IDs. A party needs at least one non-council member and exactly one council
    /// member. The free raid count is checked again because it may have changed since the view
    /// opened. Close is passed to the context as its completion callback.
    /// </summary>
    private void OnLaunchAttackClick()
    {
        int councilId = -1;
        List<int> survivorIds = new List<int>();
        for (int i = 0; i < troopSlotDisplays.Length; ++i)
        {
            if (troopSlotDisplays[i].Occupied == false)
            {
                continue;
            }
            if (troopSlotDisplays[i].IsCouncil)
            {
                councilId = troopSlotDisplays[i].troop.id;
            }
            else if (troopSlotDisplays[i].IsSurvivor)
            {
                survivorIds.Add(troopSlotDisplays[i].troop.id);
            }
        }
        
        if (PartySize(false) <= 0 || !PartyHasCouncil() || councilId == -1)
        {
            ConfirmationPopupPanel.Build()
                .Title("Invalid Raiding Party")
                .Message("Every raiding party must have one Council Member and at least one Survivor.")
                .ConfirmText("Okay").UseBigConfirm(true)
                .Show();
            return;
        }
        if (Character.Instance.AvailableRaidingPartyCount() <= 0)
        {
            ConfirmationPopupPanel.Build()
                .Title("Max Raid Limit Reached")
                .Message("You've already deployed your maximum amount of raiding parties. Upgrade Headquarters to increase this limit.")
                .ConfirmText("Okay")
                .UseBigConfirm(true)
                .Show();
            return;
        }
        
        _launchContext.Launch(survivorIds, councilId, Close);
    }

    /// <summary>
    /// Landmark guild and lock rules apply to scouting as well. The panel closes only after the
    /// server confirms the scout launch.
    /// </summary>
    private void OnScoutNodeButtonClick()
    {
        if (!CheckLandmarkInteraction(scoutBtn.transform.position))
        {
            return;
        }
		RaidingPartyMessages.LaunchScout(_node.Id,
			(response) =>
			{
				OnBackClick();
			}, ErrorPanel.DoStandardError
		);
    }
}
