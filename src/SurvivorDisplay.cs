/*
 * Fills a survivor detail panel from one SurvivorBase and keeps it current. Set stores the
 * survivor and subscribes to touch-hold events, character item changes and the survivor's own
 * Changed event. It then calls Populate, which writes the fields that only Populate writes and
 * hands the rest to UpdateMutableDisplays; that method is also the handler for both change events.
 * Cleanup removes those subscriptions and must run before another survivor is bound, so Set and
 * OnDestroy both call it. Council survivors show a different set of stats and a progress view in
 * which at most one talent button is highlighted. Its index is kept in talentClickable, which
 * OnTalentBtnPromote checks before calling OnPromote.
 */
using System;
using System.Linq;
using Core.Utility.GameEvents;
using ServerData.Commerce;
using ServerData.Items;
using UI;
using UI.FloatyText;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A virtual list can reuse one instance for different survivors through Set. Every method after
/// Start reads _survivor and expects Set to have bound one.
/// </summary>
public class SurvivorDisplay : MonoBehaviour, VirtualList.IViewFor<SurvivorBase> {
    [Space ( 5 )]
    [Header ( "Survivor Data" )]
    public WebSprite portrait;
    public WebSprite councilPortrait;
    public TMPro.TextMeshProUGUI nameTxt;
    [Space ( 5 )]
    [Header ( "Class")]
    public WebSprite classIcon;
    public TMPro.TextMeshProUGUI classNameTxt;
    [Space ( 5 )]
    [Header ( "Rarity & Level" )]
    public TMPro.TextMeshProUGUI levelTxt;
    [Header ( "Stats" )]
    public StatItem accuracyItem;
    public StatItem attackItem;
    public StatItem avoidanceItem;
    public StatItem defenseItem;
    public StatItem powerItem;
    public StatItem leadershipItem;
    public StatItem loadItem;
    public StatItem gatherSpdItem;
    public StatItem marchSpdItem;
    public StatItem healthItem;
    [Space ( 5 )]
    public GameObject healthObj;
    public TMPro.TextMeshProUGUI healthTxt;
    public ProgressItem healthProgBar;
    [Header ("Primary Buttons")]
    public Button selectButton;

    [Space ( 15 )]
    public ResourceDisplay manualsBalance;
    public ResourceDisplay trainingBalance;

    [Space(10)]
    [Header("Training and Upgrade")]
    public BuyButton levelUpBtn;
    public BuyButton rarityUpBtn;
    public GameObject maxLevelObj;
    public GameObject comicGroup;
    public GameObject rarityUpGroup;

    [Header ( "Healing" )]
    public TMPro.TextMeshProUGUI currHealthTxt;
    public TMPro.TextMeshProUGUI maxHealthTxt;
    [Header ( "Council" )]
    public WebSprite councilBookImage;
    public TMPro.TextMeshProUGUI councilProgressTxt;
    public ProgressItem councilProgressBar;
    [Header ( "Materials" )]
    public Material glassMaterial;
    public Material highlightMaterial;
    [Header ( "Talents" )]
    public TalentDisplay[] talentList;

    /// <summary>
    /// Localization key used as the action label when the rarity button is configured with the next
    /// promotion cost.
    /// </summary>
    static readonly LanguageManager.Key INCREASE_RARITY_KEY =   ( LanguageManager.Key ) "SurvivorDisplayIncreaseRarity";

    /// <summary>
    /// The bound survivor. It is null before the first Set and after Cleanup, and Cleanup uses that
    /// to decide whether there are subscriptions to remove.
    /// </summary>
    SurvivorBase _survivor;

    /// <summary>
    /// Index into talentList of the one talent button that may trigger a promotion, or -1 for none.
    /// UpdateCouncilProgress sets it to the survivor's rarity, so rarity 2 makes the third button
    /// the candidate.
    /// </summary>
    int talentClickable;

    /// <summary>
    /// The search starts at the parent, so a handler on this object itself is not found. The lambda
    /// reads _survivor when clicked rather than when Start runs, so it always passes the survivor
    /// bound most recently by Set.
    /// </summary>
    void Start () {
        var selectionHandler = transform.parent.GetComponentInParent<ISelectionHandler<SurvivorBase>> ();
        if ( selectionHandler != null && selectButton != null ) {
            selectButton.onClick.AddListener ( () => selectionHandler.HandleSelection ( _survivor ) );
        }

        if ( levelUpBtn != null ) {
            levelUpBtn.SetOnClick ( OnLevelUp, false );
        }
        if ( rarityUpBtn != null ) {
            rarityUpBtn.SetOnClick ( OnPromote, false );
        }
        //setting all of the stats info
        SetStatItemsBasicInfo ();
    }

