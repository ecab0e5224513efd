/*
 * Confirmation-layer panel for building or upgrading a building to its next level, or for tracking
 * the timer of work already in progress. The static Upgrade entry finds the panel, resets it, and
 * fills the header, description, building, level, builder and timer fields. It then configures the
 * embedded timed-action starter with TryUpgrade as its callback and opens the panel, so that
 * OnEnter can choose between the build view and the active view. The build view lists requirements
 * and stat changes for the next level; the active view shows a countdown and a finish button.
 * While a timer runs, UpdateProductionRemaining is subscribed to the once-per-second tick, and it
 * is unsubscribed on completion, in the completion response and on exit. Each server request locks
 * the UI, and either the success handler or the standard error handler unlocks it.
 */
using System;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

using TMPro;

using ServerData.Buildings;
using ServerData.Commerce;

using TalreRia;

using UI.FloatyText;

public class UpgradeBuildingPanel : UIPanel
{
    /// <summary>
    /// Button and image pair, serializable so it can be assigned in the inspector.
    /// </summary>
    [Serializable]
    public class UnlockItem
    {
        public Button btn;
        public WebSprite img;
    }

    public override UIConfig.LayerNames Layer
    {
        get
        {
            return UIConfig.LayerNames.Confirmations; 
        }
    }

    public GameObject buildGroup;
    public GameObject buildActiveGroup;

    public TextMeshProUGUI headerTxt;
    public TextMeshProUGUI descTxt;

    public RectTransform requirementRoot;
    public TextMeshProUGUI reqPrefab;

    public GameObject upgradeBlock;
    public GameObject upgradeRoot;
    public StatUpgradeItem upgradePrefab;

    public TimedActionStartPrefab timedActionStartPrefab;

    public BuyButton finishNowBtn;
    public BuyButton demolishBtn;

    public TextMeshProUGUI currTimeTrainTxt;

    BuildingDesc _buildingDesc;
    IBuilding _building;
    /// <summary>
    /// Current building level; Reset sets it to -1 until a building is loaded.
    /// </summary>
    int _level;
    /// <summary>
    /// Timer of an upgrade or of production in progress; null makes OnEnter show the build view.
    /// </summary>
    AlvaTra.Timer _timer;
    Builder _builder;

    public override void Awake()
    {
        base.Awake();
    }

    private void Start()
    {
        EscapeButton.onClick.AddListener(Close);
        finishNowBtn.SetOnClick(OnFinishClicked);
        demolishBtn.SetOnClick(AttemptRevertBuilding);
    }

    public static void Upgrade(Builder builder, IBuilding bldg, BuildingState buildingState)
    {
        UpgradeBuildingPanel panel = UIMgr.Instance.FindPanel<UpgradeBuildingPanel>();
        panel.Reset();

        string actionStr = string.Empty;

        // Unbuilt and building states get the Build wording, and built, upgrading or producing
        // states get the Upgrade wording. Any other state throws before the panel is filled or
        // opened.
        switch (buildingState)
        {
            case BuildingState.Unbuilt:
            case BuildingState.ReadyToBuild:
            case BuildingState.Building:
                panel.headerTxt.text = string.Format("Build {0}", bldg.Desc().name);
                actionStr = "Build";
                break;
            case BuildingState.ReadyToUpgrade:
            case BuildingState.Active:
            case BuildingState.Upgrading:
            case BuildingState.Built:
            case BuildingState.Upgraded:
            case BuildingState.ReadyToProduce:
            case BuildingState.Producing:
            case BuildingState.Produced:
                panel.headerTxt.text = string.Format("Upgrade {0}", bldg.Desc().name);
                actionStr = "Upgrade";
                break;
            default:
                throw new Exception(string.Format("Unsupported Building State of {0} was passed to BaseUIPanel Upgrade method", buildingState));
        }

        panel.descTxt.gameObject.SetActive(true);
        // The target level is one above the current level, so a level 3 building shows "to Level
        // 4".
        panel.descTxt.text = "to Level " + (bldg.Level() + 1);
        panel._buildingDesc = bldg.Desc();
        panel._building = bldg;
        panel._level = bldg.Level();
        panel._builder = builder;

        // An upgrade timer takes priority over a production timer. When neither applies, _timer
        // stays null from Reset and the build view is shown.
        if( bldg.IsUpgrading() )
        {
            panel._timer = bldg.GetBuilderTimer();
        }
        else if ( bldg.IsProducing() )
        {
            panel._timer = bldg.GetProductionTimer();
        }

        // Set configures the buttons with zero amounts, so OnAmountChange(1) immediately fills in
        // the time and instant costs for a single upgrade.
        panel.timedActionStartPrefab.Set(builder.MakeProducer(bldg), panel.TryUpgrade, actionStr);
        panel.timedActionStartPrefab.OnAmountChange(1);

        // Opening comes last because OnEnter reads the _building and _timer fields set above.
        panel.Open();
    }

