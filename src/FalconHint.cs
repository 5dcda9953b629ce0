/*
 * Tutorial step on a ship shop item that runs only while the FirstShip_Shop stage is active. For
 * ship 0 it locks the details and upgrade buttons and picks hints from which modules the user
 * already owns. It then unlocks and highlights the upgrade button for a single click. Items for
 * other ships hide their details button instead.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class FalconHint : MonoBehaviour 
{
    public ShipShopItem thisItem;
    uint shipId = 0;
    public Button DetailsButton;
    public Button UpgradeBtn;
    public Transform UpgradeBtnHighLight;

    FirstShip_Shop firstShipHint;

    void Start()
    {
        firstShipHint = FindObjectOfType<FirstShip_Shop>();

        if (firstShipHint == null || !firstShipHint.is_active)
        {
            Debug.Log("FalconHint is not active");
            return;
        }

        if (thisItem.GetShipInfo().Id != shipId)
        {
            DetailsButton.gameObject.SetActive(false);
            return;
        }

        DetailsButton.interactable = false;
        UpgradeBtn.interactable = false;


        Dictionary<byte, long>  modulesAvailability = UserManager.GetInstance().GetUserShipData(shipId).ModulesAvailability;

        // Missing module key 0 or 2 selects the first branch: HH_1_4 and Upgrade run from the
        // callback passed with HH_1_3. If keys 0 and 2 exist but 1 or 3 is missing, the second
        // branch shows HH_2_3 and unlocks the button at once. If all four keys exist, no hint is
        // shown and both buttons stay non-interactable.
        if (!modulesAvailability.ContainsKey(0) || !modulesAvailability.ContainsKey(2))
        {
            firstShipHint.GetHintController().ShowHint("HH_1_3", () =>
            {
                firstShipHint.GetHintController().ShowHint("HH_1_4", null).SetHintPivot(new Vector2(0f, 0.5f));
                Upgrade();
            }).SetHintPivot(new Vector2(0.5f, 0.5f));
        }
        else if (!modulesAvailability.ContainsKey(1) || !modulesAvailability.ContainsKey(3))
        {
            firstShipHint.GetHintController().ShowHint("HH_2_3", null).SetHintPivot(new Vector2(0f, 0.5f));
            Upgrade();
        }
    }

    void Upgrade()
    {
        UpgradeBtn.interactable = true;
        UpgradeBtnHighLight.gameObject.SetActive(true);
        UpgradeBtn.onClick.AddListener(OnUpgradeClick);
    }

    void OnUpgradeClick()
    {
        // Removing the listener first makes the unlock a one-shot; only another Upgrade call
        // attaches it again.
        UpgradeBtn.onClick.RemoveListener(OnUpgradeClick);
        UpgradeBtnHighLight.gameObject.SetActive(false);
        UpgradeBtn.interactable = false;
    }
}
