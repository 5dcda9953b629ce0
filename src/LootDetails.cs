using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Details of the selected loot entry: picture, name, description, the user's count and, for a
/// craftable entry, its recipe with the craft button. Crafting asks the server, which spends the
/// recipe's loot and answers with the new counts (UserManager.SetLoot).
/// </summary>
public class LootDetails : MonoBehaviour
{
    [SerializeField] private Image      LootImage;
    [SerializeField] private Text       LootName;
    [SerializeField] private Text       LootDescription;
    /// <summary>
    /// The user's count, through the LOOT_CURRENT_COUNT format.
    /// </summary>
    [SerializeField] private Text       CountText;
    /// <summary>
    /// Holds the recipe items and the craft button; shown only for craftable entries.
    /// </summary>
    [SerializeField] private Transform  RecipePanel;
    /// <summary>
    /// Slots for the recipe's ingredients; at least as many as the longest recipe.
    /// </summary>
    [SerializeField] private LootItem[] RecipeItems;
    [SerializeField] private Button     CraftButton;

    private LootEntry CurrentEntry;
    private bool      hideCount;

    /// <summary>
    /// Hides the user's count of the shown entry.
    /// </summary>
    public bool HideCount
    {
        get { return hideCount; }
        set
        {
            hideCount = value;
            CountText.gameObject.SetActive(!hideCount);
        }
    }

    public LootEntry GetCurrentEntry()
    {
        return CurrentEntry;
    }

    public void SetEntry(LootEntry entry)
    {
        CurrentEntry = entry;
        Show();
    }

    private void Show()
    {
        if (CurrentEntry == null)
        {
            return;
        }

        LootImage.sprite     = CurrentEntry.GetSprite();
        LootName.text        = CurrentEntry.GetName();
        LootDescription.text = CurrentEntry.GetDescription();
        CountText.text       = string.Format(LocalizationManager.GetInstance().GetText("LOOT_CURRENT_COUNT"), UserManager.GetInstance().GetLoot(CurrentEntry.id));
        CountText.gameObject.SetActive(!hideCount);

        LootCount[] recipe = CurrentEntry.CraftPrice;
        RecipePanel.gameObject.SetActive(recipe != null);
        for (int i = 0; i < RecipeItems.Length; ++i)
        {
            bool is_used = recipe != null && i < recipe.Length;
            RecipeItems[i].gameObject.SetActive(is_used);
            if (is_used)
            {
                RecipeItems[i].SetItem(GameEntryManager.GetInstance().LootData[recipe[i].id], -1, recipe[i].value);
            }
        }
    }

    void Start()
    {
        CraftButton.onClick.AddListener(OnCraft);
        // A click on an ingredient shows that entry.
        foreach (LootItem item in RecipeItems)
        {
            item.OnItemClick += SelectInPanel;
        }
        UserManager.GetInstance().OnLootValUpdated += OnLootValUpdated;
    }

    void OnDestroy()
    {
        if (UserManager.GetInstance() != null)
        {
            UserManager.GetInstance().OnLootValUpdated -= OnLootValUpdated;
        }
    }

    /// <summary>
    /// Raised on the thread that set the loot, so the details are redrawn on the main thread.
    /// </summary>
    private void OnLootValUpdated(byte id)
    {
        Dispatcher.instance.InvokeOnMainThread(() =>
        {
            if (this == null)
            {
                return;
            }
            Show();
        });
    }

    private void SelectInPanel(LootEntry entry)
    {
        InventoryController inventory = InventoryController.GetInstance();
        if (inventory != null)
        {
            inventory.GetLootPanel().SelectEntry(entry);
        }
        else
        {
            SetEntry(entry);
        }
    }

    /// <summary>
    /// Crafts one of the shown entry. With loot short of the recipe nothing is sent: a message
    /// offers to show the first missing ingredient.
    /// </summary>
    private void OnCraft()
    {
        if (CurrentEntry == null || CurrentEntry.CraftPrice == null)
        {
            return;
        }

        LootEntry missing = UserManager.GetInstance().HasLoot(CurrentEntry.CraftPrice);
        if (missing != null)
        {
            UserManager.GetInstance().ShowMessage(String.Empty, LocalizationManager.GetInstance().GetText("NOT_ENOUGH_LOOT_MSG"),
                true, false, true,
                LocalizationManager.GetInstance().GetText("LOOT_SHOW_BTN"), String.Empty, LocalizationManager.GetInstance().GetText("NOT_ENOUGH_CREDITS_DISMISS_BTN"),
                () => SelectInPanel(missing), null, null, "Hangar");
            return;
        }

        NetworkManager.GetInstance().Send(new CCraftLoot(CurrentEntry.id), (byte)NetworkManager.ConnectionType.Control);
    }
}