    private void Reset()
    {
        _timer = null;
        _building = null;
        _buildingDesc = null;
        _level = -1;
    }

    protected override void OnEnter()
    {
        base.OnEnter();
        requirementRoot.ClearChildren();
        upgradeRoot.SetActive(false);
        requirementRoot.gameObject.SetActive(false);

        // Demolish is offered only for buildings placed in a plot.
        demolishBtn.gameObject.SetActive(_building.IsInPlot());

        if (_timer == null)
        {
            ShowBuild();
        }
        else
        {
            ShowActiveBuild();
        }
    }

    protected override void OnExit()
    {
        base.OnExit();
        // Stops the per-second updates for the closed panel; removing a handler that was never
        // added does nothing on a C# event.
        Timer.instance.EverySecond -= UpdateProductionRemaining;
        requirementRoot.ClearChildren();
        upgradeRoot.GetComponent<RectTransform>().ClearChildren();
    }

    void ShowBuild()
    {
        buildGroup.SetActive(true);
        buildActiveGroup.SetActive(false);

        DisplayReqs();
        DisplayUpgrades();
    }

    void ShowActiveBuild()
    {
        if (_timer != null)
        {
            // Only builder-owned timers carry upgrade or demolish flags, and other owners get the
            // generic Working text. A builder timer that is neither complete, upgrading nor
            // demolishing keeps the header set in Upgrade.
            Builder.TimerOwnerData ownerData = _timer.ownerData as Builder.TimerOwnerData;

            if (ownerData != null)
            {
                if (_timer.IsComplete)
                {
                    headerTxt.text = "Ready to Complete";
                }
                else if (ownerData.IsUpgrading)
                {
                    headerTxt.text = "Upgrading...";
                }
                else if (ownerData.IsDemolishing)
                {
                    headerTxt.text = "Demolishing...";
                }
            }
            else
            {
                headerTxt.text = "Working...";
            }
        }

        buildGroup.SetActive(false);
        buildActiveGroup.SetActive(true);
        PopulateActiveProduction();
    }

    void DisplayReqs()
    {
        // Requirements come from the next level's data, and each becomes a text line that is white
        // when satisfied and red otherwise.
        BuildingDesc.BuildingRequirement[] reqs = _buildingDesc.GetLevel(_level + 1).buildingRequirements;

        if (reqs != null)
        {
            requirementRoot.gameObject.SetActive(true);

            for (int i = 0; i < reqs.Length; i++)
            {
                TextMeshProUGUI newObj = Instantiate<TextMeshProUGUI>(reqPrefab);
                newObj.rectTransform.SetParent(requirementRoot, false);

                string buildingSymbol = reqs[i].buildingSymbol;
                int level = reqs[i].level;

                BuildingDesc buildingDesc = GameData.Instance.BuildingDescForSymbol(buildingSymbol);

                newObj.text = LanguageManager.Get( "LevelupPanelRequirement", level, buildingDesc.name );

                if (reqs[i].IsSatisifed())
                {
                    newObj.color = Color.white;
                }
                else
                {
                    newObj.color = Color.red;
                }
            }
        }
    }

