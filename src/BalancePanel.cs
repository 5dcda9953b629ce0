/*
 * Shows the user's credits and gold, seeding both labels in Start and then following
 * balance-update events until destroyed. The two buy buttons open the market in Exchange or Gold
 * mode.
 */
using UnityEngine;
using UnityEngine.UI;

public class BalancePanel : MonoBehaviour
{
    public Text CreditsAmountText;
    public Text GoldAmountText;
    public Button BuyCreditsBtn;
    public Button BuyGoldBtn;

    private void Start()
    {
        CreditsAmountText.text = UserManager.GetInstance().GetMoney().ToString();
        GoldAmountText.text = UserManager.GetInstance().GetGold().ToString();
        UserManager.GetInstance().OnbalanceUpdateEvent += OnBalanceUpdatedEvent;
        BuyCreditsBtn.onClick.AddListener(OnBuyCreditsClicked);
        BuyGoldBtn.onClick.AddListener(OnBuyGoldClicked);
    }

    void OnBuyCreditsClicked()
    {
        UserManager.GetInstance().ShowMarket(MarketWnd.IAPWindowMode.Exchange);
    }

    void OnBuyGoldClicked()
    {
        UserManager.GetInstance().ShowMarket(MarketWnd.IAPWindowMode.Gold);
    }

    /// <summary>
    /// The exp argument is not displayed here.
    /// </summary>
    void OnBalanceUpdatedEvent(int money, int gold, uint exp)
    {
        CreditsAmountText.text = money.ToString();
        GoldAmountText.text = gold.ToString();
    }

    void OnDestroy()
    {
        UserManager.GetInstance().OnbalanceUpdateEvent -= OnBalanceUpdatedEvent;
    }
}
