/*
 * Shows a landmark's battle state in a panel. Show fills the leader and schedule texts from the
 * stored leaderboard data and the landmark description, then starts a countdown. When the
 * countdown fires, RefreshDisplay asks the server for fresh landmark data. The response goes
 * through SetLandmarkLeaderboard, which stores the parsed leaderboard and redraws through Show,
 * and then the node panel is opened for the same node.
 */
using System;
using ServerData;
using ServerData.Landmark;
using ServerData.Map.Nodes;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Validation;

public class LandmarkBattleView : MonoBehaviour
{
	[Required]
	public GameObject scheduleGroup;
	[Required]
	public TextMeshProUGUI scheduleMessage;

	[Required]
	public TextMeshProUGUI statusMessage;
	[Required]
	public GameObject leaderGroup;

	[Required]
	public TextMeshProUGUI leaderName;

	[Required]
	public Button leaderboardButton;

	[Required]
	public TimerDisplay statusTimer;
	[HideInInspector]
	public LeaderboardResponse<LandmarkLBEntry> leaderboardData;

	/// <summary>
	/// Node currently shown. Show sets it, Hide clears it, and the leaderboard button and timer
	/// callbacks read it.
	/// </summary>
	private LandmarkNode _node;

	void Start()
	{
		leaderboardButton.onClick.AddListener(OnLandmarkLeaderboardClick);
	}

	public void Show( LandmarkNode node )
	{
		_node = node;

		// With no leaderboard data the leader name is hidden, for example before
		// SetLandmarkLeaderboard has run or after Hide.
		if( leaderboardData == null || leaderboardData.view == null )
		{
			leaderName.gameObject.SetActive( false );
		}
		else
		{
			leaderName.gameObject.SetActive( true );

			// Entry 0 is treated as the current leader; an empty list shows the localized
			// no-leader text instead.
			if( leaderboardData.view.leaderboard.Count > 0 )
			{
				LandmarkLBEntry topGuild = leaderboardData.view.leaderboard[0];
				// For example, abbreviation "ABC" and name "Wolves" display as "[ABC] Wolves".
				leaderName.text = string.Format( "[{0}] {1}", topGuild.guildAbbreviation, topGuild.name );
			}
			else
			{
				leaderName.text = LanguageManager.Get( "LandmarkNoLeaderMessage" );
			}
		}

		ServerData.Landmark.Landmark landmarkDescription = node.GetDescription();

		// There are three states. Locked hides the schedule and leader and clears the timer.
		// Contested counts down to the battle's end. Any other state counts down to its start.
		// Both timed states pass RefreshDisplay as the timer's callback.
		if( landmarkDescription.IsLocked )
		{
			scheduleGroup.SetActive( false );
			leaderGroup.SetActive( false );
			statusTimer.Clear();
			statusMessage.text = LanguageManager.Get( "LandmarkLockedPopupMessage" );
		}
		else if( landmarkDescription.IsContested )
		{
			scheduleGroup.SetActive( true );
			scheduleMessage.text = landmarkDescription.scheduleDescription;

			leaderGroup.SetActive( true );
			statusTimer.Set( landmarkDescription.battle.endAt, RefreshDisplay, null, LanguageManager.Get( "LandmarkContestedEndTimeMessage" ) );
		}
		else
		{
			scheduleGroup.SetActive( true );
			scheduleMessage.text = landmarkDescription.scheduleDescription;
			leaderGroup.SetActive( false );
			statusTimer.Set( landmarkDescription.battle.startAt, RefreshDisplay, null, LanguageManager.Get( "LandmarkInfestedEndTimeMessage" ) );
		}

		gameObject.SetActive( true );
	}

	public void Hide()
	{
		_node = null;
		// Dropping the data means a later Show for another node hides the leader name until new
		// data arrives.
		leaderboardData = null;
		statusTimer.Clear();
		gameObject.SetActive( false );
	}

	public void SetLandmarkLeaderboard( LandmarkNode node, NetMsg.Response response )
	{
		// Ignore the response if the view is being told about a different
		// node than the one being shown.
		if( gameObject.activeSelf && _node.Id != node.Id )
		{
			return;
		}

		// When the view is inactive the id check above is skipped, so the data is kept for
		// whichever node is shown next.
		leaderboardData = LeaderboardResponse<LandmarkLBEntry>.ParseResponse( response );

		// Show also activates the game object, so it is called only when already visible;
		// otherwise a late response would open the view.
		if( gameObject.activeSelf )
		{
			Show( _node );
		}
	}

	void OnLandmarkLeaderboardClick()
	{
		ServerData.Landmark.Landmark landmark = _node.GetDescription();
		LandmarkLeaderboardPanel.Show( landmark );
	}

	// Action triggered by the countdown timer. This function will fire
	// whenever the current state of the landmark changes.
	void RefreshDisplay()
	{
		ServerData.Landmark.Landmark landmark = _node.GetDescription();

		// The callback reads _node when the response arrives, not when the request is made.
		NetMsg.CallbackDelegate onRefreshResponse = r =>
		{
			SetLandmarkLeaderboard( _node, r );
			NodePanel.View( _node );
		};

		LandmarkMessages.Refresh( landmark.id, true, onRefreshResponse );
	}
}
