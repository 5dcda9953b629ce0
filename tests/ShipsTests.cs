/*
 * Drives the hangar's ship shop, module upgrade panel, inventory crafting and hangar tutorial
 * through their UI against the in-process game server, then checks the result both on screen and
 * on the server account. Every test starts from Hangar, which logs a new account in and can reset
 * the saved tutorial hint. Catalogue values that a test changes before login are put back in a
 * finally block, because the catalogue outlives a single test. Purchases are clicked, confirmed
 * with Yes and then awaited with game.Until, since the server's answer only arrives over later
 * frames.
 */
using System;
using System.Linq;
using GameServer;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>Jobs 15 to 18: ships, modules, inventory and the hangar tutorial.</summary>
public class ShipsTests
{
    /// <summary>A new account in the hangar with its tutorial at the given hint (past the last: done).</summary>
    static Game Hangar(int hint = int.MaxValue, Action before_login = null)
    {
        var game = new Game(false);
        // The callback runs before Start, so a change it makes to the catalogue is already in
        // place when the account logs in and loads its ships.
        before_login?.Invoke();
        game.Start();
        game.ToHangar();
        // The hint is only read after the first login, so when it differs the game saves the
        // wanted step and logs in again; the hangar then opens with the tutorial at that step.
        if (UserManager.GetInstance().GetHangarCurrentHint() != hint)
        {
            UserManager.GetInstance().SaveCurrentHint(hint);
            game.Start();
            game.ToHangar();
        }
        // Waits for both the shop button and the user manager's loading; the tests below open the
        // shop and read the account right after this.
        game.Until(() => Engine.Find("Canvas/ShipsButton") != null && UserManager.GetInstance().IsUserManagerInitDone(), "the hangar");
        return game;
    }

    static Account Me(Game game)
    {
        // Looks the logged-in user's account up on the server by id, so credits, gold, loot and
        // ships are checked where the server keeps them and not as the UI shows them.
        return game.Server.FindAccount(UserManager.GetInstance().GetId());
    }

    static void Click(Component target)
    {
        // Sends one click straight to every click handler on the object and then runs a single
        // frame, so the handlers' first reaction can be checked right afterwards.
        foreach (IPointerClickHandler handler in target.GetComponents<IPointerClickHandler>())
            handler.OnPointerClick(new PointerEventData(EventSystem.current));
        Engine.Frame();
    }

    static T Shown<T>(Game game, Func<T, bool> match, string what) where T : Component
    {
        T found = null;
        // The match is assigned inside the polled condition, so the object that ended the wait is
        // the one returned; if nothing matches in time, game.Until ends the wait under the given
        // description.
        game.Until(() => (found = UnityEngine.Object.FindObjectsOfType<T>().FirstOrDefault(match)) != null, what);
        return found;
    }

    static ShipShopItem OpenShip(Game game, ShipInfo.Type type, int id)
    {
        game.Click("Canvas/ShipsButton");
        // The type tab is named as the plural of the enum value: HeavyFighter opens
        // "Types/HeavyFighters".
        game.Click("Types/" + type + "s");
        // Only an active shop item carrying that ship id counts, because items of the other types
        // may also exist in the scene.
        return Shown<ShipShopItem>(game, item => item.GetShipInfo() != null && item.GetShipInfo().Id == id && item.gameObject.activeInHierarchy, "ship " + id);
    }

    /// <summary>Opens the upgrade panel of the starter ship on a module category and selects the module.</summary>
    static UpgradeShipPanel OpenModule(Game game, ShipModule.Type category, byte module)
    {
        Click(OpenShip(game, ShipInfo.Type.Fighter, 0).DetailsButton);
        UpgradeShipPanel panel = Shown<UpgradeShipPanel>(game, p => p.gameObject.activeInHierarchy, "the upgrade panel");
        // The category is turned into a tab name by its integer value, so this array has to stay
        // in the same order as the ShipModule.Type values.
        string[] names = { "Weapon", "Armor", "Engine", "Abilities" };
        // The category tab is clicked only when it is off, so a category that is already open is
        // left as it is.
        if (!Commands.Find("Categories/" + names[(int)category]).GetComponent<Toggle>().isOn)
            game.Click("Categories/" + names[(int)category]);
        ModuleItem item = Shown<ModuleItem>(game, m => m.GetCurrentModule().Id == module, "module " + module);
        Toggle toggle = item.GetComponent<Toggle>();
        // The module's toggle likewise is clicked only when it is not already selected.
        if (!toggle.isOn)
            Click(toggle);
        return panel;
    }

