/*
 * Runs a crafting tutorial in the inventory, but only when the first-ship hint exists and is
 * active. Start shows the opening hint, hides the craft button, locks the back button and records
 * how much of loot id 7 the user holds. The hint's callback selects that loot entry and starts
 * coroutines that highlight its item and keep the craft button usable only while it is selected.
 * When the held count changes from the recorded one, the highlights stop, a final hint appears and
 * the back button is unlocked with a one-shot listener.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections;
using System.Linq;

public class InventoryHint : UnityEngine.MonoBehaviour 
{
	private const byte ExpModuleLootId = 7;

	[SerializeField] private Button BackBtn;
	[SerializeField] private Transform BackBtnHighlight;

	[SerializeField] private LootPanel Panel;
	[SerializeField] private LootDetails Details;
	[SerializeField] private Button CraftBtn;
	[SerializeField] private Transform CraftHighlight;
	[SerializeField] private Transform LootItemhighlightPrefab;

	private FirstShip_Shop firstShipHint;

	private int LootInitCount;
	private bool HighlightCraft;

	void Start () 
	{
		firstShipHint = FindObjectOfType<FirstShip_Shop>();
		if(firstShipHint == null || !firstShipHint.is_active)
			return;

		firstShipHint.GetHintController().ShowHint("IH_1_0", () => {
			StartCraft(); 
		}).SetHintPivot(new Vector2(1, 0.5f));

		CraftBtn.gameObject.SetActive(false);
		BackBtn.interactable = false;
		Details.HideCount = true;
		// This is the baseline count; CoWaitCraft treats any change from it as a finished craft.
		LootInitCount = UserManager.GetInstance().GetLoot(ExpModuleLootId);
	}

	void StartCraft()
	{
		firstShipHint.GetHintController().ShowHint("IH_1_1", null);
		firstShipHint.GetHintController().SetHintPivot(new Vector2(0f, 0.5f));

		Panel.SelectEntry(GameEntryManager.GetInstance().LootData[ExpModuleLootId]);

		CraftBtn.gameObject.SetActive(true);
		StartCoroutine(CoHighlightCraft(ExpModuleLootId, OnLootSelect));
		StartCoroutine(CoWaitCraft());
	}

	void OnLootSelect(bool is_select)
	{
		CraftBtn.interactable = is_select;
		CraftHighlight.gameObject.SetActive(is_select);
	}

	IEnumerator CoHighlightCraft(byte loot_id, System.Action<bool> on_select)
	{
		// Shared stop flag for both highlight loops; CoWaitCraft clears it.
		HighlightCraft = true;

		StartCoroutine(CoHighlightItem(loot_id));
		while(HighlightCraft)
		{
			// on_select runs once per selection change, because WaitWhile resumes only when the
			// selected id differs or highlighting stops.
			var id = Details.GetCurrentEntry().id;
			on_select(id == loot_id);

			yield return new WaitWhile(() => id == Details.GetCurrentEntry().id && HighlightCraft);
			// Waiting for the end of frame keeps the loop to at most one pass per frame.
			yield return new WaitForEndOfFrame();
		}
	}

	IEnumerator CoHighlightItem(byte id)
	{
		yield return null;

		// Waits one frame before searching, and First throws if no LootItem with that id is
		// present.
		var loot_item = FindObjectsOfType<LootItem>().First(item => item.GetEntry().id == id);
		Transform highlight = Instantiate(LootItemhighlightPrefab, loot_item.transform);
		while(HighlightCraft)
		{
			// The item highlight shows only while some other entry is selected, pointing the user
			// back to the target item.
			highlight.gameObject.SetActive(Details.GetCurrentEntry().id != id);
			var id_cur = Details.GetCurrentEntry().id;
			yield return new WaitWhile(() => id_cur == Details.GetCurrentEntry().id && HighlightCraft);
		}
	}

	IEnumerator CoWaitCraft()
	{
		yield return new WaitWhile(() => LootInitCount == UserManager.GetInstance().GetLoot(ExpModuleLootId));

		HighlightCraft = false;
		CraftHighlight.gameObject.SetActive(false);
		CraftBtn.gameObject.SetActive(false);
		firstShipHint.GetHintController().ShowHint("IH_1_2", null);
		BackBtn.interactable = true;
		BackBtn.onClick.AddListener(OnBackClick);
		BackBtnHighlight.gameObject.SetActive(true);
	}

	void OnBackClick()
	{
		// Removed on the first click, so the handler runs once.
		BackBtn.onClick.RemoveListener(OnBackClick);
		BackBtnHighlight.gameObject.SetActive(false);
	}
}
