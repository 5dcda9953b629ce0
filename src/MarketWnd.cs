/*
 * Runs a market window with two tabs: real-money gold packs and gold-to-credits exchange offers.
 * Each time it is enabled it fills both scroll lists from MarketItems_Constants, and item clicks
 * come back through IAPItemClicked or ExchangeItemClicked. An exchange is checked against the gold
 * balance, confirmed in a message box, then sent over the network.
 */
using UnityEngine;
using UnityEngine.UI;

public class MarketWnd : MonoBehaviour {
	public enum IAPWindowMode
	{
		Gold,
		Exchange
	};

	public Toggle IAPToggle;
	public Toggle ExchangeToggle;

	public GameObject IAPPanel;
	public GameObject ExchangePanel;

	public Transform IAPScrollContent;
	public Transform ExchangeScrollContent;

	public MarketIAPItemScript IAPItemPrefab;
	public MarketExchangeItemScript ExchangeItemPrefab;
	private AudioSource UIAudioSource;

	private void Awake()
	{
		// An object tagged UIAudioSource must exist when this window wakes. PlayUISound uses the
		// cached source.
		UIAudioSource = GameObject.FindWithTag("UIAudioSource").GetComponent<AudioSource>();
	}

	public void PlayUISound()
	{
		UIAudioSource.Play();
	}

	public void OnEnable()
	{
		FillExchangePanel();
		FillIAPPanel();
	}

	public void SetWindowMode(IAPWindowMode mode)
	{
		// Exactly one tab's toggle and panel end up on. Exchange turns the exchange side on and
		// the gold side off, and Gold does the reverse.
		bool set = IAPWindowMode.Exchange == mode;
		IAPToggle.isOn = !set;
		ExchangeToggle.isOn = set;
		IAPPanel.SetActive(!set);
		ExchangePanel.SetActive(set);
	}

	private void FillExchangePanel()
	{
		// A list whose child count already equals the item count is taken as filled, so
		// re-enabling the window adds no duplicates.
		if(ExchangeScrollContent.childCount == MarketItems_Constants.MarketExchangetems.Count)
		{
			return;
		}

		foreach(MarketItems_Constants.MarketExchangeItem item in MarketItems_Constants.MarketExchangetems)
		{
			MarketExchangeItemScript instance = Instantiate(ExchangeItemPrefab, ExchangeScrollContent);
			instance.SetExchangeItemInfo(item, this);
		}
	}

	private void FillIAPPanel()
	{
		if (IAPScrollContent.childCount == MarketItems_Constants.MarketIAPItems.Count)
		{
			return;
		}

		foreach (MarketItems_Constants.MarketIAPItem  item in MarketItems_Constants.MarketIAPItems)
		{
			MarketIAPItemScript instance = Instantiate(IAPItemPrefab, IAPScrollContent);
			instance.SetIAPItemInfo(item, this);
		}
	}

	public void IAPItemClicked(string product_id)
	{
		Debug.Log("IAPItemClicked:Attempt to buy " + product_id);
		PlayUISound();
		IAPManager.GetInstance().BuyProduct(product_id);
	}

	public void ExchangeItemClicked(int gold_amount, int credits_amount)
	{
		Debug.Log("ExchangeItemClicked:Attempt to exchange gold " + gold_amount);
		PlayUISound();
		Exchange(gold_amount, credits_amount);
	}

	public void Exchange(int gold_amount, int credits_amount)
	{
		// With too little gold nothing is sent. The error box's main button switches the window to
		// the Gold tab.
		if (gold_amount > UserManager.GetInstance().GetGold())
		{
			UserManager.GetInstance().ShowMessage(LocalizationManager.GetInstance().GetText("IAP_EX_ERR_HEADER"), LocalizationManager.GetInstance().GetText("IAP_EX_ERR_MESSAGE"), true, false, true, LocalizationManager.GetInstance().GetText("BUY_GOLD_BUTTON"), string.Empty, LocalizationManager.GetInstance().GetText("NOT_ENOUGH_CREDITS_DISMISS_BTN"),
				() =>
				{
					SetWindowMode(IAPWindowMode.Gold);
				}, null, null, "Hangar", true);
			return;
		}

		string header = LocalizationManager.GetInstance().GetText("IAP_EX_HEADER");
		string msg = string.Format(LocalizationManager.GetInstance().GetText("IAP_EX_MESSAGE"), gold_amount, credits_amount);

		UserManager.GetInstance().ShowMessage(header, msg, true, true, false, string.Empty, string.Empty, string.Empty,
		() =>
		{
			// On confirmation the screen is locked before the purchase request is sent.
			UserManager.GetInstance().LockScreen(true);
			NetworkManager.GetInstance().Send(new CBuyCredits(gold_amount), 3);
		}, null, null, "Hangar", true);
	}
}