    static void Yes(Game game)
    {
        // Waits until the confirmation window is active before pressing Yes, because it opens a
        // frame or more after the button that asked for it.
        game.Until(() => Engine.Find("Canvas/MessageBox/Window").activeInHierarchy, "the message box");
        game.Click("MessageBox/Window/Yes");
    }

    [Fact]
    public void ShipIsBoughtMadeCurrentAndShown()
    {
        using var game = Hangar();
        ShipShopItem bison = OpenShip(game, ShipInfo.Type.HeavyFighter, 1);
        // Ship 1 shows the name Bison and a price of 3000 before it is bought.
        Assert.True(game.Shows("Bison") && game.Shows("3000"));
        Click(bison.BuyButton);
        Yes(game);
        game.Until(() => bison.SelectButton.gameObject.activeInHierarchy, "the bought ship");
        // A new account has 5000 credits (asserted again below), so buying at 3000 leaves 5000 -
        // 3000 = 2000.
        Assert.Equal(2000, Me(game).Credits);
        Click(bison.SelectButton);
        game.Until(() => bison.CurrentMark.gameObject.activeInHierarchy, "the current mark");
        // Pressing Select makes the server record ship 1 as the current ship, and the hangar then
        // shows that ship.
        Assert.Equal(1, Me(game).CurrentShip);
        game.Until(() => UnityEngine.Object.FindObjectsOfType<ShipInfo>().Any(s => s.Id == 1), "the ship in the hangar");
    }

    [Fact]
    public void ModuleIsBoughtDeliveredAndBoosted()
    {
        using var game = Hangar();
        UpgradeShipPanel panel = OpenModule(game, ShipModule.Type.Armor, 3);
        // Armor module 3 shows its name and its 1250 price, and no "0/1" shortfall line.
        Assert.True(game.Shows("Reinforced Armor") && game.Shows("1250") && game.Shows("0/1") == false);
        Click(panel.BuyButton);
        Yes(game);
        game.Until(() => panel.BoostButton.gameObject.activeInHierarchy && panel.DeliveryProgress.gameObject.activeInHierarchy, "the delivery");
        // The module price comes off the starting credits: 5000 - 1250 = 3750.
        Assert.Equal(5000 - 1250, Me(game).Credits);
        // Loot id 3 is still 1 after the order.
        Assert.Equal(1, Me(game).GetLoot(3));
        int gold = Me(game).Gold;
        Click(panel.BoostButton);
        Yes(game);
        // A module counts as delivered once its background is back at the item's Normal colour.
        ModuleItem item = Shown<ModuleItem>(game, m => m.GetCurrentModule().Id == 3 && m.BgImage.color == m.Normal, "the delivered module");
        // Boosting finishes the delivery at once and costs gold, and afterwards the boost button
        // is hidden.
        Assert.True(Me(game).Gold < gold);
        Assert.False(panel.BoostButton.gameObject.activeInHierarchy);
    }

    [Fact]
    public void ModuleDeliveryReportsOncePerFrameAfterAnotherPurchase()
    {
        using var game = Hangar();
        UpgradeShipPanel panel = OpenModule(game, ShipModule.Type.Ability, 1);
        // The first ability module is kept so it can be selected again after the second one is
        // ordered.
        ModuleItem first = Shown<ModuleItem>(game, m => m.GetCurrentModule().Id == 1, "module 1");
        Click(panel.BuyButton);
        Yes(game);
        game.Until(() => panel.BoostButton.gameObject.activeInHierarchy, "the first delivery");
        ModuleItem second = Shown<ModuleItem>(game, m => m.GetCurrentModule().Id == 2, "module 2");
        Click(second.GetComponent<Toggle>());
        Click(panel.BuyButton);
        Yes(game);
        // The second delivery's progress has started, so two deliveries are now running at once.
        game.Until(() => second.Progress.Value > 0, "the second delivery");
        Click(first.GetComponent<Toggle>());
        int reports = 0;
        // The handler is attached only after the first module is selected again, so just the
        // reports of the next frame are counted.
        first.OnModuleDeliveryProgres += (price, progress, left) => reports++;
        Engine.Frame();
        // One frame gives one progress report for the shown module, even though a second delivery
        // is also running.
        Assert.Equal(1, reports);
    }

