// The hangar's ships part: the ship list, the current ship, the ships window with its shop items,
// the upgrade panel and the inventory, and the hangar tutorial.
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    static partial void AddShips(HangarParts hangar)
    {
        Transform canvas = hangar.Canvas;
        // This ship list has no parent, unlike the one made under the battle root.
        ShpsList ships = ShipsList(null);

        Transform rotation = Ui.Obj("ShipRotation").transform;
        CurrentShip current = Ui.Add<CurrentShip>("CurrentShip");
        current.ShipList = ships;
        current.HangarScript = hangar.Lobby;
        current.RotationItem = rotation;
        current.LeaveSquadButton = Ui.Button("LeaveSquad", canvas);
        // The leave squad button starts hidden.
        current.LeaveSquadButton.gameObject.SetActive(false);

        ShipsButton button = Ui.Add<ShipsButton>("ShipsButton", canvas);
        button.HangarUI = canvas;
        button.ShipsWindowButton = button.gameObject.AddComponent<Button>();
        Ui.Text("Text", button.transform, "Ships");
        // Built from the inside out: the inventory prefab goes into the upgrade panel prefab,
        // which goes into the ship items of the ships window prefab.
        button.ShipsWindowPrefab = ShipsWindow(UpgradePanel(Inventory()));

        // The search includes inactive children, so a DailyBonusWnd already on the canvas is never
        // doubled; only when there is none is a filled one added here.
        if (canvas.GetComponentInChildren<DailyBonusWnd>(true) == null)
            Ui.Fill(Ui.Add<DailyBonusWnd>("DailyBonus", canvas));
        // The tutorial needs the ships window button, which is one of the controls it highlights.
        Tutorial(hangar, button.ShipsWindowButton);
    }

    /// <summary>Joins a window's close button or a category toggle the way the inspector does: a
    /// listener on a component inside the prefab, so copies call their own.</summary>
    public class ShipsUiLink : MonoBehaviour
    {
        public GameObject Window;
        public UpgradeShipPanel Panel;
        public int Category;

        public void Close()
        {
            Window.SetActive(false);
        }

        /// <summary>
        /// The value passed in is ignored, so the panel hears about every change to the toggle,
        /// both on and off.
        /// </summary>
        public void CategoryChanged(bool on)
        {
            Panel.OnCategoryToggleChanged(Category);
        }
    }

    /// <summary>
    /// Same reflection setter as in ProfileArea: a public or non-public instance field by name, and
    /// it throws when the name is not found.
    /// </summary>
    static void ShipsSet(object target, string field, object value)
    {
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
    }

    static Transform ShipsHidden(string name, Transform parent)
    {
        // Used for highlights and hints that start inactive until a script shows them.
        return Ui.Obj(name, parent, false).transform;
    }

    static Toggle ShipsToggle(string name, Transform parent, ToggleGroup group)
    {
        Toggle toggle = Ui.Add<Toggle>(name, parent);
        // The label repeats the toggle's name, so Commands.Screen shows the name next to "[x]" or
        // "[ ]".
        Ui.Text("Text", toggle.transform, name);
        toggle.group = group;
        return toggle;
    }

    static ProgressBar ShipsProgress(string name, Transform parent)
    {
        return Ui.Fill(Ui.Add<ProgressBar>(name, parent));
    }

    static LootItem ShipsLootItemPrefab()
    {
        // This loot item is a prefab to copy; ShipsLootItem below makes an item in place inside a
        // parent instead.
        LootItem item = Ui.Prefab<LootItem>("LootItem");
        item.gameObject.AddComponent<Button>();
        return item;
    }

    static LootItem ShipsLootItem(string name, Transform parent)
    {
        LootItem item = Ui.Obj(name, parent).AddComponent<LootItem>();
        item.gameObject.AddComponent<Button>();
        return Ui.Fill(item);
    }

    static InventoryController Inventory()
    {
        InventoryController inventory = Ui.Prefab<InventoryController>("Inventory");
        Ui.Fill(inventory.gameObject.AddComponent<WndController>());
        LootPanel panel = Ui.Obj("Loot", inventory.transform).AddComponent<LootPanel>();
        // Loot, ItemPrefab, Content and Details are set through ShipsSet, which reaches them
        // whether they are public or not.
        ShipsSet(inventory, "Loot", panel);
        ShipsSet(panel, "ItemPrefab", ShipsLootItemPrefab());
        ShipsSet(panel, "Content", Ui.Obj("Items", panel.transform).transform);
        LootDetails details = Ui.Fill(Ui.Obj("Details", panel.transform).AddComponent<LootDetails>());
        ShipsSet(panel, "Details", details);
        // RecipePanel is read after Ui.Fill(details) has run; the four ingredient slots,
        // Ingredient0 to Ingredient3, are put inside it.
        Transform recipe = (Transform)typeof(LootDetails).GetField("RecipePanel", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(details);
        LootItem[] slots = new LootItem[4];
        for (int i = 0; i < slots.Length; ++i)
            slots[i] = ShipsLootItem("Ingredient" + i, recipe);
        ShipsSet(details, "RecipeItems", slots);
        // The filled CraftButton belongs in the recipe panel, shown only with a recipe.
        Button craft = (Button)typeof(LootDetails).GetField("CraftButton", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(details);
        craft.gameObject.name = "Craft";
        // SetParent with false keeps the button's local position and size under its new parent.
        craft.transform.SetParent(recipe, false);

        InventoryHint hint = inventory.gameObject.AddComponent<InventoryHint>();
        // The hint's back button is the one that the inventory already holds in its non-public
        // BackButton field, so it is not a second button.
        ShipsSet(hint, "BackBtn", typeof(InventoryController).GetField("BackButton", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(inventory));
        ShipsSet(hint, "BackBtnHighlight", ShipsHidden("BackHighlight", inventory.transform));
        ShipsSet(hint, "Panel", panel);
        ShipsSet(hint, "Details", details);
        ShipsSet(hint, "CraftBtn", craft);
        ShipsSet(hint, "CraftHighlight", ShipsHidden("CraftHighlight", recipe));
        ShipsSet(hint, "LootItemhighlightPrefab", Engine.MakePrefab("LootHighlight").transform);
        return inventory;
    }

    static UpgradeShipPanel UpgradePanel(InventoryController inventory)
    {
        UpgradeShipPanel panel = Ui.Prefab<UpgradeShipPanel>("UpgradeShipPanel");
        Transform root = panel.transform;
        Ui.Fill(panel.gameObject.AddComponent<WndController>());
        ToggleGroup categories = panel.gameObject.AddComponent<ToggleGroup>();
        // Every category toggle may be off at once; the modules group below allows the same.
        categories.allowSwitchOff = true;
        panel.ModulesToggleGroup = panel.ModulesPanel.gameObject.AddComponent<ToggleGroup>();
        panel.ModulesToggleGroup.allowSwitchOff = true;
        panel.DeliveryProgress = ShipsProgress("DeliveryProgress", root);
        // The boost price and times show with the boost button and the delivery bar, which hide after delivery.
        panel.BoostPrice.transform.SetParent(panel.BoostButton.transform, false);
        panel.DeliveryTime1.transform.SetParent(panel.DeliveryProgress.transform, false);
        panel.DeliveryTime2.transform.SetParent(panel.BoostButton.transform, false);
        // The price, module name and ability name hide with the objects the script hides.
        panel.Price.transform.SetParent((Transform)typeof(UpgradeShipPanel).GetField("CreditPrice", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(panel), false);
        panel.ModuleName.transform.SetParent(panel.ModuleDescriptionPanel, false);
        panel.AbilityName.transform.SetParent(panel.AbilityPanel, false);
        panel.InvenotryPrefab = inventory;
        panel.DiffColor = Color.green;
        panel.BoughtDiffColor = Color.white;
        // Both loot price slots sit in the module description panel, so they hide whenever the
        // panel hides.
        ShipsSet(panel, "LootPriceItems", new[] { ShipsLootItem("Loot0", panel.ModuleDescriptionPanel), ShipsLootItem("Loot1", panel.ModuleDescriptionPanel) });
        Button description = panel.ModuleDescriptionPanel.gameObject.AddComponent<Button>();
        // The description panel itself is a button, so a click anywhere on it closes it.
        description.onClick.AddListener(panel.OnModuleDescriptionClosed);

        ModuleItem module = Ui.Prefab<ModuleItem>("ModuleItem");
        Toggle module_toggle = module.gameObject.AddComponent<Toggle>();
        // Each module copy's toggle reports to that copy's own OnToogle.
        module_toggle.onValueChanged.AddListener(module.OnToogle);
        module.Progress = ShipsProgress("Progress", module.transform);
        module.Normal = Color.white;
        module.Unbought = Color.gray;
        panel.ModulePrefab = module.transform;

        UpgradeHint hint = panel.gameObject.AddComponent<UpgradeHint>();
        Transform category_panel = Ui.Obj("Categories", root).transform;
        // A toggle's index is the category it passes to OnCategoryToggleChanged and is compared
        // with ShipModule.Type values, so these names must follow that enum's order for engineTgl
        // and abilitiesTgl to land on Engine and Abilities.
        string[] names = { "Weapon", "Armor", "Engine", "Abilities" };
        hint.categoryBtns = new Toggle[names.Length];
        for (int i = 0; i < names.Length; ++i)
        {
            Toggle toggle = ShipsToggle(names[i], category_panel, categories);
            ShipsUiLink link = toggle.gameObject.AddComponent<ShipsUiLink>();
            link.Panel = panel;
            link.Category = i;
            toggle.onValueChanged.AddListener(link.CategoryChanged);
            // Only the engine and ability toggles also report to the hint.
            if (i == (int)ShipModule.Type.Engine || i == (int)ShipModule.Type.Ability)
                toggle.onValueChanged.AddListener(hint.OnCategoryClick);
            hint.categoryBtns[i] = toggle;
        }
        hint.engineTgl = hint.categoryBtns[(int)ShipModule.Type.Engine];
        hint.abilitiesTgl = hint.categoryBtns[(int)ShipModule.Type.Ability];
        Button back = Ui.Button("Back", root);
        ShipsUiLink close = back.gameObject.AddComponent<ShipsUiLink>();
        close.Window = panel.gameObject;
        // Back hides the panel's root through a link inside the prefab, so each copy closes
        // itself.
        back.onClick.AddListener(close.Close);
        hint.backBtn = back;
        hint.buyBtn = panel.BuyButton;
        hint.boostBtn = panel.BoostButton;
        hint.ModuleDescriptionPanel = description;
        hint.categoryHint = ShipsHidden("CategoryHint", category_panel);
        hint.categoryHint2 = ShipsHidden("CategoryHint2", category_panel);
        hint.buyHint = ShipsHidden("BuyHint", root);
        hint.boostHint = ShipsHidden("BoostHint", root);
        hint.backHint = ShipsHidden("BackHint", root);
        // The two market buttons open the market in different modes: Market opens Exchange and
        // Market2 opens Gold.
        hint.Market = Ui.Button("Market", root, () => UserManager.GetInstance().ShowMarket(MarketWnd.IAPWindowMode.Exchange));
        hint.Market2 = Ui.Button("Market2", root, () => UserManager.GetInstance().ShowMarket(MarketWnd.IAPWindowMode.Gold));
        hint.LootHintPrefab = Engine.MakePrefab("LootHint").transform;
        hint.ModuleHighlightPrefab = Engine.MakePrefab("ModuleHighlight").transform;
        return panel;
    }

    static GameObject ShipsWindow(UpgradeShipPanel upgrade)
    {
        ShipShopItem item = Ui.Prefab<ShipShopItem>("ShipItem");
        // The delivery panel starts hidden on every ship item copy.
        item.DeliveryPanel.gameObject.SetActive(false);
        // The word "current" makes Commands.Screen show which ship item is the current ship.
        item.CurrentMark.gameObject.AddComponent<Text>().text = "current";
        item.DeliveryProgress = ShipsProgress("DeliveryProgress", item.DeliveryPanel);
        item.UpgradePanelPrefab = upgrade;
        FalconHint falcon = item.gameObject.AddComponent<FalconHint>();
        falcon.thisItem = item;
        falcon.DetailsButton = item.DetailsButton;
        // Details and upgrade are the same button on the item.
        falcon.UpgradeBtn = item.DetailsButton;
        falcon.UpgradeBtnHighLight = ShipsHidden("UpgradeHighlight", item.transform);

        GameObject window = Engine.MakePrefab("ShipsWindow");
        Ui.Fill(window.AddComponent<WndController>());
        ToggleGroup types = window.AddComponent<ToggleGroup>();
        Transform type_panel = Ui.Obj("Types", window.transform).transform;
        ShipShopContent content = Ui.Obj("ShipShopContent", window.transform).AddComponent<ShipShopContent>();
        content.ItemPrefab = item;
        content.ShipTypeToggleGroup = types;
        Toggle fighters = ShipsToggle("Fighters", type_panel, types);
        // Fighters is switched on before any listener is added, so building the window does not
        // call ShowFighters.
        fighters.isOn = true;
        fighters.onValueChanged.AddListener(content.ShowFighters);
        Toggle heavy = ShipsToggle("HeavyFighters", type_panel, types);
        heavy.onValueChanged.AddListener(content.ShowHeavyFighters);
        Toggle attackers = ShipsToggle("Attackers", type_panel, types);
        attackers.onValueChanged.AddListener(content.ShowAttackers);

        FirstShip_Shop first = window.AddComponent<FirstShip_Shop>();
        first.Market = Ui.Button("Market", window.transform, () => UserManager.GetInstance().ShowMarket(MarketWnd.IAPWindowMode.Exchange));
        first.Market2 = Ui.Button("Market2", window.transform, () => UserManager.GetInstance().ShowMarket(MarketWnd.IAPWindowMode.Gold));
        // These three type toggles are what FirstShip_Shop keeps in its cotrols array.
        first.cotrols = new Selectable[] { fighters, heavy, attackers };
        first.BackButton = Ui.Button("Back", window.transform);
        ShipsUiLink close = first.BackButton.gameObject.AddComponent<ShipsUiLink>();
        close.Window = window;
        first.BackButton.onClick.AddListener(close.Close);
        first.BackBtnHighlight = ShipsHidden("BackHighlight", window.transform);
        return window;
    }

    static void Tutorial(HangarParts hangar, Button ships_button)
    {
        Transform canvas = hangar.Canvas;
        HintWndMainScript wnd = Ui.Add<HintWndMainScript>("HintWnd", canvas);
        // The text and the Next button are found under Window, so hiding Window also hides them.
        ShipsSet(wnd, "HintWnd", Ui.Obj("Window", wnd.transform, false).AddComponent<RectTransform>());
        ShipsSet(wnd, "HintText", Ui.Text("Text", wnd.transform.Find("Window")));
        ShipsSet(wnd, "HintButton", Ui.Button("Next", wnd.transform.Find("Window")));

        HintController controller = Ui.Add<HintController>("Hints", canvas);
        Transform squad = canvas.Find("SquadPanel");
        // An existing SquadPanel on the canvas is reused; one is made only when the canvas has
        // none.
        controller.SquadPanel = squad != null ? squad : Ui.Obj("SquadPanel", canvas).transform;
        controller.HintWnd = wnd;
        // The search includes inactive children, so controls in hidden profile panels are counted
        // too.
        controller.topPanelControls = hangar.Profile.GetComponentsInChildren<Selectable>(true);
        controller.bottomPanelControls = new Selectable[] { ships_button, hangar.Lobby.JoinButton };

        WelcomeHint welcome = Ui.Add<WelcomeHint>("WelcomeHint", controller.transform);
        welcome.ShipShopBtn = ships_button;
        welcome.ShopHint = ShipsHidden("ShopHint", ships_button.transform);
        welcome.BattleBtn = hangar.Lobby.JoinButton;
        welcome.BattleHint = ShipsHidden("BattleHint", hangar.Lobby.JoinButton.transform);
        SquadHint squad_hint = Ui.Add<SquadHint>("SquadHint", controller.transform);
        // The hangar hints are listed in order: the welcome hint first, then the squad hint.
        controller.hangarHints = new Hint[] { welcome, squad_hint };
    }
}
