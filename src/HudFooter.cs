/*
 * Bottom HUD bar that wires the view, panel and map tool buttons and keeps the notification badges
 * and threat button in step with character, mailbox and building events. Init must run for the
 * subscriptions to exist, and OnDestroy removes the same handlers. SetBaseView and SetMapView swap
 * which buttons show, and the map rollout shows only in map view. The map tools move the camera to
 * each landmark in turn or to a nearby mission node, and NearestZoom picks a step from zoomLevels.
 */
using ServerData.Map.Nodes;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Mailbox;
using System.Collections;
using UI.FloatyText;
using AlvaTra.UI.Scripts.HUD;
using Core.Utility.GameEvents;
using UI.Panels;

public class HudFooter : MonoBehaviour
{
	//region serialized fields

	//map buttons
	[Header("Map Buttons")]
	public Button baseButton;

	//region base buttons
	[Header("Base Buttons")]
	public Button mapButton;
	public Button councilButton;

	//region shared buttons
	[Header("Shared HUD Buttons")]
	public Button allianceButton;
	public Button mailButton;
	public Button itemsButton;
	public ThreatsButton threatsBtn;
    public Button chatBtn;

	/// <summary>
	/// Flipped by OnPlusClick; HideAll sets it true and then flips it, so every view change leaves
	/// it false.
	/// </summary>
	private bool menuRolloutToggle = false;

	//unread bubbles
	[Header("Notifications")]
	public NotificationIcon baseNotification;
	public NotificationIcon mapNotification;	
	public NotificationIcon councilNotification;
	public NotificationIcon allianceNotification;
	public NotificationIcon mailNotification;
	public NotificationIcon itemsNotification;
	public NotificationIcon chatNotification;

	//map rollout
	[Header("Map Rollout")]
	public Button gotoButton;
	public Button filterButton;
	public Button landmarkButton;
	public Button missionButton;
	/// <summary>
	/// Zoom steps that NearestZoom compares against MapCamera.percentZoom.
	/// </summary>
	public float[] zoomLevels;
	public GameObject mapRolloutObj;

	//endregion serialized fields

	//region private variables

	private int _lastLandmarkIndex;

	/// <summary>
	/// When true, the next mission search starts at the player's current ClearWalkers level;
	/// OnMissionClick flips it on each click.
	/// </summary>
	private bool tryCurrentMissionLevel = true;
	//endregion

	//region creation/destruction
	public void Init()
	{
		//base view
		baseButton.onClick.AddListener(OpenBaseView);

		//map view
		mapButton.onClick.AddListener(OpenMapView);
		councilButton.onClick.AddListener(OnCouncilClick);

        chatBtn.onClick.AddListener(OnChatClick);

		//common
		allianceButton.onClick.AddListener(OnAllianceClick);
		itemsButton.onClick.AddListener(OnItemsClick);
		mailButton.onClick.AddListener(OnMailClick);

		//map rollout buttons
		gotoButton.onClick.AddListener(OnGotoClick);
		filterButton.onClick.AddListener(OnFilterClick);
		landmarkButton.onClick.AddListener(OnLandmarkClick);
		missionButton.onClick.AddListener(OnMissionClick);

		// Badges start at zero, and real counts arrive through the events below and the delayed
		// update.
		baseNotification.SetCount(0);
		mapNotification.SetCount(0);
		councilNotification.SetCount(0);
		allianceNotification.SetCount(0);
		mailNotification.SetCount(0);
		itemsNotification.SetCount(0);
		chatNotification.SetCount(0);
		Character.Instance.ThreatsChanged += OnThreatsChanged;
		Account.Instance.mailbox.OnCountChanges += OnMailboxChanged;
		Character.Instance.ObjectiveChainsChanged += OnObjectiveChainsUpdated;
		Character.Instance.BuildingsChanged += OnBuildingsUpdated;
		GameEventManager.AddListener<ForceHudFooterUpdateEvent>( ForceHudFooterUpdate );

		// Runs ForceHudFooterUpdate once, three seconds after Init.
		StartCoroutine(DelayedFooterUpdate());
	}

	private void OnDestroy()
	{
		Character.Instance.ThreatsChanged -= OnThreatsChanged;
		Account.Instance.mailbox.OnCountChanges -= OnMailboxChanged;
		Character.Instance.ObjectiveChainsChanged -= OnObjectiveChainsUpdated;
		Character.Instance.BuildingsChanged -= OnBuildingsUpdated;
		GameEventManager.RemoveListener<ForceHudFooterUpdateEvent>( ForceHudFooterUpdate );
	}