    [Fact]
    public void ModuleArrivesWhenItsTimePasses()
    {
        // Weapon module 5 of the starter ship is shortened to a delivery time of 2, so the test
        // can wait for it to arrive in real time.
        Catalogue.Module weapon = Catalogue.FindShip(0).Modules[5];
        long time = weapon.DeliveryTime;
        try
        {
            // The delivery time is changed before login, through Hangar's callback, so the account
            // sees the shortened value.
            using var game = Hangar(int.MaxValue, () => weapon.DeliveryTime = 2);
            UpgradeShipPanel panel = OpenModule(game, ShipModule.Type.Weapon, 5);
            Click(panel.BuyButton);
            Yes(game);
            game.Until(() => panel.DeliveryProgress.gameObject.activeInHierarchy, "the delivery");
            Shown<ModuleItem>(game, m => m.GetCurrentModule().Id == 5 && m.BgImage.color == m.Normal, "the delivered module");
            // Gold is still 50: the module arrived because its time passed, and no boost was paid
            // for.
            Assert.Equal(50, Me(game).Gold);
        }
        finally
        {
            // Restores the catalogue value, because the catalogue is shared with every later test.
            weapon.DeliveryTime = time;
        }
    }

    [Fact]
    public void PurchasesBeyondCreditsOrLootAreRefused()
    {
        // Ability module 1 is made to cost 100000 credits, far above the new account's 5000, for
        // the second refusal below.
        Catalogue.Module module = Catalogue.FindShip(0).Modules[1];
        uint credits = module.Credits;
        try
        {
            using var game = Hangar(int.MaxValue, () => module.Credits = 100000);
            // Attacker ship 5 is also beyond the starting credits, so buying it opens the credits
            // message and not a confirmation.
            Click(OpenShip(game, ShipInfo.Type.Attacker, 5).BuyButton);
            game.Until(() => game.Shows("You do not have enough credits."), "the credits message");
            game.Click("MessageBox/Window/Ok");
            game.Click("ShipsWindow(Clone)/Back");

            UpgradeShipPanel panel = OpenModule(game, ShipModule.Type.Ability, 1);
            Click(panel.BuyButton);
            game.Until(() => game.Shows("You do not have enough credits."), "the credits message");
            game.Click("MessageBox/Window/Ok");

            // Module 0 shows "0/1", a loot shortfall, so its refusal is about loot and not
            // credits.
            panel = OpenModule(game, ShipModule.Type.Ability, 0);
            Assert.True(game.Shows("0/1"));
            Click(panel.BuyButton);
            game.Until(() => game.Shows("You do not have enough loot."), "the loot message");
            game.Click("MessageBox/Window/Ok");
            // A second of frames gives any wrongly sent purchase time to reach the server before
            // the account is checked: credits unchanged, one ship, no modules.
            Engine.RunSeconds(1);
            Assert.Equal(5000, Me(game).Credits);
            Assert.Single(Me(game).Ships);
            Assert.Empty(Me(game).Ships[0].Modules);
        }
        finally
        {
            module.Credits = credits;
        }
    }

    [Fact]
    public void ModulesCannotBeBoughtBeforeTheShipArrives()
    {
        // Ship 1 gets an hour-long delivery, so it is still on its way when its modules are
        // opened.
        Catalogue.Ship ship = Catalogue.FindShip(1);
        try
        {
            using var game = Hangar(int.MaxValue, () => ship.DeliveryTime = 3600);
            ShipShopItem bison = OpenShip(game, ShipInfo.Type.HeavyFighter, 1);
            Click(bison.BuyButton);
            Yes(game);
            // While the ship is being delivered, its delivery panel shows and Select stays hidden.
            game.Until(() => bison.DeliveryPanel.gameObject.activeInHierarchy, "the ship's delivery");
            Assert.False(bison.SelectButton.gameObject.activeInHierarchy);
            Click(bison.DetailsButton);
            UpgradeShipPanel panel = Shown<UpgradeShipPanel>(game, p => p.gameObject.activeInHierarchy, "the upgrade panel");
            game.Click("Categories/Armor");
            game.Until(() => panel.BuyButton.gameObject.activeInHierarchy, "the module");
            // The module's Buy button is shown but cannot be pressed until the ship has arrived.
            Assert.False(panel.BuyButton.interactable);
        }
        finally
        {
            // Puts the ship's delivery time back to 0 for the tests that come after.
            ship.DeliveryTime = 0;
        }
    }

