using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The daily bonus in the hangar. While active (the hangar hints keep it off until they are done)
/// it asks the server whether today's bonus is waiting; when it is, the window shows the bonus day
/// with a claim button. Claiming sends the request, and the server's answer, the reward given, is
/// shown until the window is closed.
/// </summary>
public class DailyBonusWnd : MonoBehaviour
{
    /// <summary>
    /// The window itself, shown only while there is a bonus to claim or a claimed reward to see.
    /// </summary>
    public GameObject Window;
    public Text DayText;
    public Button ClaimButton;
    public GameObject RewardPanel;
    public Text CreditsText;
    public Text GoldText;
    public Text LootText;
    public Button CloseButton;

    private UserManager SubscribedManager;
    private bool IsClaimRequested = false;

    void Awake()
    {
        ClaimButton.onClick.AddListener(OnClaimClick);
        CloseButton.onClick.AddListener(OnCloseClick);
    }

    void OnEnable()
    {
        Window.SetActive(false);
        if (UserManager.GetInstance() == null)
            return;

        SubscribedManager = UserManager.GetInstance();
        SubscribedManager.OnDailyBonusAvailableOnServer += OnDailyBonusAvailable;
        SubscribedManager.OnDailyBonusClaimedServerResp += OnDailyBonusClaimed;

        // Already known to be waiting: shown at once; otherwise the server is asked.
        if (SubscribedManager.GetDailyBonusAvailableStatus() == DailyEventsStatus.Available)
        {
            OnDailyBonusAvailable();
        }
        else
        {
            SubscribedManager.CheckDailyBonusRequest();
        }
    }

    void OnDisable()
    {
        if (SubscribedManager != null)
        {
            SubscribedManager.OnDailyBonusAvailableOnServer -= OnDailyBonusAvailable;
            SubscribedManager.OnDailyBonusClaimedServerResp -= OnDailyBonusClaimed;
            SubscribedManager = null;
        }
    }

    private void OnDailyBonusAvailable()
    {
        if (IsClaimRequested)
            return;

        // Bonus ids count days from 0.
        DayText.text = (UserManager.GetInstance().GetCurrentDailyBonusID() + 1).ToString();
        RewardPanel.SetActive(false);
        ClaimButton.gameObject.SetActive(true);
        ClaimButton.interactable = true;
        CloseButton.gameObject.SetActive(false);
        Window.SetActive(true);
    }

    private void OnClaimClick()
    {
        if (IsClaimRequested)
            return;

        IsClaimRequested = true;
        ClaimButton.interactable = false;
        UserManager.GetInstance().ClaimDailyBonusRequest();
    }

    private void OnDailyBonusClaimed()
    {
        IsClaimRequested = false;
        UserManager user_manager = UserManager.GetInstance();

        CreditsText.text = user_manager.GetDailyBonusCreditsReward().ToString();
        GoldText.text = user_manager.GetDailyBonusGoldReward().ToString();
        LootText.text = GetLootDescription(user_manager.GetDailyBonusLootReward());

        ClaimButton.gameObject.SetActive(false);
        RewardPanel.SetActive(true);
        CloseButton.gameObject.SetActive(true);
        Window.SetActive(true);
    }

    /// <summary>
    /// One line per loot item: its localized name and the count.
    /// </summary>
    private string GetLootDescription(Dictionary<byte, int> loot_items)
    {
        StringBuilder description = new StringBuilder();
        if (loot_items == null)
            return string.Empty;

        foreach (var item in loot_items)
        {
            LootEntry entry;
            string name = GameEntryManager.GetInstance().LootData.TryGetValue(item.Key, out entry) ? entry.GetName() : item.Key.ToString();
            if (description.Length > 0)
                description.Append('\n');
            description.Append(name).Append(" x").Append(item.Value);
        }
        return description.ToString();
    }

    private void OnCloseClick()
    {
        Window.SetActive(false);
    }
}