    void OnDestroy () {
        Cleanup ();
    }

    /// <summary>
    /// The unsubscriptions sit inside the null check because the handlers are only added while a
    /// survivor is bound. Clearing manualsBalance and resetting talentClickable to -1 happen even
    /// when nothing is bound.
    /// </summary>
    public void Cleanup () {
        if ( _survivor != null ) {
            if ( portrait != null ) {
                portrait.ImageRef = null;
            }
            if ( councilPortrait != null ) {
                councilPortrait.ImageRef = null;
            }
            Character.Instance.ItemsChanged -= UpdateMutableDisplays;
            _survivor.Changed -= UpdateMutableDisplays;
            _survivor = null;

            // TouchManager events are static. Removing these handlers stops holds from reaching a
            // display that has been rebound or destroyed.
            TouchManager.OnFingerHeldDown -= OnFingerHeldDown;
            TouchManager.OnFingerHeldUp -= OnFingerHeldUp;

        }
        if ( manualsBalance != null ) {
            manualsBalance.Cleanup ();
        }
        talentClickable = -1;
    }

    /// <summary>
    /// Calls Cleanup first so the handlers are never added twice. Binding the same survivor again
    /// also goes through Cleanup and then subscribes again. The argument must be non-null, because
    /// its Changed event is subscribed to below.
    /// </summary>
    public void Set ( SurvivorBase survivor ) {
        if ( _survivor != null ) {
            Cleanup ();
        }

        _survivor = survivor;

        TouchManager.OnFingerHeldDown += OnFingerHeldDown;
        TouchManager.OnFingerHeldUp += OnFingerHeldUp;

        Character.Instance.ItemsChanged += UpdateMutableDisplays;
        _survivor.Changed += UpdateMutableDisplays;
        // Populate runs after the subscriptions, once _survivor is in place, because every display
        // method reads that field.
        Populate ();
    }

    /// <summary>
    /// Gives each assigned stat item its stat type and skips any item left unassigned.
    /// </summary>
    public void SetStatItemsBasicInfo () {
        if( accuracyItem != null ) {
            accuracyItem.SetStatIconNameWithType ( SurvivorBase.Stat.Accuracy );
        }
        if ( avoidanceItem != null ) {
            avoidanceItem.SetStatIconNameWithType ( SurvivorBase.Stat.Avoidance);
        }
        if( attackItem != null ) {
            attackItem.SetStatIconNameWithType ( SurvivorBase.Stat.Attack );
        }
        if( defenseItem != null ) {
            defenseItem.SetStatIconNameWithType ( SurvivorBase.Stat.Defense );
        }
        if ( gatherSpdItem != null ) {
            gatherSpdItem.SetStatIconNameWithType ( SurvivorBase.Stat.GatherSpeed );
        }
        if( marchSpdItem != null ) {
            marchSpdItem.SetStatIconNameWithType ( SurvivorBase.Stat.MarchSpeed );
        }
        if ( loadItem != null ) {
            loadItem.SetStatIconNameWithType ( SurvivorBase.Stat.Load );
        }
        if ( leadershipItem != null ) {
            leadershipItem.SetStatIconNameWithType ( SurvivorBase.Stat.Leadership );
        }
        if ( powerItem != null ) {
            powerItem.SetStatIconNameWithType ( SurvivorBase.Stat.Power );
        }
        if ( healthItem != null ) {
            healthItem.SetStatIconNameWithType ( SurvivorBase.Stat.Health );
        }
    }

