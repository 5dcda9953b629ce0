using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One loot entry with a count: a fixed count (battle reward) or the user's own count (-1), and
/// optionally the count required (recipe or price) shown as "have/required".
/// </summary>
public class LootItem : MonoBehaviour
{
    public delegate void ItemClick(LootEntry item);
    public event ItemClick OnItemClick;

    [SerializeField] private Image Icon;
    [SerializeField] private Text  Count;
    [SerializeField] private Color EnoughColor    = new Color(1f, 1f, 1f);
    [SerializeField] private Color NotEnoughColor = new Color(0.8f, 0f, 0.08f);

    private LootEntry Entry;
    private int       ItemCount  = -1;
    private int       Requiered  = -1;

    /// <summary>
    /// count -1 shows the user's own count and follows its changes; requiered -1 means no
    /// requirement.
    /// </summary>
    public void SetItem(LootEntry entry, int count, int requiered)
    {
        Entry     = entry;
        ItemCount = count;
        Requiered = requiered;
        Icon.sprite = Entry.GetSprite();
        ShowCount();
    }

    public LootEntry GetEntry()
    {
        return Entry;
    }

    public int GetCount()
    {
        if (ItemCount == -1 && Entry != null)
        {
            return UserManager.GetInstance().GetLoot(Entry.id);
        }
        return ItemCount;
    }

    public int GetRequiered()
    {
        return Requiered;
    }

    private void ShowCount()
    {
        if (Entry == null)
        {
            return;
        }

        int count = GetCount();
        if (Requiered != -1)
        {
            Count.text  = count + "/" + Requiered;
            Count.color = count >= Requiered ? EnoughColor : NotEnoughColor;
        }
        else
        {
            Count.text  = count.ToString();
            Count.color = EnoughColor;
        }
    }

    void Awake()
    {
        var button = GetComponent<Button>();
        if (button != null)
        {
            button.onClick.AddListener(OnClick);
        }
    }

    void Start()
    {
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
    /// Raised on the thread that set the loot, so the text is updated on the main thread.
    /// </summary>
    private void OnLootValUpdated(byte id)
    {
        if (Entry == null || Entry.id != id || ItemCount != -1)
        {
            return;
        }

        Dispatcher.instance.InvokeOnMainThread(() =>
        {
            if (this == null)
            {
                return;
            }
            ShowCount();
        });
    }

    private void OnClick()
    {
        if (Entry != null && OnItemClick != null)
        {
            OnItemClick(Entry);
        }
    }
}
