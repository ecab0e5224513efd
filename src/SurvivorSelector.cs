using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

using VirtualList;


/// <summary>
/// This is a UI list which contains all the possible council/survivors for the guide.
/// </summary>
public class SurvivorSelector : MonoBehaviour, IListSource 
{
    public GameObject gameObj; 
    /// <summary>
    /// The list. Since this uses a srollview, also there is a scrollrectparent.
    /// </summary>
    public VirtualGridList list;
    /// <summary>
    /// Tool to remove survivors.
    /// </summary>
    public UIButton removeBtnPrefab;

    /// <summary>
    /// Rebuilt from _allCandidates on every filter change, so removals made here last only until
    /// the next FilterAndSort.
    /// </summary>
    private List<SurvivorBase> _candidates = new List<SurvivorBase>();
    /// <summary>
    /// Null between Cleanup and Set; FilterAndSort then leaves the list empty.
    /// </summary>
    private IList<SurvivorBase> _allCandidates;
    /// <summary>
    /// Owned by the caller and mutated here: chosen survivors are added and returned ones removed,
    /// so the caller sees the changes.
    /// </summary>
    private IList<SurvivorBase> _exclude;

    // Filters
    SurvivorBase.Class _filterClazz = SurvivorBase.Class.Invalid;
    /// <summary>
    /// Passed to every list item so the item knows which stat the active toggle asked for.
    /// </summary>
    SurvivorBase.Stat _sortType = SurvivorBase.Stat.Invalid;

    public event System.Action<SurvivorBase> SurvivorChosen;
    public event System.Action SurvivorReturned;

    // Class or type filters
    public ToggleGroup typeToggleGroup;
    public Toggle[] typeToggleBtns;

    private void Start()
    {
        //this filter is about what survivors it should display.
        var togglesLength = typeToggleBtns.Length;
        // Each toggle fires on both on and off; OnFilterTypeChange ignores the off events so a
        // switch is handled once.
        for (int i = 0; i < togglesLength; i++)
        {
            typeToggleBtns[i].onValueChanged.AddListener(OnFilterTypeChange);
        }
    }

    private void OnFilterTypeChange(bool isOn)
    {
        if (isOn)
        {
            // The last toggle on wins if several are on; a toggle without a SurvivorClassTag
            // yields out-of-range class and stat values.
            if (typeToggleGroup.AnyTogglesOn())
            {
                var newFilterClass = SurvivorBase.Class.Invalid;
                var togglesLength = typeToggleBtns.Length;
                for (int i = 0; i < togglesLength; i++)
                {
                    var toggle = typeToggleBtns[i];
                    if (toggle != null)
                    {
                        if (toggle.isOn)
                        {
                            var classTag = toggle.gameObject.GetComponent<SurvivorClassTag>();
                            
                            newFilterClass = (classTag == null) ? SurvivorBase.Class.Invalid : classTag.clazz;
                            _sortType      = (classTag == null) ? SurvivorBase.Stat.Invalid : classTag.statType;
                        }
                    }
                }

                //THIS FILTERS THE CLASSES THAT SHOW UP IN THE ARENA
                if (newFilterClass != _filterClazz)
                {
                    // Only a class change refilters; a toggle that changes just the stat type
                    // keeps the old list order and items.
                    _filterClazz = newFilterClass;
                    // Always refilters in survivor mode, so the class toggles have no effect on
                    // the council listing.
                    FilterAndSort(SurvivorBase.Class.Survivor);
                }
            }
        }
    }

    /// <summary>
    /// Filters and sorts the raidableChars
    /// </summary>
    private void FilterAndSort(SurvivorBase.Class classType)
    {
        _candidates.Clear();
        if (_allCandidates == null)
            return;

        
        // Assumes _exclude is non-null whenever _allCandidates is, which Set guarantees by
        // assigning both.
        foreach (SurvivorBase c in _allCandidates)
        {
            var curClass = c.clazz;

            // Exclude a survivor
            if (_exclude.Contains(c))
                continue;

            // Check Class
            if (classType == SurvivorBase.Class.Council)
            {
                _candidates.Add(c);
            }
            else if (classType == SurvivorBase.Class.Survivor)
            {
                // The Survivor class acts as the "show all" filter value.
                if (_filterClazz == SurvivorBase.Class.Survivor || _filterClazz == curClass)
                {   
                    _candidates.Add(c);
                }
            }    
        }

        // Sort by power
        SortCandidatesByPower();

        // The virtual list caches item views, so it must be told to rebind after _candidates
        // changes.
        list.Invalidate();
    }

