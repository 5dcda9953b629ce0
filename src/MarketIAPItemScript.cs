/*
 * Displays one real-money purchase offer and passes its product id to the owning MarketWnd on
 * click. SetIAPItemInfo must run first to set the parent and item. The price text comes from
 * IAPManager.
 */
using UnityEngine;
using UnityEngine.UI;

public class MarketIAPItemScript : MonoBehaviour
{
	public Text Price;
	public Text InGameValueText;
	public Image ItemIcon;
	public Image LabelImage;

	private MarketItems_Constants.MarketIAPItem ItemInfo;
	private MarketWnd ParentWnd;

	void Start()
	{

	}

	void Update()
	{

	}

	public void OnItemClicked()
	{
		ParentWnd.IAPItemClicked(ItemInfo.ProductId);
	}

	public void SetIAPItemInfo(MarketItems_Constants.MarketIAPItem item, MarketWnd parent)
	{
		ParentWnd = parent;
		ItemInfo = item;
		// The label appears only when the item names a label sprite and the language is known.
		// Russian loads the name with "_rus" appended, and every other language loads it with
		// "_eng".
		if(item.LabelImageSprite != string.Empty && UserManager.GetInstance().GetCurrentLanguage() != SystemLanguage.Unknown)
		{
			LabelImage.gameObject.SetActive(true);
			string labelSpriteName = item.LabelImageSprite;
			labelSpriteName += UserManager.GetInstance().GetCurrentLanguage() == SystemLanguage.Russian ? "_rus" : "_eng";
            LabelImage.sprite = Resources.Load<Sprite>("Market/" + labelSpriteName);
		}
		else
		{
			LabelImage.gameObject.SetActive(false);
		}
		InGameValueText.text = item.InGameValue.ToString();
		Price.text = IAPManager.GetInstance().GetProductPrice(item.ProductId);
		ItemIcon.sprite = Resources.Load<Sprite>("Market/" + item.IconImageSprite);
	}
}