	private IEnumerator DelayedFooterUpdate()
	{
		//HACK - This prevents CIB ints from showing up all the time when it shouldn't
		yield return Yielders.Seconds(3f);
		ForceHudFooterUpdate(null);
	}

	/// <summary>
	/// Recomputes the threat button and the mail, council and base badges; the event argument is
	/// unused, so the delayed update can pass null.
	/// </summary>
	private void ForceHudFooterUpdate( ForceHudFooterUpdateEvent forceEvent )
	{
		OnThreatsChanged();
		OnMailboxChanged();
		OnObjectiveChainsUpdated();
		OnBuildingsUpdated();
	}

	private void OpenBaseView()
	{
		GameEventManager.Raise<GameViewEvent>(GameViewEvent.BaseFade);
	}

	private void OpenMapView()
	{
		GameEventManager.Raise<GameViewEvent>(GameViewEvent.MapNoFade);
	}
	//end creation/destruction
	//region updates
	private void HideAll()
	{
		baseButton.gameObject.SetActive(false);
		mapButton.gameObject.SetActive(false);

		itemsButton.gameObject.SetActive(false);
		mailButton.gameObject.SetActive(false);

		// Set to true so that OnPlusClick flips it back to false.
		menuRolloutToggle = true;
		OnPlusClick();
	}

	public void SetBaseView()
	{
		HideAll();

		mapRolloutObj.SetActive(false);

		mapButton.gameObject.SetActive(true);
		itemsButton.gameObject.SetActive(true);
		mailButton.gameObject.SetActive(true);
	}

	public void SetMapView()
	{
		HideAll();

		baseButton.gameObject.SetActive(true);
		mapRolloutObj.SetActive(true);

		itemsButton.gameObject.SetActive(true);
		mailButton.gameObject.SetActive(true);
	}
	//endregion updates
	//region UI Callbacks
	private void OnCouncilClick()
	{
		// An active council toggles the roster panel; in any other state the camera goes to the
		// council building.
		BuildingState state = Character.Instance.BuildingManager.CouncilManagement().GetBuildingState();
		if (state == BuildingState.Active)
		{
			UIMgr.Instance.TogglePanel(typeof(CouncilMemberRosterPanel));
		}
		else
		{
			BuildingManager.GoTo( Character.Instance.BuildingManager.CouncilManagement() );
		}
	}

    private void OnChatClick()
    {
        UIMgr.Instance.TogglePanel(typeof(ChatPanel));
    }

	private void OnItemsClick()
	{
		InventoryPanel.View();
	}

	private void OnAllianceClick()
	{
		UIMgr.Instance.TogglePanel(typeof(GuildPanel));
	}

	private void OnMailClick()
	{
		UIMgr.Instance.TogglePanel(typeof(MailPanel));
	}

	private void OnGotoClick()
	{
		UIMgr.Instance.TogglePanel(typeof(HudOverviewMap));
	}
	private void OnFilterClick()
	{
		UIMgr.Instance.TogglePanel(typeof(FilterPanel));
	}

	private void OnLandmarkClick()
	{
		var landmarks = GameData.Instance.landmarks;
		if (landmarks.landmarks.Count > 0)
		{
			// Wraps to the first landmark past the end; with three landmarks, clicks visit 0, 1,
			// 2, 0.
			if (_lastLandmarkIndex > landmarks.landmarks.Count - 1)
			{
				_lastLandmarkIndex = 0;
			}

			var landmark = landmarks.landmarks[_lastLandmarkIndex++];
			MapCamera.Instance.Goto(landmark.tile, 0.4f);
			// Keeps the button disabled for 10 s after each jump.
			StartCoroutine(LandmarkButtonFloodGate());
		}
	}

	private IEnumerator LandmarkButtonFloodGate()
	{
		landmarkButton.interactable = false;
		yield return Yielders.Seconds(10);
		landmarkButton.interactable = true;
	}

