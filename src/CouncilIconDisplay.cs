/*
 * Shows one survivor as a roster cell. A virtual list hands the cell a SurvivorBase through Set,
 * which clears the images when the item changes and then fills the portrait, texts, class icon and
 * wounded or busy state. Start wires the info and claim buttons to the nearest ISelectionHandler
 * above the cell. After population, ConfigureExtra hides the level and power labels. For an
 * unowned Council it shows the unowned group and shows the claim button only when the character
 * can afford the next promotion cost.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CouncilIconDisplay : MonoBehaviour, VirtualList.IViewFor<SurvivorBase>
{
    [Tooltip("The square headshot portrait of the survivor")]
    public WebSprite portrait;
    [Tooltip("The survivor's name")]
    public TextMeshProUGUI nameTxt;
    [Tooltip("The survivors level")]
    public TextMeshProUGUI levelTxt;
    [Tooltip("This sirvivor's Power Level, a calculation that is used to sort and grade them as players")]
    public TextMeshProUGUI powerTxt;
    [Tooltip("An icon based on the class of the survivor (Warrior, Healer, Scout, etc.)"),]
    public WebSprite classIcon;
    [Tooltip("(Optional) A group of components visible when the survivor is Unowned.  Only applies to the Council panel")]
    public GameObject unownedGroup;
    [Tooltip("(Optional) A group of components visible when the survivor is Wounded.")]
    public GameObject woundedGroup;
    [Tooltip("(Optional) A group of components visible when the survivor is Busy.")]
    public GameObject busyGroup;
    [Tooltip("(Optional) A ProgressBar that shows the Council progess to next level.  Only applies to the Council panel")]
    public ProgressItem councilBar;
    [Tooltip("(Optional) Shows the health value of a survivor when wounded.")]
    public TextMeshProUGUI woundedValue; 
    [Tooltip("(Optional) A new panel should open upon click, so this is not needed")]
    public Button missionBtn;

    // location based UI buttons/image
    
    [Tooltip("(Optional) Shows the details on the council member.  Only applies to the Council panel")]
    public Button infoBtn;

    [Tooltip("(Optional) Unlocks the Council Member.  Only applies to the Council panel")]
    public Button claimBtn;
    [Tooltip("(Optional) A Lock Icon to signify they are locked, but can be unlocked.")]
    public GameObject claimLockIcon;

    private SurvivorBase _survivor;
    
    /// <summary>
    /// The search starts at transform.parent, so it looks above this cell. If no handler is found,
    /// the info and claim buttons get no listeners.
    /// </summary>
    void Start()
    {
        // We need to inform our parent list that we've been selected
        // we will acquire a reference to the ISelectionHandler so that we don't
        // have to do so every time we are selected.  This creastes a requirement
        // that you have a list implementing an ISelectionHandler above you in the hierarchy
        var _selectionHandler = transform.parent.GetComponentInParent<ISelectionHandler<SurvivorBase>>();
        
        if (_selectionHandler != null)
        {
            if (infoBtn != null)
            {
                // The lambda reads _survivor at click time, not when the listener is added, so it
                // follows later Set calls on a reused cell.
                infoBtn.onClick.AddListener(() =>
                {
                    _selectionHandler.HandleSelection(_survivor);
                });
            }

            if (claimBtn != null)
            {
                claimBtn.onClick.AddListener(() =>
                {
                    _selectionHandler.HandleSelection(_survivor);
                });
            }
        }

        if (missionBtn != null)
        {
            missionBtn.onClick.AddListener(() =>
            {
            });
        }
    }
    
    /// <summary>
    /// Cleanup runs only when the reference differs, so setting the same survivor again keeps its
    /// images. A null survivor returns before any text or state group is touched.
    /// </summary>
    public void Set(SurvivorBase survivor)
    {
        // Refresh our list if the object is different
        if (!object.ReferenceEquals(_survivor, survivor))
        {
            Cleanup();
        }
        _survivor = survivor;
        
        if (object.ReferenceEquals(null, _survivor))
        {
            return;
        }
        
        Populate(survivor);
        
    }

    /// <summary>
    /// Only the portrait and class icon images are cleared here.
    /// </summary>
    private void Cleanup()
    {
        portrait.ImageRef = null;
        classIcon.ImageRef = null;
    }
    
    /// <summary>
    /// Both state groups are switched off first so a reused cell does not keep the previous
    /// survivor's wounded or busy look.
    /// </summary>
    private void Populate(SurvivorBase survivor)
    {
        if (busyGroup != null)
        {
            busyGroup.SetActive(false);
        }

        if (woundedGroup != null)
        {
            woundedGroup.SetActive(false);
        }
        
        portrait.ImageRef = survivor.portrait;
        if (nameTxt != null)
        {
            nameTxt.text = _survivor.name;
        }

        if (levelTxt != null)
        {
            levelTxt.text = _survivor.Level.ToString();
        }

        if (powerTxt != null)
        {
            powerTxt.text = _survivor.PowerLevel.ToString();
        }
        
        // When ClassIcon is null, classIcon keeps its current image. Set has already cleared that
        // image if the survivor changed.
        if (survivor.ClassIcon != null)
        {
            classIcon.ImageRef = survivor.ClassIcon;
        }

        if (survivor.Wounded)
        {
            if (woundedGroup != null)
            {
                if (busyGroup != null)
                {
                    // Set off in case it is on
                    busyGroup.SetActive(false);  
                }
                
                woundedGroup.SetActive(true);      
            }

            // Health is shown as value/max; for example, value 3 and max 10 give "3/10".
            var stat = survivor.GetStat(SurvivorBase.Stat.Health);
            var currentHealth = stat.value.ToString();
            var maxHealth = stat.max.ToString();
            if (woundedValue != null)
            {
                woundedValue.text = $"{currentHealth}/{maxHealth}";
            }
        }
        
        // This check runs after the wounded one, so a survivor that is both wounded and busy shows
        // only the busy group, provided a busy group exists.
        if (survivor.Busy && busyGroup != null)
        {
            if (woundedGroup != null)
            {
                // Set off in case it is on
                woundedGroup.SetActive(false);  
            }
            
            busyGroup.SetActive(true);      
        }
        
        // At this point we are done 
        ConfigureExtra();
    }
    
    /// <summary>
    /// Runs for every survivor, Council or not. Level, power and claim elements are hidden each
    /// time, and only the claim button can be shown again, on the unowned Council path.
    /// </summary>
    private void ConfigureExtra()
    {
        var council = _survivor as Council;
        // Hide the Lvl / PWR labels so that we can display a level bar
        levelTxt.gameObject.SetActive(false);
        powerTxt.gameObject.SetActive(false);
        
        claimBtn.gameObject.SetActive(false);
        
        if (unownedGroup != null)
        {
            unownedGroup.SetActive(false);
        }
        
        // An unowned Council hides the wounded group even if Populate turned it on, and also hides
        // the mission button.
        if (council != null && !council.owned)
        {
            
            if (unownedGroup != null)
            {
                unownedGroup.SetActive(true);
            }

            if (woundedGroup != null)
            {
                woundedGroup.SetActive(false);  
            }
            
            // Hide the lvl setup button as we will use this element to show our lock/unlock state
            levelTxt.gameObject.SetActive(false);
            missionBtn.gameObject.SetActive(false);

            var cost = _survivor.NextPromotionCost;
            // The claim button appears only when NextPromotionCost is affordable. Otherwise it
            // stays hidden from the step above.
            if (Character.Instance.CanAffordCost(cost))
            {
                claimBtn.gameObject.SetActive(true);
            }
            else
            {
            }

            if (councilBar != null)
            {
            }
        }
        
    }
}
