/*
 * Popup panel listing the crates that give one resource type, with a cost item showing how much of
 * that resource is protected. View finds the shared panel instance, refills it only when the type
 * changes or the panel is inactive, and opens it. Closing clears the virtual list.
 */
using System.Collections.Generic;
using TMPro;
using UI.Utility;
using UnityEngine;
using UnityEngine.UI;

public class ResourceDetailsPanel : UIPanel {
    public VirtualList.AbstractVirtualList items;
    public TextMeshProUGUI headerTitleTxt;
    public CostItem protectedRss;

    private ResourceDescription.Type type;
    private IBuildingManager buildingManager;
    
    public override UIConfig.LayerNames Layer
    {
        get { return UIConfig.LayerNames.Popup; }
    }

    public static void View(ResourceDescription.Type type) {
        ResourceDetailsPanel panel = UIMgr.Instance.FindPanel<ResourceDetailsPanel>();

        // Repopulation is skipped when the same type is shown and the panel is active, which keeps
        // the list as it is.
        if (panel.type != type || !panel.Active) {
            panel.type = type;
            panel.SetResourceType(type);
        }
        panel.Open();
    }

    public override void Awake()
    {
        base.Awake();
        // The building manager is cached once here, from the character instance that exists at
        // Awake.
        buildingManager = Character.Instance.BuildingManager;
    }

    void Start() {
        headerTitleTxt.text = "Resource Details";
        EscapeButton.onClick.AddListener(Close);
    }

    protected override void OnExit() {
        base.OnExit();
        // Clearing on exit lets View rebuild the list the next time the panel opens.
        items.Clear();
    }

    public void SetResourceType(ResourceDescription.Type type) {
        this.type = type;
        SetProtectedResourceDisplay();
        PopulateCrateList();
    }

    private void SetProtectedResourceDisplay() {
        ResourceProtection protection = buildingManager.ResourceProtection();
        ResourceDescription rss = GameData.Instance.GetResource(type);
        // Resources unknown to the game data leave the protected display unchanged.
        if (null != rss)
        {
            var resCost = rss.MakeCost(protection.ProtectedResourceAmount(type));
            protectedRss.Set(resCost, false);
        }
    }

    private void PopulateCrateList() {
        List<ResourceCrateArchetype> cratesOfInterest = new List<ResourceCrateArchetype>();

        List<ItemArchetype> allItemArchetypes = ItemArchetypeCache.Instance.archetypes;
        for (int i = 0; i < allItemArchetypes.Count; i++)
        {
            // The cast filters out every archetype that is not a resource crate, and the type
            // check keeps only crates for the shown resource.
            var crate = allItemArchetypes[i] as ResourceCrateArchetype;
            if (null != crate && crate.ResourceType == type)
            {
                cratesOfInterest.Add(crate);
            }
        }

        // Each matching crate gets its own ResourceCrateArchetypeDisplay row through the simple
        // source.
        items.SetSource(new VirtualList.SimpleSource<ResourceCrateArchetype, ResourceCrateArchetypeDisplay>(cratesOfInterest));
    }
}
