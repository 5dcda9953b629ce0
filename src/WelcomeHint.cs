/*
 * First hangar hint; it branches on which modules ship ShipId owns and on whether the training
 * battle is done. If module 0 or 2 is missing, part one shows two messages and unlocks the ship
 * shop button. With the battle done and module 1 or 4 missing, part two does the same with its own
 * messages. Otherwise ShipShopHintsDone unlocks the battle button at once, and when training is
 * not done it leaves goNextHint false. OnDestroy advances the hint controller only if goNextHint
 * was set.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System;
using UnityEngine.SceneManagement;

public class WelcomeHint : Hint 
{
	public Button ShipShopBtn;
	public Transform ShopHint;

	public Button BattleBtn;
	public Transform BattleHint;

	private bool is_active = false;
	public uint ShipId = 0;

	private bool goNextHint = false;
	private bool isFirstPart = true;

	public WelcomeHint()
	{
		showLowPanel = false;
		showHighPanel = false;
		showSquadPanel = false;
	}

	public override void ShowHint()
	{
		is_active = true;
		var modules = UserManager.GetInstance().GetUserShipData(ShipId).ModulesAvailability;
		if(!modules.ContainsKey(0) || !modules.ContainsKey(2))
		{
			HintWnd.ShowHint("HH_1_1", () => 
				{ 
					HintWnd.ShowHint("HH_1_2", null); 
					ShowShipShopBtn();
				});
		}
		else if(UserManager.GetInstance().IsTrainingBattleDone())
		{
			isFirstPart = false;
			if(!modules.ContainsKey(1) || !modules.ContainsKey(4))
			{
				HintWnd.ShowHint("HH_2_1", () => 
					{ 
						HintWnd.ShowHint("HH_2_2", null); 
						ShowShipShopBtn();
					});
			}
			else
				ShipShopHintsDone(true);
		}
		else
			ShipShopHintsDone(false);
	}

	public void ShipShopHintsDone(bool go_next_hint = true)
	{
		goNextHint = go_next_hint;
		if(isFirstPart)
		{
			HintWnd.ShowHint("HH_1_8", null);

			ShipShopBtn.interactable = false;
			BattleBtn.interactable = true;
			// Clearing all listeners first means OnBattleClick is the only handler in part one;
			// part two leaves the button's listeners as they are.
			BattleBtn.onClick.RemoveAllListeners();
			BattleBtn.onClick.AddListener(OnBattleClick);
			BattleHint.gameObject.SetActive(true);
		}
		else
		{
			HintWnd.ShowHint("HH_2_9", null);

			ShipShopBtn.interactable = false;
			BattleBtn.interactable = true;
			BattleHint.gameObject.SetActive(true);
		}
	}

	void OnDestroy()
	{
		if(goNextHint)
			controller.GoNextHint();
	}

	void OnBattleClick()
	{
		BattleBtn.interactable = false;
		BattleBtn.onClick.RemoveListener(OnBattleClick);
		BattleHint.gameObject.SetActive(false);

		HintWnd.HideHint();
		// LoadSceneMode.Single unloads the current scenes, so this object is destroyed and
		// OnDestroy runs with goNextHint as last set.
		UserManager.GetInstance().SetOfflineBattleMap(new byte[] { 0, 5 });
		var loading = SceneManager.LoadSceneAsync("Controller", LoadSceneMode.Single);
		loading.allowSceneActivation = true;
	}

	private void ShowShipShopBtn()
	{
		ShopHint.gameObject.SetActive(true);
		// The listener is removed on the first click, so the shop hint hides once.
		ShipShopBtn.onClick.AddListener(OnShopBtnClick);
		ShipShopBtn.interactable = true;
	}

	private void OnShopBtnClick()
	{
		ShipShopBtn.onClick.RemoveListener(OnShopBtnClick);
		ShopHint.gameObject.SetActive(false);
	}

	public bool IsActive()
	{
		return is_active;
	}
}
