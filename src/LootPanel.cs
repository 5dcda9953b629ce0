using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The inventory's loot list: one LootItem per GameEntryManager loot entry, in id order, each with
/// the user's count. A click on an item, or SelectEntry, shows that entry in the details.
/// </summary>
public class LootPanel : MonoBehaviour
{
    [SerializeField] private LootItem    ItemPrefab;
    /// <summary>
    /// Parent of the items; this object when not set.
    /// </summary>
    [SerializeField] private Transform   Content;
    [SerializeField] private LootDetails Details;

    private List<LootItem> Items;

    /// <summary>
    /// Makes the items once; SelectEntry may run before Start.
    /// </summary>
    private void Fill()
    {
        if (Items != null)
        {
            return;
        }

        Items = new List<LootItem>();
        Transform parent = Content != null ? Content : transform;
        foreach (LootEntry entry in GameEntryManager.GetInstance().LootData.Values.OrderBy(e => e.id))
        {
            LootItem item = Instantiate(ItemPrefab, parent);
            item.SetItem(entry, -1, -1);
            item.OnItemClick += SelectEntry;
            Items.Add(item);
        }
    }

    void Start()
    {
        Fill();
        // The details always show an entry: the first one until another is chosen.
        if (Details.GetCurrentEntry() == null && Items.Count != 0)
        {
            SelectEntry(Items[0].GetEntry());
        }
    }

    public void SelectEntry(LootEntry entry)
    {
        Fill();
        Details.SetEntry(entry);
    }
}