    void DisplayUpgrades()
    {
        // With no next level there is nothing to compare, so the stat-change list is hidden.
        if (!_buildingDesc.DoesLevelExist(_level + 1))
        {
            upgradeRoot.gameObject.SetActive(false);
            return;
        }
        else
        {
            upgradeRoot.gameObject.SetActive(true);
        }

        upgradeRoot.transform.ClearChildren();

        BuildingDesc.Level before = _buildingDesc.GetLevel(_level);
        BuildingDesc.Level after = _buildingDesc.GetLevel(_level + 1);

        string[] effectKeys = after.GetEffectKeys();

        for (int i = 0; i < effectKeys.Length; ++i)
        {
            string key = effectKeys[i];

            // An effect missing on a level counts as 0, so an effect that first appears on the
            // next level shows as a change from 0.
            float beforeValue = before.GetEffect(key, 0);
            float afterValue = after.GetEffect(key, 0);

            // skip -- no upgrade
            if (beforeValue == afterValue) 
                continue;

            // safety -- don't crash when we encounter new effects
            if (!LanguageManager.instance.KeyExists("BuildingEffect_" + key)) 
                continue;

            StatUpgradeItem og = Instantiate(upgradePrefab);
            og.Set(effectKeys[i], beforeValue, afterValue);
            og.transform.SetParent(upgradeRoot.transform, false);
        }
    }

    public void DisplayPlotUx()
    {
        // Uses the revertable check rather than the in-plot check that OnEnter uses.
        demolishBtn.gameObject.SetActive( _building.IsPlotRevertable() );
    }

    void AttemptRevertBuilding()
    {
        // Reverting needs a free builder. Without one, a floating message rises from the demolish
        // button, grows and fades from white to transparent.
        if (!Character.Instance.HasFreeBuilder())
        {
            FloatyTextManager.instance.ShowUIText(
                new FloatyTextData(LanguageManager.Get("FloatyNoFreeBuilders"),
                    this.demolishBtn.transform.position,
                    2.0f,
                    new Vector3(0, 20.0f, 0),
                    TextStylerTWD.StyleType.LargeBody, 
                    new FloatyTextScaleEffect(Vector3.one, new Vector3(2,2,2)),
                    new FloatyTextColorEffect(Color.white, new Color(1,1,1,0)
                    )));
        }
        else
        {
            // Cancelling the confirmation also closes this panel.
            ConfirmationPopupPanel.Build().OnCancel(Close).CancelText(LanguageManager.Get("Cancel")).OnConfirm(RemoveBuildingFromPlot).ConfirmText(LanguageManager.Get("ConfirmBtn")).TMessage("RemovePlotMessageTxt").Show();
        }
    }

    void RemoveBuildingFromPlot()
    {
        PlotInfo plot = _building.GetPlotInfo();

        // The revert request is sent only for a filled plot; on success the panel closes.
        if (plot.PlotState == PlotInfo.State.Filled)
        {
            PlotMessages.Revert(plot.OwnerId, plot.id, (NetMsg.Response _) =>
            {
                base.Close();
            }, ErrorPanel.DoStandardError);
        }
    }

    void TryUpgrade(bool immediate = false)
    {
        // Rented builders have limited time. If that time does not cover the next level's build
        // time, the cost for the missing time is bought first, and the upgrade is then sent with
        // extendRentalTime true and immediate false, whatever the instant choice was.
        if (_builder.builderType == BuilderType.Rented)
        {
            BuildingDesc.Level theoricalLevel = _buildingDesc.GetLevel(_level + 1);
            BuildingDesc.ResourceRequirement buildTime = theoricalLevel.GetTimeRequirement();

            if (_builder.HasEnoughRentedTimeToBuild(buildTime.amount))
            {
                FinalizeUpgrade(immediate);
            }
            else
            {
                GameData.BuilderConfig builderConfig = GameData.Instance.builderConfig;
                ICommerceCost timeAmount = builderConfig.GetAmmoCostForTime(_builder.GetTimeDeltaForBuild(buildTime.amount));

                UI.Commerce.CommercePurchaseUtility.StartPurchase(Character.Instance, new ICommerceCost[] { timeAmount }, () =>
                {
                    FinalizeUpgrade(false, true);
                }, " to extend rented builder time");
            }
        }
        else
        {
            FinalizeUpgrade(immediate);
        }
    }

