/*
 * Fills one compact survivor entry for a virtual list, for either a SurvivorBase or a Survivor.
 * Set binds the survivor and clears images only when the reference changes. Populate then resets
 * the visibility groups to the owned state and fills the texts, icons, status, wounded and rarity
 * views. ConfigureExtra runs last and overrides those groups for a council that is not owned,
 * showing whether its cost can be paid. The select button found at Start always forwards the
 * survivor bound at the time of the click.
 */
using ServerData.Commerce;
using ServerData.Items;
using UI;
using UI.Survivors;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The Survivor view interface is implemented explicitly and forwards to Set(SurvivorBase), so both
/// kinds of list use one binding path.
/// </summary>
public class SurvivorIconDisplay : MonoBehaviour, VirtualList.IViewFor<SurvivorBase>, VirtualList.IViewFor<Survivor> {
    public WebSprite portrait;
    public TMPro.TextMeshProUGUI nameTxt;
    public TMPro.TextMeshProUGUI levelTxt;
    public TMPro.TextMeshProUGUI powerTxt;
    public TMPro.TextMeshProUGUI damageTxt;
    public TMPro.TextMeshProUGUI talentTxt;
    public WebSprite talentIcon;
    public TMPro.TextMeshProUGUI className;
    public WebSprite classIcon;
    public Button selectBtn;
    public GameObject ownedGroup;
    public GameObject unownedGroup;
    public GameObject lockedGroup;
    public GameObject unlockedGroup;
    public GameObject woundedGroup;
    public UI.Survivors.SurvivorStatusDisplay statusDisplay;
    public SurvivorWoundedIconDisplay woundedIconDisplay;
    public SurvivorRarityDisplay survivorRarityDisplay;

    public TMPro.TextMeshProUGUI woundedValue;

    [Header ( "Council Progress" )]
    public CostItem councilManualBalance;
    public TMPro.TextMeshProUGUI councilManualCostTxt;

    /// <summary>
    /// The survivor currently shown. It may be null after Set(null).
    /// </summary>
    SurvivorBase _survivor;

    void VirtualList.IViewFor<Survivor>.Set(Survivor survivor){
        Set(survivor);
    }

    /// <summary>
    /// The handler is searched from the parent upward and only when a select button exists. The
    /// lambda reads _survivor when clicked, so it follows later calls to Set.
    /// </summary>
    void Start () {
        if( selectBtn != null ) {
            var selectionHandler = transform.parent.GetComponentInParent<ISelectionHandler<SurvivorBase>> ();
            if ( selectionHandler != null ) {
                selectBtn.onClick.AddListener ( () => selectionHandler.HandleSelection ( _survivor ) );
            }
         }
    }

    /// <summary>
    /// Rebinding the same reference skips Cleanup and keeps the current images while Populate
    /// rewrites them. Binding null clears the images and skips Populate, so the texts keep their
    /// old values.
    /// </summary>
    public void Set ( SurvivorBase survivor ) {
        if ( !object.ReferenceEquals(_survivor, survivor) ) {
            Cleanup ();
        }
        _survivor = survivor;
        if ( !object.ReferenceEquals( null, _survivor ) ) {
            Populate ( survivor );
        }
    }

    /// <summary>
    /// portrait is used here and in Populate without a null check, so it must be assigned. The
    /// other fields are optional.
    /// </summary>
    void Cleanup () {
        portrait.ImageRef = null;
        if ( classIcon != null ) {
            classIcon.ImageRef = null;
        }
        if( survivorRarityDisplay != null ) {
            survivorRarityDisplay.ResetDisplay ();
        }
    }