    /// <summary>
    /// The checks run in order, and the first hit shows its tooltip and returns. The class icon
    /// shows the class name. The health area adds an injured note when health is below its maximum.
    /// </summary>
    public void OnFingerHeldDown ( InputFinger finger ) {
        Debug.Log ( "tap and hold begin" );
        if ( classIcon != null && finger.IsGameObjectHit ( classIcon.gameObject ) ) {
            Tooltip.instance.Show ( _survivor.clazz.ToString (), string.Empty );
            return;
        } else if ( finger.IsGameObjectHit ( healthObj ) ) {
            string s = string.Empty;
            // StatAtMax is false when health is below its maximum, so the subtitle only appears
            // for a survivor who is not at full health.
            if ( !_survivor.GetStat ( SurvivorBase.Stat.Health ).StatAtMax ) {
                s = "This survivor is injured!";
            }
            Tooltip.instance.Show ( "Health", s );
            return;
        }

        Debug.Log ( "tap and hold accept" );

        // Each remaining stat item shows a fixed title. Only the load item also has a description
        // line.
        if ( accuracyItem != null && finger.IsGameObjectHit ( accuracyItem.gameObject ) ) {
            Tooltip.instance.Show ( "Accuracy", string.Empty );
            return;
        }
        if ( attackItem != null && finger.IsGameObjectHit ( attackItem.gameObject ) ) {
            Tooltip.instance.Show ( "Attack", string.Empty );
            return;
        }
        if ( avoidanceItem != null && finger.IsGameObjectHit ( avoidanceItem.gameObject ) ) {
            Tooltip.instance.Show ( "Avoidance", string.Empty );
            return;
        }
        if ( defenseItem != null && finger.IsGameObjectHit ( defenseItem.gameObject ) ) {
            Tooltip.instance.Show ( "Defense", string.Empty );
            return;
        }
        if ( finger.IsGameObjectHit ( healthObj ) ) {
            Tooltip.instance.Show ( "Health", string.Empty );
            return;
        }
        if ( powerItem != null && finger.IsGameObjectHit ( powerItem.gameObject ) ) {
            Tooltip.instance.Show ( "Power", string.Empty );
            return;
        }
        if ( leadershipItem != null && finger.IsGameObjectHit ( leadershipItem.gameObject ) ) {
            Tooltip.instance.Show ( "Leadership", string.Empty );
            return;
        }
        if ( loadItem != null && finger.IsGameObjectHit ( loadItem.gameObject ) ) {
            Tooltip.instance.Show ( "Resource Load", "The amount of resources this survivor can carry" );
            return;
        }
        if ( gatherSpdItem != null && finger.IsGameObjectHit ( gatherSpdItem.gameObject ) ) {
            Tooltip.instance.Show ( "Gather Speed", string.Empty );
            return;
        }
        if ( marchSpdItem != null && finger.IsGameObjectHit ( marchSpdItem.gameObject ) ) {
            Tooltip.instance.Show ( "March Speed", string.Empty );
            return;
        }
    }

    /// <summary>
    /// Hides the tooltip on every finger lift, whether or not the hold showed one.
    /// </summary>
    public void OnFingerHeldUp ( InputFinger finger ) {
        Tooltip.instance.Hide ();
    }

    /// <summary>
    /// Portrait, name, class name, class icon and maximum health are written only here, so they
    /// refresh only on Set. Everything else is delegated to UpdateMutableDisplays, which the change
    /// events also call.
    /// </summary>
    public void Populate () {
        if ( portrait != null ) {
            portrait.ImageRef = _survivor.portrait;
        }
        if( nameTxt != null ) {
            nameTxt.text = _survivor.name;
        }
        if ( classNameTxt != null ) {
            classNameTxt.text = _survivor.templateName;
        }
        if ( maxHealthTxt != null ) {
            StatEntry h = _survivor.GetStat ( SurvivorBase.Stat.Health );
            // With a maximum of 120 this writes " / 120". It is meant to follow a separate
            // current-health text.
            maxHealthTxt.text =  string.Format(" / {0}", h.max);
        }
        UpdateMutableDisplays ();

        if ( _survivor.ClassIcon != null && classIcon != null ) {
            classIcon.ImageRef = _survivor.ClassIcon;

        }
    }

