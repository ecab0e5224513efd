/*
 * Builds a list of selectable item displays from the archetype cache and keeps their quantities
 * current. Enable subscribes to the character's item-change event and then builds the list.
 * Disable tears the list down and then unsubscribes. Populate first clears, then filters with the
 * filter delegate and optionally sorts with sorter. It then instantiates one display per kept
 * archetype under itemsListRoot, joins each select button to toggleGroup, and records
 * button-to-archetype maps in both directions. Item changes only refresh the quantities on the
 * existing displays; they do not rebuild the list.
 */
using System.Collections.Generic;
using UnityEngine;

public class ItemToggleGroup : MonoBehaviour
{
    public RectTransform itemsListRoot;
    public ItemDisplay itemPrefab;
    public UIButtonToggleGroup toggleGroup;

    [HideInInspector]
    public ArchetypeFilter filter;
    [HideInInspector]
    public ArchetypeSorter sorter;
    [HideInInspector]
    public Dictionary<UIButton, ItemArchetype> toggleToItemMap =
        new Dictionary<UIButton, ItemArchetype>();
    public Dictionary<ItemArchetype, UIButton> itemToToggleMap =
        new Dictionary<ItemArchetype, UIButton>();
    [HideInInspector]
    public List<ItemArchetype> filteredItems = new List<ItemArchetype>();

    public delegate bool ArchetypeFilter(ItemArchetype archetype);
    public delegate int ArchetypeSorter(ItemArchetype lArchetype, ItemArchetype rArchetype);

    public void Enable()
    {
        Character.Instance.ItemsChanged += UpdateQuantities;
        Populate();
    }

    public void Disable()
    {
        Cleanup();
        Character.Instance.ItemsChanged -= UpdateQuantities;
    }

    private void Populate()
    {
        // Clearing first keeps a repeated Populate from stacking a second set of displays and
        // stale map entries on top of the old ones.
        Cleanup();

        //Filter
        List<ItemArchetype> archetypes = ItemArchetypeCache.Instance.archetypes;
        for (int i = 0; i < archetypes.Count; i++)
        {
            ItemArchetype archy = archetypes[i];
            // An archetype is kept only when a filter is assigned and returns true, so with no
            // filter the list stays empty.
            if (filter != null && filter(archy) == true)
            {
                filteredItems.Add(archy);
            }
        }

        //Sort
        if (sorter != null)
        {
            // The sorter follows Comparison rules: negative puts the left archetype first,
            // positive puts it after, and zero leaves the pair's order to List.Sort, which is not
            // stable.
            filteredItems.Sort((lArchetype, rArchetype) => sorter(lArchetype, rArchetype));
        }

        //Populate
        for (int i = 0; i < filteredItems.Count; i++)
        {
            ItemDisplay newItemDisplay = Object.Instantiate(itemPrefab);
            // Passing false keeps the prefab's local position and scale relative to the new parent
            // instead of preserving its world placement.
            newItemDisplay.transform.SetParent(itemsListRoot, false);
            ItemArchetype archy = filteredItems[i];

            newItemDisplay.MinQuantityToShow = 1;
            newItemDisplay.Set(archy);
            UIButton button = newItemDisplay.selectBtn;
            button.ConfigureAsToggle(toggleGroup);

            // Indexer assignment overwrites, so an archetype appearing twice maps to the button
            // created last.
            toggleToItemMap[button] = archy;
            itemToToggleMap[archy] = button;
        }
    }

    private void UpdateQuantities()
    {
        // By default GetComponentsInChildren skips inactive objects, so only active displays get
        // their quantity refreshed.
        ItemDisplay[] itemDisplays = itemsListRoot.GetComponentsInChildren<ItemDisplay>();
        for (int i = 0, len = itemDisplays.Length; i < len; i++)
        {
            ItemDisplay display = itemDisplays[i];
            display.UpdateQuantity();
        }
    }

    private void Cleanup()
    {
        itemsListRoot.ClearChildren();
        toggleToItemMap.Clear();
        itemToToggleMap.Clear();
        filteredItems.Clear();
    }
}