	private void OnMissionClick()
	{
		var c = Character.Instance;
		var level = c.MissionProgresses.ProgressForType(MissionType.ClearWalkers);
		INodeData closest = null;
		// With level 3 and the flag true, level 3 is searched first and level 2 only if that finds
		// nothing; at level 1, level 1 is searched on every click.
		if (level == 1 || tryCurrentMissionLevel)
		{
			closest = ClosestMission(c.worldTile, level);
		}

		// Flipping the flag makes the next click skip the current level and search level - 1
		// directly.
		tryCurrentMissionLevel = !tryCurrentMissionLevel;
		// Levels of 1 or below have no lower level to fall back to.
		if (closest == null && level > 1)
		{
			closest = ClosestMission(c.worldTile, level - 1);
		}

		if (closest == null)
		{
			SingletonMonoBehaviour<FloatyTextManager, DontCreateOnRequest>.instance.ShowUIText(new FloatyTextData(
				LanguageManager.Get("MissionNodeDearthWarning"),
				missionButton.transform.position,
				1f,
				new Vector3(0, -20, 0),
				TextStylerTWD.StyleType.NormalBody,
				new FloatyTextScaleEffect(Vector3.one, 2 * Vector3.one),
				new FloatyTextColorEffect(ResourceConfig.LOSE_RESOURCES_COLOR, new Color(1, 0, 0, 0))));
		}
		else
		{
			// Goto gets a callback that turns on the node's location indicator.
			MapCamera.Instance.Goto(closest.Tile, 0.4f, () => closest.LocationInd.SetActive(true));
		}
	}

	private INodeData ClosestMission(WorldTile origin, int level)
	{
		// A null result here makes OnMissionClick fall back to a lower level or show the warning.
		var closest = NodeDataManager.instance.ClosestNode(origin,
			node => node is MissionNode && node.Level == level);
		return closest;
	}
	//endregion UI Callbacks
	private void OnPlusClick()
	{

		if (!menuRolloutToggle)
		{
			menuRolloutToggle = true;

		}
		else
		{
			menuRolloutToggle = false;
		}

	}

	//region other callbacks
	private void OnMailboxChanged()
	{
        
		var mailbox = Account.Instance.mailbox;
		// A null mailbox shows a count of zero.
		mailNotification.SetCount(mailbox?.totals.received.unread ?? 0);
	}

	private void OnObjectiveChainsUpdated()
	{
		councilNotification.SetCount( Character.Instance.BuildingManager.CouncilManagement().GetBuildingNotifications() );
	}

	private void OnThreatsChanged()
	{
		// With no relevant threat the button is hidden; otherwise it is shown and given the party.
		var party = Character.Instance.FindMostRelevantThreat();
		if (party == null)
		{
			threatsBtn.gameObject.SetActive(false);
		}
		else
		{
			threatsBtn.gameObject.SetActive(true);
			threatsBtn.Set(party);
		}
	}

	/// <summary>
	/// Example: with zoomLevels 0.2, 0.4, 0.6, 0.8, a current zoom of 0.41, a previous index of 1
	/// and zoomIn true, index 1 is nearest, matches the previous index and drops to 0; no later
	/// level is closer, so 0 is returned and stored.
	/// </summary>
	public int NearestZoom(bool zoomIn)
	{
		var currentZoom = MapCamera.Instance.percentZoom;
		var dist = float.PositiveInfinity;
		//This is the largest.  If all else goes wrong, we'll return this, which will do some automin.
		var index = 10;
		for (int i = 0; i < zoomLevels.Length; i++)
		{
			var tmpDist = Mathf.Abs(zoomLevels[i] - currentZoom);
			if (tmpDist < dist)
			{
				dist = tmpDist;
				index = i;
			}

			// When the nearest index so far equals the one last returned, it moves one step in the
			// zoom direction, so repeated calls walk through the steps.
			if (_previousIndex == index)
			{
				if (zoomIn)
				{
					index--;
				}
				else
				{
					index++;
				}
			}
		}

		// Clamps the result into range; with an empty array the starting 10 becomes -1 and then 0.
		if (index >= zoomLevels.Length)
		{
			index = zoomLevels.Length - 1;
		}

		if (index < 0)
		{
			index = 0;
		}

		_previousIndex = index;
		return index;
	}

	/// <summary>
	/// Last index returned by NearestZoom; starts at step 2.
	/// </summary>
	private int _previousIndex = 2;

	//endregion other callbacks

	//region unity messages
	private void OnBuildingsUpdated()
	{
		// The base badge is not updated until the item archetype cache exists.
		if (ItemArchetypeCache.Instance == null)
		{
			return;
		}

		baseNotification.SetCount(Character.Instance.BuildingManager.GetBaseNotificationCount());
    }
}