    /// <summary>
    /// Runs on every item change and every survivor change. Visibility is applied first, then
    /// values are written to every assigned item, including items hidden for this kind of survivor.
    /// </summary>
    public void UpdateMutableDisplays () {
        UpdatePanelStatus ();
        UpdateHealthDisplays ();

        // Council progress is refreshed only for a council survivor that is owned.
        Council c = _survivor as Council;
        if ( _survivor.Council && c.owned ) {
            UpdateCouncilProgress ();
        }
        if ( accuracyItem != null ) {
            StatEntry acc = _survivor.GetStat ( SurvivorBase.Stat.Accuracy );
            accuracyItem.SetWithEntry ( acc );
        }
        if( attackItem != null ) {
            StatEntry atk = _survivor.GetStat ( SurvivorBase.Stat.Attack );
            attackItem.SetWithEntry ( atk );
        }
        if ( avoidanceItem != null ) {
            StatEntry av = _survivor.GetStat ( SurvivorBase.Stat.Avoidance );
            avoidanceItem.SetWithEntry ( av );
        }
        if ( defenseItem != null ) {
            StatEntry def = _survivor.GetStat ( SurvivorBase.Stat.Defense );
            defenseItem.SetWithEntry ( def );
        }
        if( healthTxt != null) {
            StatEntry h = _survivor.GetStat ( SurvivorBase.Stat.Health );
            if ( healthProgBar != null ) {
                // With a progress bar, a survivor at 45 of 120 shows "45/120" and a bar filled to
                // 45 of 120, with the value cast to int for the bar. Without a bar, only the value
                // is shown. Either assignment replaces the text UpdateHealthDisplays wrote earlier
                // in this method.
                healthTxt.text = h.value.ToString () + "/" + h.max;
                healthProgBar.SetProgressBarWithNums ( (int) h.value, h.max, false, false, 1.5f );
            } else {
                healthTxt.text = h.value.ToString();
            }
        }
        if ( healthItem != null ) {
            StatEntry h = _survivor.GetStat ( SurvivorBase.Stat.Health );
            healthItem.SetWithEntry ( h );
        }

        if ( powerItem != null ) {
             // Power is taken from PowerLevel rather than from a stat entry, with 0 passed as the
             // second value.
             powerItem.SetValue ( (float) _survivor.PowerLevel, 0f );
        }
        if ( leadershipItem != null ) {
            StatEntry ld = _survivor.GetStat ( SurvivorBase.Stat.Leadership );
            leadershipItem.SetWithEntry ( ld );
        }
        if ( loadItem != null ) {
            StatEntry l = _survivor.GetStat ( SurvivorBase.Stat.Load );
            loadItem.SetWithEntry ( l );
        }
        if( gatherSpdItem != null ) {
            StatEntry g = _survivor.GetStat ( SurvivorBase.Stat.GatherSpeed );
            gatherSpdItem.SetWithEntry ( g );
        }
        if ( marchSpdItem != null ) {
            StatEntry m = _survivor.GetStat ( SurvivorBase.Stat.MarchSpeed );
            marchSpdItem.SetWithEntry ( m );
        }

        if ( levelTxt != null ) {
            levelTxt.text = _survivor.Level.ToString();
        }
		
        // The rarity button is only refreshed while it is active in the hierarchy and enabled. At
        // maximum rarity it is disabled with a fixed label; otherwise it shows the next promotion
        // cost, with any shortfall emphasized.
        if( rarityUpBtn != null && rarityUpBtn.isActiveAndEnabled ) {
            if ( _survivor.AtMaxRarity ) {
                rarityUpBtn.interactable = false;
                rarityUpBtn.Set ( "Max Rarity", null, false, null, null );
            } else {
                rarityUpBtn.interactable = true;
                rarityUpBtn.Configure ().Action ( INCREASE_RARITY_KEY )
                    .EmphasizeDeficit ()
                    .Costs ( new ICommerceCost[] { _survivor.NextPromotionCost } )
                    .Go ();
            }
        }

        if( talentList != null ) {
            // Talent displays receive 1-based positions, so talentList[0] gets 1.
            for( int i =0; i < talentList.Length; i++ ) {
                talentList[i].Set ( _survivor, i + 1 );
            }
        }
        if ( manualsBalance != null ) {
            // When no manual archetype matches this survivor, the balance is set to a null cost
            // instead of keeping the previous survivor's balance.
            ManualArchetype archetype = ItemArchetypeCache.Instance.ManualForSurvivor ( _survivor );

            if ( archetype != null ) {
                manualsBalance.Set ( Character.Instance.MakeBalance ( archetype ) );
            } else {
                manualsBalance.Set ( ( ICommerceCost ) null );
            }
        }

    }

