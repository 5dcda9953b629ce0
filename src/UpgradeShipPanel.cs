/*
 * Ship upgrade panel that shows a ship's stats and lists its modules by category. For the selected
 * module it shows description, price, stat gains, ability and delivery state, with buy and boost
 * actions. SetShipInfo must be called first: it stores the ship, its module manager and the user's
 * ship data, then clears the category selection. OnCategoryToggleChanged creates a ModuleItem per
 * module of the chosen category and wires its callbacks to OnModuleSelected and
 * OnModuleDeliveryProgres, which redraw the details area. Ship-data, balance and loot events from
 * UserManager re-run OnModuleSelected with the current module, so prices, buttons and progress
 * stay current.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UpgradeShipPanel : MonoBehaviour
{
    /// <summary>
    /// Module rows made for the current category; they are destroyed and cleared on each category
    /// change.
    /// </summary>
    private                         List<Transform>                ToggleItems = new List<Transform>();
    /// <summary>
    /// ToggleGroup on this object that holds the category toggles; Awake finds it.
    /// </summary>
    private                         ToggleGroup                    CategoriesToggleGroup;
    public                          Text                           FrontArmor;
    public                          Text                           FrontArmorDiff;
    public                          Image                          ModuleImage;
    public                          Transform                      AbilityPanel;
    public                          Text                           AbilityName;
    public                          Image                          AbilityImage;
    public                          Transform                      ModulesPanel;
    public                          ToggleGroup                    ModulesToggleGroup;
    public                          Transform                      ModulePrefab;
    public                          Transform                      ModuleDescriptionPanel;
    public                          RectTransform                  ModuleDescriptionLayout;
    public                          Text                           ModuleName;
    public                          Text                           ModuleDescription;
    public                          Text                           ModuleDeliveryTime;
    public                          Text                           Health;
    public                          Text                           HealthDiff;
    public                          Image                          ShipImage;
    public                          Text                           ShipName;
    public                          Text                           ShipDescription;
    public                          Text                           Speed;
    public                          Text                           SpeedDiff;
    public                          Text                           Mobility;
    public                          Text                           MobilityDiff;
    public                          Text                           Damage;
    public                          Text                           DamageDiff;
    public                          Text                           SideArmor;
    public                          Text                           SideArmorDiff;
    public                          Text                           RearArmor;
    public                          Text                           RearArmorDiff;
    public                          Button                         BuyButton;
    public                          Text                           Price;
    public                          Button                         BoostButton;  //Кнопка Boost
    public                          Text                           BoostPrice;        //Цена бустера
    public                          Text                           DeliveryTime1;        //Время доставки
    public                          Text                           DeliveryTime2;        //Время доставки
    public                          ProgressBar                    DeliveryProgress;
    private                         ShipInfo                       ShipInfo;
    private                         UserShip                       UserShipData;
    public                          Color                          DiffColor;
    public                          Color                          BoughtDiffColor;
    private                         ModuleManager                  ShipModuleManager;
    private                         IModule                        SelectedModule;
    /// <summary>
    /// Last boost price reported by the selected row's delivery coroutine; OnBoost compares it with
    /// the gold balance.
    /// </summary>
    private                         uint                           currentBoostPrice;
    private                         AudioSource                    UIAudioSource;
    /// <summary>
    /// Slots for a module's loot cost, filled by index; a module's loot price must not list more
    /// entries than there are slots.
    /// </summary>
    [SerializeField] private        LootItem[]                     LootPriceItems;
    public                          InventoryController            InvenotryPrefab;
    [SerializeField] private        Transform                      CreditPrice;

    public          void            PlayUISound()
    {
        UIAudioSource.Play();
    }

    private void ShowShipInfo()
    {
        ShipName.text        = ShipInfo.GetLocalizedName();
        ShipDescription.text = ShipInfo.GetLocalizedDescription();
        ShipImage.sprite     = ShipInfo.GetSprite();
        var armor = ShipInfo.GetCurrentArmor();
        FrontArmor.text = armor.Front.ToString();
        SideArmor.text  = armor.Side.ToString();
        RearArmor.text  = armor.Rear.ToString();
        // Stats are shown scaled by 10 with at most two decimals; for example, a health of 1.234
        // shows as "12.34".
        Health.text     = $"{10.0f * ShipInfo.GetCurrentHealth():0.##}";
        Speed.text      = $"{10.0f * ShipInfo.GetCurrentSpeed():0.##}";
        Mobility.text   = $"{10.0f * ShipInfo.GetCurrentTurn():0.##}";
        Damage.text     = $"{10.0f * ShipInfo.GetCurrentDamage():0.##}";
    }

    public void SetShipInfo(ShipInfo info)
    {
        // UpdateShipInfo must run first, because the next two lines read ShipInfo.
        UpdateShipInfo(info);
        ShipModuleManager = ShipInfo.GetModuleManager();
        UserShipData      = UserManager.GetInstance().GetUserShipData(ShipInfo.Id);
        // int.MaxValue matches no category, so this clears the selection, switches all category
        // toggles off and hides the module list.
        OnCategoryToggleChanged(int.MaxValue);
    }

    public void UpdateShipInfo(ShipInfo info)
    {
        ShipInfo = info;
        ShowShipInfo();
    }

    public void OnBuy()
    {
        if (SelectedModule != null)
        {
            // Checks run in order, credits first and then loot. The buy confirmation appears only
            // when credits are enough and HasLoot returns null for the module's loot price.
            if (SelectedModule.CreditPrice <= UserManager.GetInstance().GetMoney())
            {
                // A non-null result goes to the not-enough-loot dialog, whose inventory button
                // opens the inventory with that entry selected.
                var loot_item = UserManager.GetInstance().HasLoot(SelectedModule.GetLootPrice());
                if (loot_item == null)
                {
                    //Buy the module with confirmation
                    UserManager.GetInstance().ShowMessage(String.Empty, LocalizationManager.GetInstance().GetText("UPGRADE_CONFIRMATION_MSG"),
                        true, true, false, String.Empty, String.Empty, String.Empty,
                        () =>
                        {
                            // The lambda reads SelectedModule when the dialog is confirmed, not
                            // when it was opened.
                            UserManager.GetInstance().BuyModule(ShipInfo.Id, SelectedModule.Id);
                            
                            // Hides the buy button and clears the stat diffs at once, without
                            // waiting for any reply.
                            BuyButton.gameObject.SetActive(false);
                            ResetAllDiffs();
                        }, null, null, "Hangar");
                }
                else
                {
                    //NotEnough loot message with move btn
                    UserManager.GetInstance().ShowMessage(String.Empty, LocalizationManager.GetInstance().GetText("NOT_ENOUGH_LOOT_MSG"),
                        true, false, true,
                        LocalizationManager.GetInstance().GetText("INVENTORY"), String.Empty, LocalizationManager.GetInstance().GetText("NOT_ENOUGH_CREDITS_DISMISS_BTN"),
                        () => OnLootItemClick(loot_item), null, null, "Hangar");
                }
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
    }

    public void OnBoost()
    {
        if (SelectedModule != null)
        {
            // currentBoostPrice is set only by delivery progress callbacks, so it reflects the
            // most recent frame of the selected module's countdown.
            if (currentBoostPrice <= UserManager.GetInstance().GetGold())
            {
                //ShowConfirmation
                UserManager.GetInstance().ShowMessage(String.Empty, LocalizationManager.GetInstance().GetText("UPGRADE_BOOST_CONFIRMATION_MSG"), true, true, false,
                    String.Empty, String.Empty, String.Empty, () =>
                    {
                        // Hides the boost button, sends the boost request for this ship and
                        // module, and locks the screen; nothing in this panel unlocks it.
                        BoostButton.gameObject.SetActive(false);
                        var msg = new CBoostShipModuleDelivery(ShipInfo.Id, SelectedModule.Id);
                        NetworkManager.GetInstance().Send(msg, 3);
                        UserManager.GetInstance().LockScreen(true);
                    }, null, null, "Hangar");
            }
            else
            {
                //NotEnough gold message with move btn
                UserManager.GetInstance().ShowMessage(String.Empty, LocalizationManager.GetInstance().GetText("NOT_ENOUGH_GOLD_MSG"), true, false, true,
                    LocalizationManager.GetInstance().GetText("NOT_ENOUGH_CREDITS_OK_BTN"), String.Empty, LocalizationManager.GetInstance().GetText("NOT_ENOUGH_CREDITS_DISMISS_BTN"),
                    () =>
                    {
                        UserManager.GetInstance().ShowMarket(MarketWnd.IAPWindowMode.Gold);
                    },
                    null, null, "Hangar");
            }
        }
    }

    public void OnCategoryToggleChanged(int selected)
    {
        // Clears the selection first, so the details area is hidden while rows are rebuilt.
        OnModuleSelected(null);
        //Delete all modules from the previous category
        foreach (var toggle_item in ToggleItems)
        {
            Destroy(toggle_item.gameObject);
        }

        ToggleItems.Clear();
        // A category is filled only when some category toggle is on and the value is a real
        // category. selected is compared with the module type cast to int.
        if (CategoriesToggleGroup.AnyTogglesOn() && selected != int.MaxValue)
        {
            var ship_modules  = ShipModuleManager.FindModules(module => (int) module.GetModuleType() == selected);
            var modules_group = ModulesPanel.GetComponent<ToggleGroup>();
            var is_first      = true;
            foreach (var ship_module in ship_modules)
            {
                var toggle_item = Instantiate(ModulePrefab, ModulesPanel);
                var module_item = toggle_item.GetComponent<ModuleItem>();
                module_item.SetModule(ship_module, ShipInfo.Id);
                // Rows are created fresh each time, so these subscriptions are never added twice
                // to the same row.
                module_item.ModuleSelectedCallback  += OnModuleSelected;
                module_item.OnModuleDeliveryProgres += OnModuleDeliveryProgres;
                toggle_item.GetComponent<Toggle>().group = modules_group;
                ToggleItems.Add(toggle_item);
                // The first module is selected and its toggle switched on, so a non-empty category
                // always opens with a detail view.
                if (is_first)
                {
                    is_first = false;
                    OnModuleSelected(ship_module);
                    toggle_item.GetComponent<Toggle>().isOn = true;
                }
            }

            // An empty category hides the module list.
            ModulesPanel.gameObject.SetActive(ship_modules.Count != 0);
        }
        else
        {
            CategoriesToggleGroup.SetAllTogglesOff();
            ModulesPanel.gameObject.SetActive(false);
        }
    }

    private void OnModuleDeliveryProgres(uint boost_price, float progres, float time_left)
    {
        DeliveryProgress.Value = progres;
        currentBoostPrice      = boost_price;
        BoostPrice.text        = boost_price.ToString();
        DeliveryTime1.text     = Utils.FormateDate(time_left);
        DeliveryTime2.text     = DeliveryTime1.text;
        // A progress of 1 or more, including the 1.1 sent when delivery ends, hides the boost
        // button and progress bar.
        if (progres >= 1)
        {
            BoostButton.gameObject.SetActive(false);
            DeliveryProgress.gameObject.SetActive(false);
        }
    }

    private void ResetAllDiffs()
    {
        HealthDiff.text     = String.Empty;
        SpeedDiff.text      = String.Empty;
        MobilityDiff.text   = String.Empty;
        DamageDiff.text     = String.Empty;
        SideArmorDiff.text  = String.Empty;
        RearArmorDiff.text  = String.Empty;
        FrontArmorDiff.text = String.Empty;
        // Price is cleared together with the diffs.
        Price.text          = string.Empty;
    }

    private void SetDiffColor(bool is_bought)
    {
        HealthDiff.color     = is_bought ? BoughtDiffColor : DiffColor;
        SpeedDiff.color      = is_bought ? BoughtDiffColor : DiffColor;
        MobilityDiff.color   = is_bought ? BoughtDiffColor : DiffColor;
        DamageDiff.color     = is_bought ? BoughtDiffColor : DiffColor;
        SideArmorDiff.color  = is_bought ? BoughtDiffColor : DiffColor;
        RearArmorDiff.color  = is_bought ? BoughtDiffColor : DiffColor;
        FrontArmorDiff.color = is_bought ? BoughtDiffColor : DiffColor;
    }

    public void OnModuleDescriptionClosed()
    {
        OnModuleSelected(null);
        // Clears the selection before switching the module toggles off.
        ModulesToggleGroup.SetAllTogglesOff();
    }

    private void OnModuleSelected(IModule module)
    {
        // Sound plays only when the selection actually changes, so event refreshes that pass the
        // same module stay silent.
        if (module != SelectedModule)
        {
            PlayUISound();
        }
        SelectedModule = module;
        // Everything optional is reset and hidden first, then rebuilt from the module. Calling
        // this again with the same module therefore fully refreshes the view.
        AbilityPanel.gameObject.SetActive(false);
        ResetAllDiffs();
        BoostButton.gameObject.SetActive(false);
        DeliveryProgress.gameObject.SetActive(false);
        if (module == null)
        {
            ModuleDescriptionPanel.gameObject.SetActive(false);
            BuyButton.gameObject.SetActive(false);
            return;
        }

        BuyButton.gameObject.SetActive(true);
        ModuleDescriptionPanel.gameObject.SetActive(true);
        ModuleName.text        = module.GetLocalizedName();
        ModuleDescription.text = module.GetLocalizedDescription();
        ModuleDeliveryTime.text = Utils.FormateDate(module.DeliveryTime);
        ModuleImage.sprite      = module.GetSprite();
        CreditPrice.gameObject.SetActive(true);
        foreach (var loot_cost_item in LootPriceItems)
        {
            loot_cost_item.gameObject.SetActive(false);
        }

        var loots = module.GetLootPrice();
        if (loots!=null)
        {
            // Each loot cost entry fills the slot with the same index, with its item looked up in
            // LootData by id.
            for (var i = 0; i < loots.Length; i++)
            {
                LootPriceItems[i].gameObject.SetActive(true);
                var loot = GameEntryManager.GetInstance().LootData[loots[i].id];
                LootPriceItems[i].SetItem(loot, -1, loots[i].value);
            }
        }

        // Forces the description layout to recalculate at once after its texts and cost items
        // change.
        LayoutRebuilder.ForceRebuildLayoutImmediate(ModuleDescriptionLayout);
        // Buying is possible only when the ship itself has a non-zero availability time that is
        // not in the future.
        if (UserShipData.AvailabilityTime == 0 || UserShipData.AvailabilityTime > UserManager.GetInstance().GetServerTime())
        {
            BuyButton.interactable = false;
        }
        else
        {
            BuyButton.interactable = true;
        }

        Price.text = module.CreditPrice.ToString();
        // A module present in ModulesAvailability counts as bought: buy and cost are hidden and
        // diffs use BoughtDiffColor. Boost and progress show only while its delivery time is still
        // ahead.
        if (UserShipData.ModulesAvailability.ContainsKey(module.Id))
        {
            BuyButton.gameObject.SetActive(false);
            CreditPrice.gameObject.SetActive(false);
            foreach (var loot_cost_item in LootPriceItems)
            {
                loot_cost_item.gameObject.SetActive(false);
            }

            if (UserShipData.ModulesAvailability[module.Id] > UserManager.GetInstance().GetServerTime())
            {
                BoostButton.gameObject.SetActive(true);
                DeliveryProgress.gameObject.SetActive(true);
            }

            SetDiffColor(true);
        }
        else
        {
            SetDiffColor(false);
        }

        // Only non-zero gains are shown. Armor gains appear as plain numbers, and other gains are
        // scaled by 10 like the base stats; for example, a speed gain of 0.05 shows "+0.5".
        var armor_diff = module.GetArmorDiff();
        if (armor_diff != null)
        {
            if (armor_diff.Front != 0)
            {
                FrontArmorDiff.text =  "+" + armor_diff.Front;
            }

            if (armor_diff.Side != 0)
            {
                SideArmorDiff.text = "+" + armor_diff.Side;
            }

            if (armor_diff.Rear != 0)
            {
                RearArmorDiff.text = "+" + armor_diff.Rear;
            }
        }

        if (module.GetHealthImprovement() != 0)
        {
            HealthDiff.text = $"+{10.0f * module.GetHealthImprovement():0.##}";
        }

        if (module.GetSpeedImprovement() != 0)
        {
            SpeedDiff.text = $"+{10.0f * module.GetSpeedImprovement():0.##}";
        }

        if (module.GetTurnImprovement() != 0)
        {
            MobilityDiff.text = $"+{10.0f * module.GetTurnImprovement():0.##}";
        }

        if (module.GetDamageImprovement() != 0)
        {
            DamageDiff.text = $"+{10.0f * module.GetDamageImprovement():0.##}";
        }

        if (module.GetIsAbility())
        {
            AbilityPanel.gameObject.SetActive(true);
            AbilityName.text  = module.GetLocalizedAbilityName();
            AbilityImage.sprite = module.GetAbilitySprite();
        }
        else
        {
            AbilityPanel.gameObject.SetActive(false);
        }
    }

    private void Awake()
    {
        CategoriesToggleGroup = GetComponent<ToggleGroup>();
        // The module list starts hidden until a category is chosen.
        ModulesPanel.gameObject.SetActive(false);
        UIAudioSource = GameObject.FindWithTag("UIAudioSource").GetComponent<AudioSource>();
    }

    private void Start()
    {
        BuyButton.onClick.AddListener(OnBuy);
        BoostButton.onClick.AddListener(OnBoost);
        UserManager.GetInstance().OnShipDataUpdated += UpgradeShipPanel_OnShipDataUpdated;
        UserManager.GetInstance().OnbalanceUpdateEvent += OnbalanceUpdateEvent;
        UserManager.GetInstance().OnLootValUpdated += OnLootValUpdated;
        // These click handlers open the inventory on the clicked loot entry.
        for (var i = 0; i < LootPriceItems.Length; i++)
        {
            LootPriceItems[i].OnItemClick += OnLootItemClick;
        }
    }

    /// <summary>
    /// This handler and the balance handler ignore their arguments and just redraw the current
    /// selection.
    /// </summary>
    private void OnLootValUpdated(byte id) {
        OnModuleSelected(SelectedModule);
    }

    private void OnbalanceUpdateEvent(int money, int gold, uint exp) {
        OnModuleSelected(SelectedModule);
    }

    private void OnLootItemClick(LootEntry item)
    {
        StartCoroutine(CoOpenInventory(item));
    }

    private System.Collections.IEnumerator CoOpenInventory(LootEntry entry)
    {
        // When no inventory exists yet, one is instantiated under the HangarUI root, and the
        // coroutine waits one frame before calling GetInstance again.
        if (InventoryController.GetInstance()==null)
        {
            Instantiate(InvenotryPrefab, GameObject.FindWithTag("HangarUI").transform);
            yield return null;
        }

        InventoryController.GetInstance().ShowLootPanel();
        // A null entry only opens the loot panel without selecting anything.
        if (entry != null) {
            InventoryController.GetInstance().GetLootPanel().SelectEntry(entry);
        }
    }

    private void OnDestroy()
    {
        UserManager.GetInstance().OnShipDataUpdated -= UpgradeShipPanel_OnShipDataUpdated;
        UserManager.GetInstance().OnbalanceUpdateEvent -= OnbalanceUpdateEvent;
        UserManager.GetInstance().OnLootValUpdated -= OnLootValUpdated;
    }

    private void UpgradeShipPanel_OnShipDataUpdated(uint ship_id)
    {
        // Only updates for the displayed ship redraw the stats and the current selection.
        if (ShipInfo.Id == ship_id)
        {
            ShowShipInfo();
            OnModuleSelected(SelectedModule);
        }
    }
}