    /// <summary>
    /// This just sorts the candidates, which you can see the boxes that live in the scroll, by their power level.
    /// </summary>
    private void SortCandidatesByPower()
    {
        // Sort by primary power
        _candidates.Sort((s1, s2) =>           
        {
            // Sort by power descending
            int result = s2.PowerLevel.CompareTo(s1.PowerLevel);
            if (result != 0)
                return result;

            // Sort by id to make sure order is deterministic
            return s2.id.CompareTo(s1.id);
        });
    }

    #region List Implementation
    /// <summary>
    /// How many candidates are shown in the scrollpanel.
    /// </summary>
    public int Count 
    { 
        get
        {
            return _candidates.Count; 
        }
    }

    /// <summary>
    /// This is called whenever the list scroll/arrow buttons move. A prefab basically gets set based on what number since they all look identical but have different candidates.
    /// Remember, this MUST react based on the item assigned. Be really mindful of what makes this happen if you do change anything.
    /// </summary>
    public void SetItem(GameObject view, int index)
    {
        // Index comes from the virtual list and must stay below Count; callers must invalidate
        // after any change to _candidates.
        SurvivorBase survivor = _candidates[index];

        TroopSelectItem selectItem = view.GetComponentInChildren<TroopSelectItem>();

        selectItem.SetTroopAndType(survivor, _sortType);

        if (selectItem.selectBtn != null)
        {
            // Views are recycled across indexes, so the previous candidate's click handler must be
            // dropped before binding this one.
            selectItem.selectBtn.onClick.RemoveAllListeners();

            selectItem.selectBtn.onClick.AddListener(() =>
            {
                OnAddSurvivor(survivor);
            });
        }
    }

    private void OnRemoveSurvivor()
    {
        if (SurvivorReturned != null)
            SurvivorReturned();
    }

    public void ReturnToCandidates(SurvivorBase survivor)
    {
        // Sorting here is overwritten because FilterAndSort clears and rebuilds the list.
        SortCandidatesByPower();

        _exclude.Remove(survivor);

        // Non-council survivors refilter in survivor mode, using the active class filter.
        SurvivorBase.Class newClass = (survivor.Council) ? SurvivorBase.Class.Council : SurvivorBase.Class.Survivor;

        FilterAndSort(newClass);

        list.Invalidate();

    }

    private void OnAddSurvivor(SurvivorBase survivor)
    {
        // A second click on a stale view finds nothing to remove and is ignored, so the event
        // fires at most once per survivor.
        bool removed = _candidates.Remove(survivor);
        
        if (removed == false)
            return;
        
        // Excluded so the survivor stays hidden across later refilters until ReturnToCandidates.
        _exclude.Add(survivor);
        
        list.Invalidate();
        
        if (SurvivorChosen != null)
        {
            SurvivorChosen(survivor);
        }
    }
    #endregion

    public void Set(IList<SurvivorBase> raidable, IList<SurvivorBase> exclude, SurvivorBase.Class classType)
    {
        Cleanup();

        _allCandidates = raidable;
        _exclude = exclude;

        // Resets to "show all" to match the first toggle, which is forced on just below.
        _filterClazz = SurvivorBase.Class.Survivor;
        // Setting isOn fires OnFilterTypeChange, which can refilter before _allCandidates is used
        // below.
        typeToggleBtns[0].isOn = true;

        FilterAndSort(classType);

        // Binding the source after filtering ensures the first layout sees the final Count.
        list.SetSourceAndCenterOn(this, 0);
    }

    public void Cleanup()
    {
        list.Clear();
        _allCandidates = null;
        _exclude = null;
        _candidates.Clear();

        _filterClazz = SurvivorBase.Class.Invalid;
        _sortType = SurvivorBase.Stat.Invalid;

        var count = typeToggleBtns.Length;
        for (int i = 0; i < count; i++)
        {
            var toggle = typeToggleBtns[i];
            // Turning every toggle off first makes the following isOn = true a real change, so its
            // listener fires.
            toggle.isOn = false;
        }
        typeToggleBtns[0].isOn = true;
    }

    public void ResetScroll()
    {
        // A value of 1 puts a horizontal scroll at its right end.
        list.scrollRect.horizontalNormalizedPosition = 1;
    }
}