    /// <summary>
    /// Reads the next promotion cost and the player's resources for it. Every talent button is
    /// first reset to the glass material and switched off, then at most one is highlighted. For
    /// example, at rarity 3 with a cost of 50: holding 60 highlights talentList[3] and shows
    /// "60/50"; holding 40 highlights nothing, shows "40/50" and fills the bar to 0.8.
    /// </summary>
    void UpdateCouncilProgress () {
        ItemArchetype manual = _survivor.ManualArchetype;
        ICommerceCost cost = _survivor.NextPromotionCost;
        if( councilBookImage != null ) {
            councilBookImage.ImageRef = manual.icon;
        }
        talentClickable = _survivor.rarity;
        // The reset only happens when glassMaterial is assigned.
        for ( int i = 0; i < talentList.Length; i++ ) {
            if ( glassMaterial != null ) {
                talentList[i].chooseButton.gameObject.GetComponent<Image> ().material = glassMaterial;
                talentList[i].chooseButton.SetImmediateToggleWithEffects ( false );
            }
        }
        // Highlighting needs an index from 0 to 5, a non-null cost with a non-zero amount, and
        // enough resources to pay that amount in full.
        if ( talentClickable > -1 && talentClickable < 6 && talentList != null && cost != null && cost.Amount != 0 && cost.Amount <= Character.Instance.GetResourcesForCost ( cost ) ) {
            TalentDisplay talent = talentList[talentClickable];
            Image image = talent.chooseButton.gameObject.GetComponent<Image> ();
            if ( image != null && highlightMaterial != null ) {
                image.material = highlightMaterial;
            }
            talent.chooseButton.SetImmediateToggleWithEffects ( true );
        } 
        if ( councilProgressTxt != null ) {
            if ( !_survivor.AtMaxRarity ) {
                // Below maximum rarity this shows resources held over the cost, for example
                // "40/50". At maximum it shows "At Max".
                councilProgressTxt.text = string.Format ( "{0}/{1}", Character.Instance.GetResourcesForCost ( cost ), cost.Amount );
            } else {
                councilProgressTxt.text = "At Max";
            }
        }
        if ( councilProgressBar != null ) {
            // Min caps the fill at 1 when resources exceed the cost, so 60 held against 50 gives 1
            // rather than 1.2. At maximum rarity the bar is always full.
            float val = _survivor.AtMaxRarity ? 1f : Mathf.Min ( 1, (float)Character.Instance.GetResourcesForCost ( cost ) / (float) cost.Amount );
            councilProgressBar.SetProgressBarWithPerc ( val, false, false, 1.5f );
        }
    }

    void GoToBase () {
        UIMgr.Instance.ClosePanel<SurvivorsDetailsPanel> ();
        GameEventManager.Raise<GameViewEvent> ( GameViewEvent.BaseNoFade );
    }

    /// <summary>
    /// Council survivors show the comic group plus leadership, load, gather speed and march speed.
    /// Other survivors show the rarity-up group plus accuracy, attack, avoidance, defense and
    /// health.
    /// </summary>
    void UpdatePanelStatus () {
        bool c = _survivor.Council;
        if ( comicGroup != null ) {
            comicGroup.SetActive ( c );
        }
        if( rarityUpGroup != null ) {
            rarityUpGroup.gameObject.SetActive ( !c );
        }

        if( accuracyItem != null ) {
            accuracyItem.gameObject.SetActive ( !c );
        }
        if( attackItem != null ) {
            attackItem.gameObject.SetActive ( !c );
        }
        if ( avoidanceItem != null ) {
            avoidanceItem.gameObject.SetActive ( !c );
        }
        if ( defenseItem != null ) {
            defenseItem.gameObject.SetActive ( !c );
        }
        if ( healthItem != null ) {
            healthItem.gameObject.SetActive ( !c );
        }
        if ( healthObj != null ) {
            healthObj.SetActive ( !c );
        }

        if( leadershipItem != null ) {
            leadershipItem.gameObject.SetActive ( c );
        }
        if( loadItem != null ) {
            loadItem.gameObject.SetActive ( c );
        }
        if( gatherSpdItem != null ) {
            gatherSpdItem.gameObject.SetActive ( c );
        }
        if ( marchSpdItem != null ) {
            marchSpdItem.gameObject.SetActive ( c );
        }
    }