    void FinalizeUpgrade(bool immediate = false, bool extendRentalTime = false)
    {
        // The UI stays locked until OnUpgradeSuccess or the standard error handler unlocks it.
        UIMgr.Instance.IsUILocked = true;
        BuildingMessages.UpgradeBuilding(_building.Id(), immediate, extendRentalTime, OnUpgradeSuccess, ErrorPanel.DoStandardErrorUnlockUI);
    }

    void OnUpgradeSuccess(NetMsg.Response response)
    {
        UIMgr.Instance.IsUILocked = false;
        Close();
    }

    void OnFinishClicked()
    {
        // A complete timer is collected with Complete, and an unfinished one is paid off with
        // ForceComplete. All three branches share OnCompleteBuildingResponse.
        if (_timer != null)
        {
            if (_timer.IsComplete)
            {
                UIMgr.Instance.IsUILocked = true;
                _timer.Complete(OnCompleteBuildingResponse, ErrorPanel.DoStandardErrorUnlockUI);
            }
            else
            {
                UIMgr.Instance.IsUILocked = true;
                _timer.ForceComplete(OnCompleteBuildingResponse, ErrorPanel.DoStandardErrorUnlockUI);
            }
        }
        else    //  The timer doesn't exist yet, it's an UPGRADE NOW.
        {
            UIMgr.Instance.IsUILocked = true;
            BuildingMessages.UpgradeBuilding(_building.Id(), true, false, OnCompleteBuildingResponse, ErrorPanel.DoStandardErrorUnlockUI );
        }
    }

    void OnCompleteBuildingResponse(NetMsg.Response response)
    {
        // The tick handler and the timer are cleared before closing, so a late tick finds nothing
        // to update.
        Timer.instance.EverySecond -= UpdateProductionRemaining;
        _timer = null;
        UIMgr.Instance.IsUILocked = false;
        Close();
    }

    void PopulateActiveProduction()
    {
        if( _timer == null )
            return;

        UpdateProductionRemaining();

        // Subscribes to the tick only while the timer is running; a timer that is already complete
        // gets the Complete button at once.
        if ( _timer.IsComplete )
        {
            SetProductionCompleteButton();
        }
        else
        {
            currTimeTrainTxt.gameObject.SetActive(true);

            Timer.instance.EverySecond += UpdateProductionRemaining;

            SetProductionCompleteNowButton();
        }
    }

    void UpdateProductionRemaining()
    {
        if (_timer == null)
            return;

        string timeStr = _timer.secondsRemaining.FormatSecondsFromNow();

        currTimeTrainTxt.text = timeStr;

        // The price is refreshed each tick as the remaining time drops. Once the timer finishes,
        // it is replaced by the Complete button and the handler unsubscribes itself.
        SetProductionCompleteNowButton();

        if (_timer.IsComplete)
        {
            Timer.instance.EverySecond -= UpdateProductionRemaining;
            SetProductionCompleteButton();
        }
    }

    void SetProductionCompleteButton()
    {
        finishNowBtn.Set(
            "Complete", null, false,
            null, null
        );

        currTimeTrainTxt.gameObject.SetActive(false);
    }

    void SetProductionCompleteNowButton()
    {
        // Rounds the remaining seconds up, so 4.2 seconds left is priced as 5 seconds.
        int seconds = Mathf.CeilToInt(_timer.secondsRemaining.SecondsFromNow);

        ICommerceCost premiumCost = AlvaTra.Timer.MakeSpeedupCost(seconds);

        finishNowBtn.Set(
            "Complete Now", new ICommerceCost[] { premiumCost }, false,
            null, null 
        );
    }
}
