using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One ship in the ships window: name, picture, price from the server's ship data, and its state
/// for the user (not bought, in delivery, bought, current). Buys, makes current and opens the
/// ship's UpgradeShipPanel.
/// </summary>
public class ShipShopItem : MonoBehaviour
{
    public Text             ShipName;
    public Image            ShipImage;
    /// <summary>
    /// Credit price; shown while the ship is not bought.
    /// </summary>
    public Text             Price;
    public Button           BuyButton;
    public Button           SelectButton;
    public Button           DetailsButton;
    /// <summary>
    /// Shown on the user's current ship.
    /// </summary>
    public Transform        CurrentMark;
    /// <summary>
    /// Shown while the bought ship is being delivered.
    /// </summary>
    public Transform        DeliveryPanel;
    public Text             DeliveryTime;
    public ProgressBar      DeliveryProgress;
    /// <summary>
    /// Made under the HangarUI object when no UpgradeShipPanel exists under this item's root yet.
    /// </summary>
    public UpgradeShipPanel UpgradePanelPrefab;

    private ShipInfo        Info;
    private bool            IsDelivering;

    public void SetShipInfo(ShipInfo info)
    {
        Info = info;
        ShipName.text    = Info.GetLocalizedName();
        ShipImage.sprite = Info.GetSprite();
        Refresh();
    }

    public ShipInfo GetShipInfo()
    {
        return Info;
    }

    void Awake()
    {
        BuyButton.onClick.AddListener(OnBuy);
        SelectButton.onClick.AddListener(OnSelect);
        DetailsButton.onClick.AddListener(OnDetails);
    }

    void Start()
    {
        UserManager.GetInstance().OnShipDataUpdated += OnShipDataUpdated;
    }

    void OnDestroy()
    {
        if (UserManager.GetInstance() != null)
        {
            UserManager.GetInstance().OnShipDataUpdated -= OnShipDataUpdated;
        }
    }

    void OnEnable()
    {
        if (Info != null)
        {
            Refresh();
        }
    }

    private void OnShipDataUpdated(uint ship_id)
    {
        // A change of the current ship updates the old and the new one, so every item listens.
        if (Info != null)
        {
            Refresh();
        }
    }

    /// <summary>
    /// Shows the state of the ship for the user: AvailabilityTime 0 means not bought, a time
    /// still ahead of the server time means in delivery.
    /// </summary>
    private void Refresh()
    {
        UserShip ship_data = UserManager.GetInstance().GetUserShipData(Info.Id);
        GameEntryManager.ShipData price = GameEntryManager.GetInstance().GetShipData(Info.Id);
        bool is_bought  = ship_data.AvailabilityTime != 0;
        IsDelivering    = is_bought && ship_data.AvailabilityTime > UserManager.GetInstance().GetServerTime();
        bool is_current = UserManager.GetInstance().GetCurrentUserShip() == Info.Id;

        Price.text = price != null ? price.Credits.ToString() : "-";
        Price.gameObject.SetActive(!is_bought);
        BuyButton.gameObject.SetActive(!is_bought);
        // Without the server's price the ship cannot be bought.
        BuyButton.interactable = price != null;
        SelectButton.gameObject.SetActive(is_bought && !IsDelivering && !is_current);
        CurrentMark.gameObject.SetActive(is_current);
        DeliveryPanel.gameObject.SetActive(IsDelivering);
        if (IsDelivering)
        {
            ShowDelivery();
        }
    }

    private void ShowDelivery()
    {
        UserShip ship_data = UserManager.GetInstance().GetUserShipData(Info.Id);
        GameEntryManager.ShipData price = GameEntryManager.GetInstance().GetShipData(Info.Id);
        float time_left = ship_data.AvailabilityTime - UserManager.GetInstance().GetServerTime();
        DeliveryTime.text = Utils.FormateDate(time_left);
        if (price != null && price.DeliveryTime > 0)
        {
            DeliveryProgress.Value = (price.DeliveryTime - time_left) / price.DeliveryTime;
        }
    }

    void Update()
    {
        if (IsDelivering && Info != null)
        {
            if (UserManager.GetInstance().GetUserShipData(Info.Id).AvailabilityTime > UserManager.GetInstance().GetServerTime())
            {
                ShowDelivery();
            }
            else
            {
                // Delivered: the ship can now be made current.
                Refresh();
            }
        }
    }

    private void OnBuy()
    {
        GameEntryManager.ShipData price = GameEntryManager.GetInstance().GetShipData(Info.Id);
        if (price == null)
        {
            return;
        }

        if (price.Credits <= UserManager.GetInstance().GetMoney())
        {
            UserManager.GetInstance().ShowMessage(String.Empty, LocalizationManager.GetInstance().GetText("SHIP_BUY_CONFIRMATION_MSG"),
                true, true, false, String.Empty, String.Empty, String.Empty,
                () =>
                {
                    UserManager.GetInstance().BuyShip(Info.Id);
                }, null, null, "Hangar");
        }
        else
        {
            //NotEnough credits message with move btn
            UserManager.GetInstance().ShowMessage(String.Empty, LocalizationManager.GetInstance().GetText("NOT_ENOUGH_CREDITS_MSG"), true, false, true,
                LocalizationManager.GetInstance().GetText("NOT_ENOUGH_CREDITS_OK_BTN"), String.Empty, LocalizationManager.GetInstance().GetText("NOT_ENOUGH_CREDITS_DISMISS_BTN"),
                () => UserManager.GetInstance().ShowMarket(MarketWnd.IAPWindowMode.Exchange),
                null, null, "Hangar");
        }
    }

    private void OnSelect()
    {
        UserManager.GetInstance().SetCurrentUserShip(Info.Id);
    }

    /// <summary>
    /// Opens the upgrade panel for this ship, reusing the one already under this item's root.
    /// </summary>
    private void OnDetails()
    {
        UpgradeShipPanel panel = transform.root.GetComponentInChildren<UpgradeShipPanel>(true);
        if (panel == null)
        {
            if (UpgradePanelPrefab == null)
            {
                Debug.LogError("ShipShopItem: no UpgradeShipPanel");
                return;
            }

            GameObject hangar_ui = GameObject.FindWithTag("HangarUI");
            panel = Instantiate(UpgradePanelPrefab, hangar_ui != null ? hangar_ui.transform : transform.root);
        }

        // Activated first, so a panel that never ran has its Awake done before SetShipInfo.
        panel.gameObject.SetActive(true);
        panel.transform.SetAsLastSibling();
        panel.SetShipInfo(Info);
    }
}