    [Fact]
    public void LootIsCraftedFromItsRecipe()
    {
        using var game = Hangar();
        OpenModule(game, ShipModule.Type.Ability, 0);
        // Opens the inventory from loot item 7 as it is listed in the requirements of ability
        // module 0, with a required count of 1.
        Click(UnityEngine.Object.FindObjectsOfType<LootItem>().First(l => l.GetEntry() != null && l.GetEntry().id == 7 && l.GetRequiered() == 1));
        InventoryController inventory = Shown<InventoryController>(game, i => i.gameObject.activeInHierarchy, "the inventory");
        // The recipe for Thruster Nozzle shows none in storage and two satisfied ingredient
        // counts, 2/2 and 3/3.
        game.Until(() => game.Shows("Thruster Nozzle") && game.Shows("In storage: 0") && game.Shows("2/2") && game.Shows("3/3"), "the recipe");
        game.Click("Details/RecipePanel/Craft");
        // After crafting, storage is 1 and the count that showed 2/2 now shows 0/2.
        game.Until(() => game.Shows("In storage: 1") && game.Shows("0/2"), "the crafted item");
        Assert.Equal(1, Me(game).GetLoot(7));
        // Crafting one nozzle uses up all of loot 3 and loot 1, and adds 1 to loot 7.
        Assert.Equal(0, Me(game).GetLoot(3));
        Assert.Equal(0, Me(game).GetLoot(1));
    }

    [Fact]
    public void CraftWithShortLootIsRefused()
    {
        using var game = Hangar();
        OpenModule(game, ShipModule.Type.Ability, 0);
        Click(UnityEngine.Object.FindObjectsOfType<LootItem>().First(l => l.GetEntry() != null && l.GetEntry().id == 7));
        Shown<InventoryController>(game, i => i.gameObject.activeInHierarchy, "the inventory");
        // Selects loot entry 4 straight through the loot panel; its recipe needs more loot than
        // the account owns.
        InventoryController.GetInstance().GetLootPanel().SelectEntry(GameEntryManager.GetInstance().LootData[4]);
        game.Click("Details/RecipePanel/Craft");
        game.Until(() => game.Shows("You do not have enough loot."), "the loot message");
        Engine.RunSeconds(1);
        // After a second, loot 4 was not crafted and loot 1 is still at its starting 3, so the
        // refusal spent nothing.
        Assert.Equal(0, Me(game).GetLoot(4));
        Assert.Equal(3, Me(game).GetLoot(1));
    }

    [Fact]
    public void TutorialShowsItsHintsInOrder()
    {
        // Hint 0 is the first hint of the tutorial's first part.
        using var game = Hangar(0);
        game.Until(() => game.Shows("Welcome to the hangar!"), "the welcome hint");
        Button ships = Commands.Find("Canvas/ShipsButton").GetComponent<Button>();
        // While the welcome hint is shown, both the shop button and Join are locked.
        Assert.False(ships.interactable);
        Assert.False(Commands.Find("Canvas/Join").GetComponent<Button>().interactable);
        game.Click("HintWnd/Window/Next");
        game.Until(() => game.Shows("Open the ship shop.") && ships.interactable, "the shop hint");
        game.Click("Canvas/ShipsButton");
        game.Until(() => game.Shows("This is your first ship."), "the first ship hint");
        // The tutorial locks every ship type tab but the starter's, so HeavyFighters cannot be
        // chosen.
        Assert.False(Commands.Find("Types/HeavyFighters").GetComponent<Toggle>().interactable);
        game.Click("HintWnd/Window/Next");
        ShipShopItem falcon = Shown<ShipShopItem>(game, i => i.GetShipInfo() != null && i.GetShipInfo().Id == 0 && i.DetailsButton.interactable, "the upgrade button");
        Click(falcon.DetailsButton);
        game.Until(() => game.Shows("Open the Abilities category."), "the category hint");
        game.Click("Categories/Abilities");
        game.Until(() => game.Shows("Modules cost credits and loot."), "the module hint");
        // The saved hint is still 0 after this many steps, so leaving the game now would start the
        // tutorial again from the beginning.
        Assert.Equal(0, UserManager.GetInstance().GetHangarCurrentHint());
    }

