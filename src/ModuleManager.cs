using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The modules of one ship: every ShipModule on this object and its children, in hierarchy order.
/// Works on the prefab too, so the hangar can list a ship's modules without an instance.
/// </summary>
public class ModuleManager : MonoBehaviour
{
    private ShipModule[] GetModules()
    {
        return GetComponentsInChildren<ShipModule>(true);
    }

    /// <summary>
    /// Modules that match, in hierarchy order.
    /// </summary>
    public List<IModule> FindModules(Predicate<IModule> predicate)
    {
        List<IModule> result = new List<IModule>();
        foreach (ShipModule module in GetModules())
        {
            if (predicate(module))
            {
                result.Add(module);
            }
        }
        return result;
    }

    /// <summary>
    /// Installs exactly the given module ids for a battle: these are enabled, every other module
    /// is disabled. Null installs none.
    /// </summary>
    public void EnableModules(IEnumerable<byte> installed)
    {
        HashSet<byte> ids = installed != null ? new HashSet<byte>(installed) : new HashSet<byte>();
        foreach (ShipModule module in GetModules())
        {
            module.SetEnabled(ids.Contains(module.Id));
        }
    }
}
