using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The list of ship prefabs set in the scene; the index in ShipsPrefabls is the ship id.
/// </summary>
public class ShpsList : MonoBehaviour
{
    /// <summary>
    /// Ship prefabs by ship id; each carries a ShipInfo on its root.
    /// </summary>
    public GameObject[] ShipsPrefabls;

    /// <summary>
    /// Gives the ShipInfo of every prefab that matches, in id order. Prefabs without a ShipInfo
    /// are skipped.
    /// </summary>
    public List<ShipInfo> SelectShipsIds(Predicate<ShipInfo> predicate)
    {
        List<ShipInfo> ships = new List<ShipInfo>();
        if (ShipsPrefabls == null)
        {
            return ships;
        }

        foreach (GameObject prefab in ShipsPrefabls)
        {
            if (prefab == null)
            {
                continue;
            }

            ShipInfo info = prefab.GetComponent<ShipInfo>();
            if (info != null && predicate(info))
            {
                ships.Add(info);
            }
        }

        return ships;
    }
}