    /// <summary>
    /// For a survivor who is not a council, the health area is shown. The current value is wrapped
    /// in a red rich-text color tag while the survivor is wounded.
    /// </summary>
    void UpdateHealthDisplays () {
        if ( _survivor.Council ) {
            if ( healthObj != null ) {
                healthObj.SetActive ( false );
            }
        } else {
            if ( healthObj != null ) {
                healthObj.SetActive ( true );
            }

            bool wounded = _survivor.Wounded;

            if( healthTxt != null ) {
                StatEntry health = _survivor.GetStat ( SurvivorBase.Stat.Health );
                string txt = wounded ? "<color=red>{0}</color>" : "{0}";
                healthTxt.text = string.Format ( txt, health.value );
            }
        }
    }

    /// <summary>
    /// Checks run in priority order: maximum level, then injured (only for non-council survivors),
    /// then busy. The first match is shown as floating text at this display's position.
    /// </summary>
    public void OnLevelUp () {
        string message = string.Empty;
        if ( _survivor.AtMaxLevel ) {
            message = "Max Level!\nUpgrade your Personnel Files";
        } else if ( !_survivor.Council && _survivor.Wounded ) {
            message = "Survivor is injurd \nCan't level up";
        } else if ( !_survivor.Available ) {
            message = "Survivor is busy \nCan't level up";
        }

		if(message != string.Empty) {
			// The floating text starts at this display's position with an offset of 20 upward,
			// grows from scale 1 to 2, and fades from white to transparent.
			FloatyTextManager.instance.ShowUIText(new FloatyTextData(
			message, transform.position, 
			0, new Vector3(0, 20, 0),
			TextStylerTWD.StyleType.LargeBody,
			new FloatyTextScaleEffect(Vector3.one, new Vector3(2f,2f,2f)),
			new FloatyTextColorEffect(Color.white, new Color(1,1,1,0))));

            return;
		}

    }

    /// <summary>
    /// IndexOf returns -1 for a display that is not in talentList. Checking talentClickable &gt; -1
    /// keeps a -1 index from matching the "none" value, so only the one highlighted button can
    /// promote.
    /// </summary>
    public void OnTalentBtnPromote ( TalentDisplay talentItem ) {
		int x = Array.IndexOf(talentList, talentItem);
		Debug.Log("this is the index of this click " + x);
        if ( talentClickable > -1 && talentClickable == x) {
            OnPromote ();
        }
    }

    /// <summary>
    /// A council is blocked only while busy. A non-council survivor is blocked first for being
    /// injured and then for being busy. A blocking message is shown as floating text and stops the
    /// promotion.
    /// </summary>
    public void OnPromote () {
        string message = string.Empty ;
        if ( _survivor.Council && !_survivor.Available ) {
            message = "Council is busy \nCan't Promote"; 
        } else if(!_survivor.Council) {
            if ( _survivor.Wounded ) {
                message = "Survivor is injured \nCan't Promote";
            } else if ( !_survivor.Available ) {
                message = "Survivor is busy \nCan't Promote.";
            }
        }
		if(message != string.Empty) {
			FloatyTextManager.instance.ShowUIText(new FloatyTextData(
			message, transform.position, 
			0, new Vector3(0, 20, 0),
			TextStylerTWD.StyleType.LargeBody,
			new FloatyTextScaleEffect(Vector3.one, new Vector3(2f,2f,2f)),
			new FloatyTextColorEffect(Color.white, new Color(1,1,1,0))));

            return;
		}
        // Locked while the promotion display is set; nothing here sends a request whose reply would
        // unlock it, so it is unlocked again below.
        UIMgr.Instance.IsUILocked = true;

        // Only councils pass data to the panel's promotion prefab: the current rarity, and the
        // next cost's amount as the total count.
        ExcitingPanel excitingPanel = UIMgr.Instance.FindPanel<ExcitingPanel>();
        if ( _survivor.Council ) {
            int rarity = _survivor.rarity;
            excitingPanel.promotionPrefab.SetRarityNum ( rarity );
            // When there is no next promotion cost, totalCount keeps whatever value it already
            // had.
            if( _survivor.NextPromotionCost != null ) {
                excitingPanel.promotionPrefab.totalCount = _survivor.NextPromotionCost.Amount;
            }
        }
        UIMgr.Instance.IsUILocked = false;
    }

    void OnRarityIncrease () {
        RarityIncreasePanel.Set ( _survivor );
    }
}
