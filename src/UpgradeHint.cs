/*
 * Guides the ship upgrade tutorial in the shop while the first-ship hint is active, locking shop
 * controls and unlocking them one at a time. Start checks which keys exist in ship 0's module
 * availability dictionary. Without both 0 and 2 it runs part one: craft any missing loot, buy
 * module 0, then module 2. Otherwise it runs part two: buy module 1, then module 4. Coroutines
 * poll the dictionary fetched in Start for a key to appear and compare its value with server time
 * to detect delivery, each step chaining the next through callbacks. GoBack and OnBack finish by
 * restoring the controls and reporting to the first-ship hint.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;

public class UpgradeHint : MonoBehaviour 
{
	public Button Market;
    public Button Market2;
	public Transform categoryHint;
	public Transform categoryHint2;

	public Toggle engineTgl;
	public Toggle abilitiesTgl;
	public Toggle[] categoryBtns;

	public Button buyBtn;
	public Transform buyHint;

	public Button boostBtn;
	public Transform boostHint;

	public Button backBtn;
	public Transform backHint;

	public Transform LootHintPrefab;

	public Button ModuleDescriptionPanel;
	public Transform ModuleHighlightPrefab;

	/// <summary>
	/// Chooses the branch OnCategoryClick follows; Start clears it when modules 0 and 2 are both
	/// present.
	/// </summary>
	private bool isFirstPart = true;
	public int shipId = 0;
	private FirstShip_Shop firstShipHint;

	/// <summary>
	/// Maps module id to a value that CoCheckModuleDelivered compares with server time; a key being
	/// present counts as the module being bought.
	/// </summary>
	private Dictionary<byte, Int64> ShipModules;

	private LootItem craftingItem;
	private Transform lootHintInstance;
	private LootItem[] lootItems;

	// Use this for initialization
	void Start () 
	{
        firstShipHint = FindObjectOfType<FirstShip_Shop>();
        if (firstShipHint == null || !firstShipHint.is_active)
            return;

        Market.interactable = false;
        Market2.interactable = false;

        ShipModules = UserManager.GetInstance().GetUserShipData(0u).ModulesAvailability;

        foreach(var btn in categoryBtns)
			btn.interactable = false;

		backBtn.interactable = false;
		ModuleDescriptionPanel.interactable = false;

		// With keys 0 and 2 but no 1, part two begins by unlocking the abilities toggle; with 0, 1
		// and 2 it goes straight to unlocking the engine toggle.
		if(ShipModules.ContainsKey(2) && ShipModules.ContainsKey(0))
		{
			isFirstPart = false;

			if(!ShipModules.ContainsKey(1))
			{
				firstShipHint.GetHintController().ShowHint("HH_2_4", null);
				categoryHint.gameObject.SetActive(true);
				abilitiesTgl.interactable = true;
			}
			else
				OnButAbilityPart2();
		}
		else
		{
            firstShipHint.GetHintController().ShowHint("HH_1_5", null);
			categoryHint.gameObject.SetActive(true);
			abilitiesTgl.interactable = true;
		}
	}

	/// <summary>
	/// Toggle callback; it runs even when the toggle turns off, so every category control is locked
	/// again first, but only the toggle turning on starts the next step.
	/// </summary>
	public void OnCategoryClick(bool value)
	{
		
        if (firstShipHint == null || !firstShipHint.is_active)
            return;


		abilitiesTgl.interactable = false;
		categoryHint.gameObject.SetActive(false);
		engineTgl.interactable = false;
		categoryHint2.gameObject.SetActive(false);
		buyBtn.interactable = false;

		if(!value)
			return;

		if(isFirstPart)
			OnCategoryOpen();
		else
		{
			// In part two, a missing key 1 means module 1 is still to buy; once the key exists,
			// opening the category leads to module 4.
			if(!ShipModules.ContainsKey(1))
				StartCoroutine(StartBuyP2());
			else
				StartCoroutine(BuyModuleP2());
		}
	}

	void OnCategoryOpen()
	{
		// When module 0 is already owned, crafting is skipped and the flow goes straight to the
		// module 2 step.
		if(ShipModules.ContainsKey(0))
			OnBuy();
		else
		{
			// Turns on only the toggle of module 0 and locks every module toggle while the hint is
			// read.
			EnableModulesItems(false, 0);
            firstShipHint.GetHintController().ShowHint("HH_1_6", () => { CraftLoot(); });
			firstShipHint.GetHintController().SetHintPivot(new Vector2(0.5f, 0f));
		}
	}

	void CraftLoot()
	{
        firstShipHint.GetHintController().ShowHint("CH_1", null);
		firstShipHint.GetHintController().SetHintPivot(new Vector2(0, 0.5f));

		bool has_wounded = false;
		lootItems = FindObjectsOfType<LootItem>();
		// Only the first item whose required count exceeds its held count gets the pointer and
		// click handler, for example required 3 with 1 held. Items before it are made
		// non-interactable, and items after the break are left untouched.
		foreach(var item in lootItems)
		{
			if(item.GetRequiered() > item.GetCount())
			{
			    lootHintInstance = Instantiate(LootHintPrefab, item.transform);
				item.OnItemClick += OnItemClick;
				craftingItem = item;
				has_wounded = true;
				break;
			}
			else
				item.GetComponent<Button>().interactable = false;
		}

		// When no item falls short, crafting is skipped and the module 0 purchase is offered
		// directly.
		if(!has_wounded)
			CheckBuyModule();
	}

	void OnItemClick(LootEntry item)
	{
		// Unsubscribing at once makes the handler run only once.
		craftingItem.OnItemClick -= OnItemClick;

		lootHintInstance.gameObject.SetActive(false);
		foreach(var line in lootItems)
			line.GetComponent<Button>().interactable = true;

		StartCoroutine(CoCheckCraft());
	}

	IEnumerator CoCheckCraft()
	{
		// First waits until the item reaches its requirement, then until the inventory
		// controller's object is no longer active.
		yield return new WaitWhile(() => craftingItem.GetRequiered() > craftingItem.GetCount());
		yield return new WaitWhile(() => InventoryController.GetInstance().gameObject.activeSelf);
		
		CheckBuyModule();
	}

	void CheckBuyModule()
	{
        firstShipHint.GetHintController().ShowHint("CH_2", null);
		firstShipHint.GetHintController().SetHintPivot(new Vector2(0.5f, 0.5f));

		buyBtn.interactable = true;
		buyHint.gameObject.SetActive(true);
		StartCoroutine(CoCheckBuy(0, OnBuy));
	}

	void OnBuy()
	{
        firstShipHint.GetHintController().ShowHint("CH_3", () =>
        {
            StartCoroutine(Select2Module());
        });
	}

	IEnumerator Select2Module()
	{
		EnableModulesItems(true);

		// FindModule returns null when no module item has this id, so module 2 must be listed in
		// the open category.
		var mi = FindModule(2);
		Transform mod_highlight_instance = Instantiate(ModuleHighlightPrefab, mi.transform);

        firstShipHint.GetHintController().ShowHint("CH_4", null);

		var mi_toggle = mi.GetComponent<Toggle>();

		yield return new WaitUntil(() => mi_toggle.isOn);

		mod_highlight_instance.gameObject.SetActive(false);

		EnableModulesItems(false);

        firstShipHint.GetHintController().ShowHint("CH_5", null);
		firstShipHint.GetHintController().SetHintPivot(new Vector2(0f, 0.5f));

		buyBtn.interactable = true;
		buyHint.gameObject.SetActive(true);
		// The buy button unlocks only after the user turns on module 2's toggle; buying it leads
		// to the delivery wait in OnBuy2.
		StartCoroutine(CoCheckBuy(2, OnBuy2));
	}

	void OnBuy2()
	{
        firstShipHint.GetHintController().ShowHint("CH_6", null);

		buyBtn.interactable = false;
		boostHint.gameObject.SetActive(true);
		StartCoroutine(CoCheckModuleDelivered(2, GoBack));
	}

	IEnumerator StartBuyP2()
	{
		EnableModulesItems(true);
        firstShipHint.GetHintController().ShowHint("HH_2_5", null);

		var mi = FindModule(1);
		Transform mod_highlight_instance = Instantiate(ModuleHighlightPrefab, mi.transform);

		var mi_toggle = mi.GetComponent<Toggle>();

		yield return new WaitUntil(() => mi_toggle.isOn);

		mod_highlight_instance.gameObject.SetActive(false);
		EnableModulesItems(false);

        firstShipHint.GetHintController().ShowHint("HH_2_6", null).SetHintPivot(new Vector2(0, 0.5f));

		buyBtn.interactable = true;
		buyHint.gameObject.SetActive(true);
		StartCoroutine(CoCheckBuy(1, () => 
			{ 
				boostHint.gameObject.SetActive(true); 
                firstShipHint.GetHintController().ShowHint("HH_2_6_1", null);
				// The chain runs purchase of module 1, then the boost hint, then delivery, then
				// unlocking of the engine category.
				StartCoroutine(CoCheckModuleDelivered(1, OnButAbilityPart2));
			}));
	}

	void OnButAbilityPart2()
	{
        firstShipHint.GetHintController().ShowHint("HH_2_7", null);
		
		buyBtn.interactable = false;
		engineTgl.interactable = true;
		categoryHint2.gameObject.SetActive(true);
	}

	IEnumerator BuyModuleP2()
	{
		EnableModulesItems(true);

		yield return null;
        firstShipHint.GetHintController().ShowHint("HH_2_8", null).SetHintPivot(new Vector2(0.5f, 1f));

		var mi = FindModule(4);
		Transform mod_highlight_instance = Instantiate(ModuleHighlightPrefab, mi.transform);

		var mi_toggle = mi.GetComponent<Toggle>();

		yield return new WaitUntil(() => mi_toggle.isOn);
		
		firstShipHint.GetHintController().ShowHint("HH_2_8_1", null).SetHintPivot(new Vector2(0.5f, 1f));

		mod_highlight_instance.gameObject.SetActive(false);
		EnableModulesItems(false);

		buyBtn.interactable = true;
		buyHint.gameObject.SetActive(true);
		StartCoroutine(CoCheckBuy(4, () => 
			{ 
				boostHint.gameObject.SetActive(true); 
                firstShipHint.GetHintController().ShowHint("HH_2_8_2", null);
				// Module 4 follows the same purchase, boost and delivery chain, ending at GoBack.
				StartCoroutine(CoCheckModuleDelivered(4, GoBack));
			}));
	}

	void GoBack()
	{
        firstShipHint.GetHintController().ShowHint("CH_7", null);

		buyBtn.interactable = false;
		backBtn.interactable = true;
		// This is a one-shot listener, removed again in OnBack.
		backBtn.onClick.AddListener(OnBack);
		backHint.gameObject.SetActive(true);
    }

	void OnBack()
	{
		backBtn.onClick.RemoveListener(OnBack);
		backHint.gameObject.SetActive(false);

		foreach(var btn in categoryBtns)
			btn.interactable = true;

		ModuleDescriptionPanel.interactable = true;

        // Completion is reported only after the category buttons and description panel are usable
        // again.
        firstShipHint.ShipHintDone();
	}

	void EnableModulesItems(bool is_enabled, int select_mod_id = -1)
	{
		var mods = FindObjectsOfType<ModuleItem>();
		foreach(var m in mods)
		{
			var toggle = m.GetComponent<Toggle>();
			// The default of -1 leaves each toggle's on state unchanged; any other id turns on
			// only that module's toggle and turns the rest off.
			if(select_mod_id != -1)
				toggle.isOn = m.GetCurrentModule().Id == select_mod_id;

			toggle.interactable = is_enabled;
		}
	}

	ModuleItem FindModule(int module_id)
	{
		var mods = FindObjectsOfType<ModuleItem>();
		foreach(var m in mods)
		{
			if(m.GetCurrentModule().Id == module_id)
				return m;
		}
			
		return null;
	}

	IEnumerator CoCheckBuy(byte module_id, Action on_buy)
	{	
		// Polls every frame; a purchase is detected only by the key appearing in the dictionary
		// fetched in Start.
		yield return new WaitUntil(() => ShipModules.ContainsKey(module_id));

		buyHint.gameObject.SetActive(false);
		on_buy();
	}

	IEnumerator CoCheckModuleDelivered(byte module_id, Action OnDelivered)
	{
		// Without the key, OnDelivered runs at once. With it, the wait ends when the stored value
		// is at or below server time; for example, a value of 1000 passes once server time reaches
		// 1000.
		if(ShipModules.ContainsKey(module_id))
			yield return new WaitUntil(() => ShipModules[module_id] <= UserManager.GetInstance().GetServerTime());

		OnDelivered();
	}
}
