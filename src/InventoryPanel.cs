/*
 * Popup panel that switches between an inventory view and a store view and narrows both by
 * category toggles. InventoryLoader and InventoryStoreLoader assign InventoryController and
 * StoreController, so both must be set before the panel is entered or any toggle fires. Entering
 * resets the panel to the inventory tab with the first category selected and no filters. Choosing
 * a category passes that toggle's item types to the inventory controller and, while the store tab
 * is active, to the store controller. Exiting hides both views.
 */
using UnityEngine.UI;
using TMPro;
using UI.Inventory;

public class InventoryPanel : UIPanel
{
	public override UIConfig.LayerNames Layer{ get { return UIConfig.LayerNames.Popup; } }

    public ToggleGroup categoryToggleGroup;
    public Toggle[] categoryToggleBtns;
    public TextMeshProUGUI headerTitleTxt;
    public CostsDisplay costContainer;
    public Toggle InventoryToggle;
    public Toggle StoreToggle;

    public InventoryToggleButton ActiveToggle { get; set; }
    public InventoryController InventoryController{ get; set; }
    public InventoryStoreController StoreController{ get; set; }

    /// <summary>
    /// Read by OnItemFilterToggleChanged to decide whether the store view must also be refreshed
    /// with the new filters.
    /// </summary>
    private bool InspectingInventory = true;


    public static void View()
	{
		// Works on the single panel instance UIMgr finds; the header is set before Open.
		InventoryPanel panel = UIMgr.Instance.FindPanel<InventoryPanel>();
        panel.headerTitleTxt.text = "Inventory";
		panel.Open();
	}

    private void Start()
    {
        EscapeButton.onClick.AddListener(Close);

        InventoryToggle.onValueChanged.AddListener(OnInventoryToggled);
        StoreToggle.onValueChanged.AddListener(OnStoreToggled);
        
        for(int i = 0; i < categoryToggleBtns.Length; i ++)
        {
            categoryToggleBtns[i].onValueChanged.AddListener(OnItemFilterToggleChanged);
        }
    }

    /// <summary>
    /// Removes exactly the listeners Start added, then runs the base cleanup.
    /// </summary>
    protected override void OnDestroy()
    {
        EscapeButton.onClick.RemoveListener(Close);

        InventoryToggle.onValueChanged.RemoveListener(OnInventoryToggled);
        StoreToggle.onValueChanged.RemoveListener(OnStoreToggled);
        
        for(int i = 0; i < categoryToggleBtns.Length; i ++)
        {
            categoryToggleBtns[i].onValueChanged.RemoveListener(OnItemFilterToggleChanged);
        }

        base.OnDestroy();
    }

    protected override void OnEnter()
    {
        base.OnEnter();
        ResetPanel();
    }

    private void ResetPanel()
    {
        // Setting isOn raises onValueChanged only when the value changes, so both tab handlers are
        // also called directly to force inventory shown and store hidden.
        InventoryToggle.isOn = true;
        OnInventoryToggled(true);
        OnStoreToggled(false);

        // Turns every category off except index 0, then turns index 0 on, which makes it the
        // default category; categoryToggleBtns must hold at least one toggle.
        for(int i = 1; i < categoryToggleBtns.Length; i ++)
        {
            categoryToggleBtns[i].isOn = false;
        }
        categoryToggleBtns[0].isOn = true;

        // Runs after the toggle changes, so any filter their handlers applied is replaced by no
        // active toggle and cleared filters.
        ActiveToggle = null;
        InventoryController.ClearFilters();
    }

    protected override void OnExit()
    {
        base.OnExit();
     
        // Both views are hidden on exit, whichever tab was showing.
        InventoryController.HideView();
        StoreController.HideView();
    }

    private void OnItemFilterToggleChanged(bool isOn)
    {
        // Handlers also fire when a toggle turns off; only a toggle turning on while the group
        // reports one on does any work.
        if(isOn && categoryToggleGroup.AnyTogglesOn())
        {
            for(int i = 0; i < categoryToggleBtns.Length; i ++)
            {
                if(categoryToggleBtns[i].isOn)
                {
                    // Each toggle found on replaces ActiveToggle and reapplies its ItemFilters, so
                    // if several are on, the last one in the array wins.
                    Toggle toggle = categoryToggleBtns[i];
                    if(toggle != null)
                    {
                        ActiveToggle = toggle.GetComponent<InventoryToggleButton>();
                        if(ActiveToggle != null)
                        {
                            InventoryController.SetFilters(ActiveToggle.ItemFilters);

                            // The store view is refreshed only while the store tab is active; on
                            // the inventory tab it stays hidden.
                            if(!InspectingInventory)
                            {
                                StoreController.ShowView(ActiveToggle.ItemFilters);
                            }
                        }
                    }
                }
            }
        }
    }

    private void OnStoreToggled(bool isStoreSelected)
    {
        if(isStoreSelected)
        {
            // Uses the chosen category's filters when one exists, otherwise the full store list.
            if(ActiveToggle != null)
            {
                StoreController.ShowView(ActiveToggle.ItemFilters);
            }
            else
            {
                StoreController.ShowView();
            }
        }
        else
        {
            StoreController.HideView();
        }
    }

    private void OnInventoryToggled(bool isInventorySelected)
    {
        if(isInventorySelected)
        {
            // InspectingInventory follows only the inventory toggle; the store handler never
            // changes it.
            InspectingInventory = true;
            InventoryController.ShowView();
        }
        else
        {
            InspectingInventory = false;
            InventoryController.HideView();
        }
    }
}