    [Fact]
    public void TutorialSecondPartLeadsToTheEngineModuleOnce()
    {
        using var game = Hangar();
        // The account is changed under the server's lock because the server reads and writes it
        // from its own thread.
        lock (game.Server.Sync)
        {
            // Giving the starter ship modules 0 and 2 sets the account up for the tutorial's
            // second part.
            Me(game).Ships[0].Modules[0] = 1;
            Me(game).Ships[0].Modules[2] = 1;
        }
        // After the training battle is marked done, hint 0 plus a new login start the second part
        // ("Good fight, pilot!") rather than the first.
        UserManager.GetInstance().TrainingBattleDone();
        game.Until(() => UserManager.GetInstance().IsTrainingBattleDone(), "the training battle's end");
        UserManager.GetInstance().SaveCurrentHint(0);
        game.Start();
        game.ToHangar();
        game.Until(() => game.Shows("Good fight, pilot!"), "the second part's hint");
        game.Click("HintWnd/Window/Next");
        game.Until(() => game.Shows("Open the ship shop again.") && Commands.Find("Canvas/ShipsButton").GetComponent<Button>().interactable, "the shop hint");
        game.Click("Canvas/ShipsButton");
        ShipShopItem falcon = Shown<ShipShopItem>(game, i => i.GetShipInfo() != null && i.GetShipInfo().Id == 0 && i.DetailsButton.interactable, "the upgrade button");
        Click(falcon.DetailsButton);
        UpgradeShipPanel panel = Shown<UpgradeShipPanel>(game, p => p.gameObject.activeInHierarchy, "the upgrade panel");
        game.Until(() => game.Shows("Open the Abilities category."), "the category hint");
        game.Click("Categories/Abilities");
        ModuleItem ability = Shown<ModuleItem>(game, m => m.GetCurrentModule().Id == 1, "module 1");
        game.Until(() => game.Shows("Select the highlighted module."), "the module hint");
        Click(ability.GetComponent<Toggle>());
        game.Until(() => game.Shows("Press Buy to order the module."), "the buy hint");
        Click(panel.BuyButton);
        Yes(game);
        game.Until(() => game.Shows("Modules take time to arrive.") && panel.BoostButton.gameObject.activeInHierarchy, "the boost hint");
        Click(panel.BoostButton);
        Yes(game);
        game.Until(() => game.Shows("Now open the Engine category."), "the engine hint");
        game.Click("Categories/Engine");
        ModuleItem engine = Shown<ModuleItem>(game, m => m.GetCurrentModule().Id == 4, "module 4");
        game.Until(() => game.Shows("Select the highlighted engine module."), "the engine module hint");
        // A second of frames lets any repeated highlighting happen before the engine module's
        // highlights are counted.
        Engine.RunSeconds(1);
        // The engine module must hold exactly one highlight child, so the step does not add a new
        // one on each frame.
        Assert.Single(engine.transform.Cast<Transform>(), child => child.name == "ModuleHighlight(Clone)");
    }

    [Fact]
    public void TutorialResumesAndUnlocksAfterTheLastHint()
    {
        // Hint 1 starts the tutorial at the squad hints, which are the last two.
        using var game = Hangar(1);
        game.Until(() => game.Shows("You can fly with your friends in a squad."), "the squad hint");
        Assert.False(Commands.Find("Canvas/ShipsButton").GetComponent<Button>().interactable);
        game.Click("HintWnd/Window/Next");
        game.Until(() => game.Shows("Invite friends to your squad here."), "the second squad hint");
        game.Click("HintWnd/Window/Next");
        // Once the last hint is passed, the controls unlock, the hint window closes and step 2 is
        // saved.
        game.Until(() => Commands.Find("Canvas/ShipsButton").GetComponent<Button>().interactable, "the unlocked controls");
        Assert.True(Commands.Find("Canvas/Join").GetComponent<Button>().interactable);
        Assert.False(Engine.Find("Canvas/HintWnd/Window").activeSelf);
        Assert.Equal(2, UserManager.GetInstance().GetHangarCurrentHint());

        // Logs in again to check that a saved step past the last hint keeps the controls unlocked
        // and shows no hint.
        game.Start();
        game.ToHangar();
        game.Until(() => Engine.Find("Canvas/ShipsButton") != null && UserManager.GetInstance().IsUserManagerInitDone(), "the hangar again");
        Engine.RunSeconds(1);
        // A second of frames is run first, so the check holds after the tutorial has had time to
        // start.
        Assert.True(Commands.Find("Canvas/ShipsButton").GetComponent<Button>().interactable);
        Assert.False(Engine.Find("Canvas/HintWnd/Window").activeSelf);
    }
}
