/*
 * Lists the shop items for one ship type and reuses item objects. Show deactivates and detaches
 * every current child into a cache, then selects the ships of CurrentShipsType from ShpsList. For
 * each ship it takes a cached item or instantiates a new one. The three toggle handlers set the
 * type and rebuild the list, and they ignore their bool argument.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ShipShopContent : MonoBehaviour {

    public ShipShopItem     ItemPrefab;
    public ShipInfo.Type    CurrentShipsType;
    public ToggleGroup      ShipTypeToggleGroup;
    ShpsList                ShipsList;
    List<Transform>         ShopItemsCach = new List<Transform>();
    // Use this for initialization
    void Start () {
        // This needs one ShpsList in the scene.
        ShipsList = FindObjectOfType<ShpsList>();
        Show();
    }
    void Show()
    {
        for(int i = 0; i < transform.childCount; ++i)
        {
            Transform Child = transform.GetChild(i);
            Child.gameObject.SetActive(false);
            // Items left unused stay in the cache, inactive and with no parent, until a later Show
            // reuses them.
            ShopItemsCach.Add(Child);
        }
        transform.DetachChildren();
        List<ShipInfo> ships = ShipsList.SelectShipsIds((ShipInfo ship) => { return ship.ShipType == CurrentShipsType; });
        foreach (ShipInfo s in ships)
        {
            ShipShopItem ShopItem;
            if(ShopItemsCach.Count != 0)
            {
                // The enumerator only reads the first element, and RemoveAt(0) drops that same
                // element. For example, a cache of A and B gives A to the first ship and leaves B.
                using (List<Transform>.Enumerator iter = ShopItemsCach.GetEnumerator())
                {
                    iter.MoveNext();
                    Transform Child = iter.Current;
                    Child.SetParent(transform);
                    Child.gameObject.SetActive(true);
                    ShopItem = Child.GetComponent<ShipShopItem>();
                    ShopItemsCach.RemoveAt(0);
                }
            }
            else
            {
                ShopItem = Instantiate<ShipShopItem>(ItemPrefab, transform);
            }

            ShopItem.SetShipInfo(s);
        }
    }

    public void ShowFighters(bool val)
    {
        CurrentShipsType = ShipInfo.Type.Fighter;
        Show();
    }

    public void ShowHeavyFighters(bool val)
    {
        CurrentShipsType = ShipInfo.Type.HeavyFighter;
        Show();
    }

    public void ShowAttackers(bool val)
    {
        CurrentShipsType = ShipInfo.Type.Attacker;
        Show();
    }
    // Update is called once per frame
    void Update () {		
	}
}
