using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Description of one ship, on the root of its prefab: id, class, texts, picture and base stats.
/// Current stats are the base stats plus the modules the user already has on this ship.
/// </summary>
public class ShipInfo : MonoBehaviour
{
    public enum Type
    {
        Fighter,
        HeavyFighter,
        Attacker,
    }

    /// <summary>
    /// Armour in percent by hit side; Front 30 turns 100 damage into 70.
    /// </summary>
    [Serializable]
    public class Armor
    {
        public float Front;
        public float Side;
        public float Rear;

        public Armor()
        {
        }

        public Armor(float front, float side, float rear)
        {
            Front = front;
            Side  = side;
            Rear  = rear;
        }
    }

    /// <summary>
    /// Ship id: its index in ShpsList.ShipsPrefabls and the id the server knows it by.
    /// </summary>
    public ushort Id;
    public Type   ShipType;
    public Sprite ShipSprite;

    [Header("Base stats")]
    public Armor  BaseArmor = new Armor();
    public float  Health;
    public float  Speed;
    public float  Turn;
    public float  Damage;

    private const string NameKeyFormat        = "SHIP_{0}_NAME";
    private const string DescriptionKeyFormat = "SHIP_{0}_DESC";

    public string GetLocalizedName()
    {
        return LocalizationManager.GetInstance().GetText(string.Format(NameKeyFormat, Id));
    }

    public string GetLocalizedDescription()
    {
        return LocalizationManager.GetInstance().GetText(string.Format(DescriptionKeyFormat, Id));
    }

    public Sprite GetSprite()
    {
        return ShipSprite;
    }

    /// <summary>
    /// The module manager of this ship; it may sit on the root or on a child object.
    /// </summary>
    public ModuleManager GetModuleManager()
    {
        return GetComponentInChildren<ModuleManager>(true);
    }

    /// <summary>
    /// Modules of this ship the user has received: bought and with their delivery time reached.
    /// </summary>
    private List<IModule> GetUserModules()
    {
        List<IModule> result = new List<IModule>();
        ModuleManager manager = GetModuleManager();
        UserManager user = UserManager.GetInstance();
        if (manager == null || user == null)
        {
            return result;
        }

        Dictionary<byte, long> availability = user.GetUserShipData(Id).ModulesAvailability;
        long server_time = user.GetServerTime();
        return manager.FindModules((IModule module) =>
        {
            long time;
            return availability.TryGetValue(module.Id, out time) && time <= server_time;
        });
    }

    public Armor GetCurrentArmor()
    {
        Armor armor = new Armor(BaseArmor.Front, BaseArmor.Side, BaseArmor.Rear);
        foreach (IModule module in GetUserModules())
        {
            Armor diff = module.GetArmorDiff();
            if (diff != null)
            {
                armor.Front += diff.Front;
                armor.Side  += diff.Side;
                armor.Rear  += diff.Rear;
            }
        }
        return armor;
    }

    public float GetCurrentHealth()
    {
        return WithModules(Health, module => module.GetHealthImprovement());
    }

    public float GetCurrentSpeed()
    {
        return WithModules(Speed, module => module.GetSpeedImprovement());
    }

    public float GetCurrentTurn()
    {
        return WithModules(Turn, module => module.GetTurnImprovement());
    }

    public float GetCurrentDamage()
    {
        return WithModules(Damage, module => module.GetDamageImprovement());
    }

    private float WithModules(float value, Func<IModule, float> improvement)
    {
        foreach (IModule module in GetUserModules())
        {
            value += improvement(module);
        }
        return value;
    }
}
