using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The inventory window. One instance lives under the hangar UI; its back button hides it, so the
/// same instance is shown again by ShowLootPanel.
/// </summary>
public class InventoryController : MonoBehaviour
{
    private static InventoryController Instance;

    [SerializeField] private LootPanel Loot;
    [SerializeField] private Button    BackButton;

    public static InventoryController GetInstance()
    {
        return Instance;
    }

    public LootPanel GetLootPanel()
    {
        return Loot;
    }

    /// <summary>
    /// Shows the window on top of the hangar UI with its loot panel.
    /// </summary>
    public void ShowLootPanel()
    {
        gameObject.SetActive(true);
        transform.SetAsLastSibling();
        Loot.gameObject.SetActive(true);
    }

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        BackButton.onClick.AddListener(OnBack);
    }

    void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    private void OnBack()
    {
        gameObject.SetActive(false);
    }
}