    /// <summary>
    /// Every group is first reset to the owned, unlocked-off state. A reused entry therefore does
    /// not keep the wounded or unowned groups of the survivor it showed before.
    /// </summary>
    void Populate ( SurvivorBase survivor ) {
        if( ownedGroup != null ) {
            ownedGroup.SetActive ( true );
        }
        if ( unownedGroup != null ) {
            unownedGroup.SetActive ( false );
        }
        if ( lockedGroup != null ) {
            lockedGroup.SetActive ( false );
        }
        if ( unlockedGroup != null ) {
            unlockedGroup.SetActive ( false );
        }
        if ( woundedGroup != null ) {
            woundedGroup.SetActive ( false );
        }
        if ( statusDisplay != null ) {
            statusDisplay.SetStatus ( survivor );
        }
        if ( woundedIconDisplay != null ) {
            woundedIconDisplay.SetSurvivor ( survivor );
        }
        if ( survivorRarityDisplay != null ) {
            survivorRarityDisplay.ShowRarity ( survivor.Rarity (), survivor.Clazz () );
        }
        portrait.ImageRef = survivor.portrait;

        if( nameTxt != null ) {
            nameTxt.text = _survivor.name;
        }

        if ( levelTxt != null ) {
            levelTxt.text = _survivor.Level.ToString();
        }
        if ( powerTxt != null ) {
            powerTxt.text = _survivor.PowerLevel.ToString();
        }
        if ( className != null ) {
            className.text = _survivor.clazz.ToString();
        }
        if ( classIcon != null && survivor.ClassIcon != null ) {
            classIcon.ImageRef = survivor.ClassIcon;
        }
        // Only the first talent is shown. With no talents, the text and icon are cleared.
        if( talentTxt != null && survivor.talents.Count > 0 ) {
            talentTxt.text = survivor.talents[0].name;

        } else if ( talentTxt != null ) {
            talentTxt.text = string.Empty;
        }
        if( talentIcon != null && survivor.talents.Count > 0) {
            talentIcon.ImageRef = survivor.talents[0].icon;
        } else if ( talentIcon != null ) {
            talentIcon.ImageRef = null;
        }
        // A wounded survivor swaps the owned group for the wounded group only when a wounded group
        // is assigned. The value text, such as "30/100", is written either way.
        if( survivor.Wounded) {
            if( woundedGroup != null ) {
                if ( ownedGroup != null ) {
                    ownedGroup.SetActive ( false );
                }
                
                woundedGroup.SetActive ( true );
            }

            StatEntry s = survivor.GetStat ( SurvivorBase.Stat.Health );
            string currHealth = s.value.ToString ();
            string maxHealth = s.max.ToString ();

            if ( woundedValue != null ) {
                woundedValue.text = string.Format ( "{0}/{1}", currHealth, maxHealth );
            }
        }
        ConfigureExtra ();
    }

    /// <summary>
    /// Only a council that is not owned changes anything here. Its owned and wounded groups are
    /// hidden, and the unlocked group shows when the next promotion cost can be paid; otherwise the
    /// locked group shows. The manual balance and the cost amount are then filled in.
    /// </summary>
    void ConfigureExtra () {
        Council c = _survivor as Council;
        if( c != null && !c.owned ) {
            if ( unownedGroup != null ) {
                unownedGroup.SetActive ( true );
            }
            if( ownedGroup != null ) {
                ownedGroup.SetActive ( false );
            }
            if( woundedGroup != null ) {
                woundedGroup.SetActive ( false );
            }

            ICommerceCost cost = _survivor.NextPromotionCost;
            if ( Character.Instance.CanAffordCost ( cost ) ) {
                if ( lockedGroup != null ) {
                    lockedGroup.SetActive ( false );
                }
                if ( unlockedGroup != null ) {
                    unlockedGroup.SetActive ( true );
                }
            } else {
                if ( lockedGroup != null ) {
                    lockedGroup.SetActive ( true );
                }
                if ( unlockedGroup != null ) {
                    unlockedGroup.SetActive ( false );
                }
            }
            if( councilManualBalance != null ) {
                councilManualBalance.Set ( _survivor.ManualArchetype.MakeBalance (), false );
            }
            if ( councilManualCostTxt != null ) {
                councilManualCostTxt.text = cost.Amount.ToString();
            }
        }
    }

}
