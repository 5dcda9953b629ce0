/*
 * Displays one gold-for-credits exchange offer and passes clicks to the owning MarketWnd.
 * SetExchangeItemInfo must run before any click, because it stores the parent window and computes
 * the credits amount scaled by player level.
 */
using UnityEngine;
using UnityEngine.UI;

public class MarketExchangeItemScript : MonoBehaviour {
	public Text Price;
	public Text InGameValueText;
	public Image ItemIcon;

	private MarketItems_Constants.MarketExchangeItem ItemInfo;
	private MarketWnd ParentWnd;
	private int inGameVal;

	void Start ()
	{
		
	}
	
	void Update ()
	{
		
	}

	public void OnItemClicked()
	{
		ParentWnd.ExchangeItemClicked(ItemInfo.Price, inGameVal);
	}

	public void SetExchangeItemInfo(MarketItems_Constants.MarketExchangeItem item, MarketWnd parent)
	{
		// The multiplier stays 1 for levels at or below MAX_MULT_LEVEL that have no table entry,
		// and levels above it use the top entry. For example, an InGameValue of 100 with
		// multiplier 3 shows and sends 300.
		byte creditsMul = 1;
		if (MarketItems_Constants.MarketCreditsMult.ContainsKey(UserManager.GetInstance().GetLevel()))
		{
			creditsMul = MarketItems_Constants.MarketCreditsMult[UserManager.GetInstance().GetLevel()];
		} else if(UserManager.GetInstance().GetLevel() > MarketItems_Constants.MAX_MULT_LEVEL){
			creditsMul = MarketItems_Constants.MarketCreditsMult[MarketItems_Constants.MAX_MULT_LEVEL];
		}
		ParentWnd = parent;
		ItemInfo = item;

		inGameVal = item.InGameValue * creditsMul;
		InGameValueText.text = inGameVal.ToString();
		Price.text = item.Price.ToString();
		ItemIcon.sprite = Resources.Load<Sprite>("Market/" + item.IconImageSprite);
	}
}
