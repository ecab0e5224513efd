/*
 * Renders one virtual-list row for a raiding party. It shows the target label, owner name,
 * countdown and a status icon, and keeps a progress slider and material fill in step with the
 * current leg. Set stores the party and fills the row, and every later handler reads _party.
 * ToggleView shows speed-up while marching and recall while outbound, and always hides the free
 * button because Set clears _supportsFree. Clicking the row pans the map to the target tile.
 * Recall either asks to use a recall item or, for scavenging parties, opens the node panel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

using ServerData.Items;

public class RaidingPartyDisplay : MonoBehaviour, VirtualList.IViewFor<RaidingPartyPublic>
{
	[Header("Raiding Data")]
	public Button myButton;
	public WebSprite myStateIcon;
	public TimerDisplay timerDisplay;
    public Slider timerSlider;
	public UIMaterialFill materialFill;
	public TextMeshProUGUI playerName;
	public TextMeshProUGUI targetLoc;
	public Button speedUpBtn;
	public Button recallBtn;
    public Button freeBtn;
    private bool _supportsFree = true;

	private RaidingPartyPublic _party;
	private Timestamp.Duration _duration;

	private UIReaction _reaction;

    private static readonly ImageRef OUTBOUND_ICON = new ImageRef("s3_msdf_march_going", "s3_msdf_icons_info");
    private static readonly ImageRef INBOUND_ICON = new ImageRef("s3_msdf_march_return", "s3_msdf_icons_info");
    private static readonly ImageRef SCAVENGING_ICON = new ImageRef("s3_msdf_march_scavenging", "s3_msdf_icons_info");

    private void Start()
	{
		if(myButton != null)
		{
			myButton.onClick.AddListener(OnMarchClick);
		}

		if(speedUpBtn != null)
		{
			speedUpBtn.onClick.AddListener(OnSpeedupMarch);
		}

		if(recallBtn != null)
		{
			recallBtn.onClick.AddListener(OnMarchRecallOrReturn);
		}

		_reaction = GetComponent<UIReaction>();
		if(_reaction != null)
		{
			_reaction.DoReaction(UIReaction.UIEventType.Enter, 0f);
		}
	}

	private void OnDestroy()
	{
		if(_reaction != null)
		{
			_reaction.DoReaction(UIReaction.UIEventType.Exit, 0f);
		}
	}

    public void Set(RaidingPartyPublic party)
    {
        _party = party;

        // Cleared on every Set, so ToggleView always hides freeBtn after data is applied.
        _supportsFree = false;

        if (targetLoc != null)
        {
            // The target counts as home when its x and y match the character's world tile.
            // Otherwise coordinates are shown; a target at (12, 40) gives "Target: 12/40".
            var targetTile = new Vector2(_party.TargetTile.x, _party.TargetTile.y);
            var characterTile = new Vector2(Character.Instance.worldTile.x, Character.Instance.worldTile.y);

            if (targetTile.x == characterTile.x && targetTile.y == characterTile.y)
            {
                targetLoc.text = "Target: Home";
            }
            else
            {
                targetLoc.text = string.Format("Target: {0}/{1}", targetTile.x, targetTile.y);
            }
        }

        // The countdown comes from the party's next relevant time, not from stateEndAt directly.
        var timer = _party.NextRelevantTime();

        timerDisplay.Set(timer, null, null);
        SetState();

        if (playerName != null)
        {
            playerName.text = _party.characterName;
        }

        ToggleView();
    }
    
	private void SetState()
	{
		switch(_party.status)
		{
			case RaidingPartyPublic.Status.outbound:
				// Only outbound and inbound set _duration. Scavenging and unknown statuses leave
				// any earlier value in place. Unknown statuses hide the icon by making it
				// transparent rather than deactivating it.
				if (myStateIcon != null) { 
                    myStateIcon.ImageCom.color = Color.white;
                    myStateIcon.ImageRef = OUTBOUND_ICON; 
				}

				this._duration = new Timestamp.Duration(_party.stateStartAt, _party.stateEndAt);
				break;
			case RaidingPartyPublic.Status.inbound:
				if (myStateIcon != null) { 
                    myStateIcon.ImageCom.color = Color.white;
                    myStateIcon.ImageRef = INBOUND_ICON; 
				}

				this._duration = new Timestamp.Duration(_party.stateStartAt, _party.stateEndAt);
				break;
			case RaidingPartyPublic.Status.scavenging:
				if (myStateIcon != null) { 
                    myStateIcon.ImageCom.color = Color.white;
                    myStateIcon.ImageRef = SCAVENGING_ICON; 
				}
				break;
			default:
				if (myStateIcon != null) { myStateIcon.ImageCom.color = Color.clear; }
				break;
		}
	}

	private void OnMarchClick()
	{
		if(_party != null)
		{
			var targetTile = _party.TargetTile;

            // Scavenging targets are selected only after the camera move finishes, so the node
            // panel reflects whether the node still exists.
            if ( _party.IsScavenging ) {
                // we want to show the map and select the node so it disappears if its been scavenged already
                MapCamera.Instance.Goto( targetTile, 0.4f, () => { 
                    TrySelectNodeAtTile( targetTile );
                });
            } else {
			    MapCamera.Instance.Goto( targetTile, 0.4f );
            }
		}

		ToggleView();
	}

	private void TrySelectNodeAtTile(WorldTile tile )
	{
        StartCoroutine( SelectNodeCoroutine( tile ) );
    }

    /// <summary>
    /// Polls every 0.2 s, for about 25 checks over 5 s, until the scene reports the target tile as
    /// viewed. It selects the node only if that happened before the timeout. It runs on this
    /// component, so it stops if the row is disabled or destroyed.
    /// </summary>
    static IEnumerator SelectNodeCoroutine(WorldTile tile ) {
        var sceneModel = SceneStateMachine.SceneStateMachine.instance.model;

        float count = 0;
        float pause = 0.2f;
        float timeoutSeconds = 5;

        while( sceneModel.viewingTile != tile && count < timeoutSeconds ) {
            yield return new WaitForSeconds( pause );
            count += pause;
        }

        if ( sceneModel.viewingTile == tile ) {
            sceneModel.node.SelectCurrentlyViewedNode();
        }
    }

	private void OnMarchRecallOrReturn()
	{
		switch(this._party.status)
		{
			case RaidingPartyPublic.Status.outbound:
				// Recall is possible only if the character owns at least one RaidingPartyRecall
				// item. Without one, an informational popup is shown instead.
				var recalls = this.GetRecalls();

				if (recalls.Count > 0)
				{
					ConfirmationPopupPanel.Build()
						.Title("Recall Party?")
						.Message("Use a recall item and return raiding party to base?")
						.OnConfirm(this.OnConfirmRecall)
						.Show();
				}
				else
				{
					ConfirmationPopupPanel.Build()
						.Title("Market Disabled")
						.Message("The Market has been disabled. Look for its return in a future update!")
						.Show();
				}

				break;

			case RaidingPartyPublic.Status.scavenging:
                // Looks up the node data at the party's target tile and opens its panel. Inbound
                // parties fall through with no action.
                ServerData.Map.Nodes.INodeData node = SingletonMonoBehaviour<ServerData.Map.Nodes.NodeDataManager, DontCreateOnRequest>.instance.GetNode(this._party.TargetTile);
                NodePanel.View(node);
				break;
		}
	}

	private IList<IInventoryItem> GetRecalls()
	{
		return Character.Instance.GetItems(ItemType.RaidingPartyRecall);
	}

	private void Update()
	{
		// _duration stays null until an outbound or inbound Set, so the bars do not move before
		// then.
		if(this._duration != null)
		{
			if (this.timerSlider != null)
                this.timerSlider.value = this._duration.PercentComplete;

			if (this.materialFill != null)
				this.materialFill.SetFill(this._duration.PercentComplete);
		}
	}

	public void ToggleView()
	{
        // Dereferences _party, so it must follow Set.
        ToggleFreeButton( _supportsFree );

		if (this.speedUpBtn != null)
			this.speedUpBtn.gameObject.SetActive(this._party.IsMarching);

		if (this.recallBtn != null)
			this.recallBtn.gameObject.SetActive(this._party.IsOutbound);

		this.timerDisplay.gameObject.SetActive(true);
	}

	private void OnSpeedupMarch()
	{
		MarchSpeedUpPanel.View(this._party);
	}

	private void ToggleFreeButton(bool enabled)
	{
		if(this.freeBtn != null)
		{
			this.freeBtn.gameObject.SetActive(enabled);
		}
	}

	private void OnConfirmRecall()
	{
		// The item list is read again at confirm time. If no recall item remains, the UI is
		// unlocked and nothing is sent, so the lock is never left on.
		UIMgr.Instance.IsUILocked = true;
		var recalls = GetRecalls();
		if (recalls.Count == 0)
		{
			UIMgr.Instance.IsUILocked = false;
			return;
		}
        
		// Uses one unit of the first recall item on this party. Both the success callback and the
		// standard error handler release the UI lock.
		ConsumableMessages.UseConsumeableOnRaidingParty(recalls[0].Symbol, 1, _party.id, _ => { UIMgr.Instance.IsUILocked = false; }, ErrorPanel.DoStandardErrorUnlockUI);
	}
}
