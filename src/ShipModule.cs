using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// A module on a ship prefab. Prices and delivery time come from the server's ship data
/// (GameEntryManager.GetShipData(ship).ShipModulesPrice), stats and texts from the prefab. An
/// ability module is activated for one move; when that move stops it reloads for
/// AbilityReloadTurns moves.
/// </summary>
public class ShipModule : MonoBehaviour, IModule
{
    /// <summary>
    /// Module category; its int is the one the category toggles of UpgradeShipPanel pass.
    /// </summary>
    public enum Type
    {
        Weapon  = 0,
        Armor   = 1,
        Engine  = 2,
        Ability = 3,
    }

    public byte   ModuleId;
    public Type   ModuleType;
    public Sprite ModuleSprite;
    /// <summary>
    /// Localization keys; when empty, MODULE_<id>_NAME, MODULE_<id>_DESC and ABILITY_<id>_NAME
    /// are used.
    /// </summary>
    public string NameKey;
    public string DescriptionKey;
    public string AbilityNameKey;

    [Header("Stats")]
    public ShipInfo.Armor ArmorImprovement = new ShipInfo.Armor();
    public float HealthImprovement;
    public float SpeedImprovement;
    public float TurnImprovement;
    public float DamageImprovement;

    [Header("Ability")]
    public bool   IsAbility;
    public Sprite AbilitySprite;
    public int    ReloadTurns = 1;
    public float  CritWeightFront = 1f;
    public float  CritWeightSide  = 1f;
    public float  CritWeightRear  = 1f;

    // Installed unless ModuleManager.EnableModules leaves it out.
    private bool  isEnabled = true;
    private bool  isActivated;
    private int   reloadTurnsLeft;
    private MoveEventTriger MoveEvents;

    public byte Id
    {
        get { return ModuleId; }
    }

    public uint CreditPrice
    {
        get { return GetPrice().Credits; }
    }

    public uint BoostPrice
    {
        get { return GetPrice().Boost; }
    }

    public long DeliveryTime
    {
        get { return GetPrice().DeliveryTime; }
    }

    public int AbilityReloadTurns
    {
        get { return ReloadTurns; }
    }

    public int AbilityReloadTurnsLeft
    {
        get { return reloadTurnsLeft; }
        set { reloadTurnsLeft = Mathf.Max(0, value); }
    }

    public string AbilityNameLocalizationString
    {
        get { return string.IsNullOrEmpty(AbilityNameKey) ? string.Format("ABILITY_{0}_NAME", ModuleId) : AbilityNameKey; }
    }

    /// <summary>
    /// Ship id of the prefab this module belongs to.
    /// </summary>
    private int GetShipId()
    {
        ShipInfo ship = GetComponentInParent<ShipInfo>(true);
        return ship != null ? ship.Id : -1;
    }

    /// <summary>
    /// The server's price of this module; all zero, with no loot, while the ship data holds none.
    /// </summary>
    private GameEntryManager.ModulePrice GetPrice()
    {
        GameEntryManager.ModulePrice price = new GameEntryManager.ModulePrice();
        price.Loot = new LootCount[0];

        GameEntryManager.ShipData ship_data = GameEntryManager.GetInstance() != null ? GameEntryManager.GetInstance().GetShipData(GetShipId()) : null;
        GameEntryManager.ModulePrice server_price;
        if (ship_data != null && ship_data.ShipModulesPrice.TryGetValue(ModuleId, out server_price))
        {
            price = server_price;
            if (price.Loot == null)
            {
                price.Loot = new LootCount[0];
            }
        }
        else
        {
            Debug.LogWarningFormat("ShipModule: no price for ship {0} module {1}", GetShipId(), ModuleId);
        }

        return price;
    }

    public LootCount[] GetLootPrice()
    {
        return GetPrice().Loot;
    }

    public Type GetModuleType()
    {
        return ModuleType;
    }

    public string GetLocalizedName()
    {
        string key = string.IsNullOrEmpty(NameKey) ? string.Format("MODULE_{0}_NAME", ModuleId) : NameKey;
        return LocalizationManager.GetInstance().GetText(key);
    }

    public string GetLocalizedDescription()
    {
        string key = string.IsNullOrEmpty(DescriptionKey) ? string.Format("MODULE_{0}_DESC", ModuleId) : DescriptionKey;
        return LocalizationManager.GetInstance().GetText(key);
    }

    public string GetLocalizedAbilityName()
    {
        return LocalizationManager.GetInstance().GetText(AbilityNameLocalizationString);
    }

    public Sprite GetSprite()
    {
        return ModuleSprite;
    }

    public Sprite GetAbilitySprite()
    {
        return AbilitySprite;
    }

    public ShipInfo.Armor GetArmorDiff()
    {
        if (ArmorImprovement == null ||
            (ArmorImprovement.Front == 0 && ArmorImprovement.Side == 0 && ArmorImprovement.Rear == 0))
        {
            return null;
        }
        return ArmorImprovement;
    }

    public float GetHealthImprovement()
    {
        return HealthImprovement;
    }

    public float GetSpeedImprovement()
    {
        return SpeedImprovement;
    }

    public float GetTurnImprovement()
    {
        return TurnImprovement;
    }

    public float GetDamageImprovement()
    {
        return DamageImprovement;
    }

    public bool GetIsAbility()
    {
        return IsAbility;
    }

    public bool IsEnabled()
    {
        return isEnabled;
    }

    /// <summary>
    /// Called by ModuleManager.EnableModules; a disabled module loses a pending activation.
    /// </summary>
    public void SetEnabled(bool is_enabled)
    {
        isEnabled = is_enabled;
        if (!isEnabled)
        {
            isActivated = false;
        }
    }

    public void ActivateAbility()
    {
        if (!IsAbility || !isEnabled || reloadTurnsLeft > 0)
        {
            return;
        }
        isActivated = true;
    }

    public bool IsAbilityActivated()
    {
        return isActivated;
    }

    public ICritical.Weight GetWeight()
    {
        ICritical.Weight weight = new ICritical.Weight();
        weight.Front = CritWeightFront;
        weight.Side  = CritWeightSide;
        weight.Rear  = CritWeightRear;
        return weight;
    }

    void Start()
    {
        EventSystem event_system = FindObjectOfType<EventSystem>();
        if (event_system != null)
        {
            MoveEvents = event_system.GetComponent<MoveEventTriger>();
            if (MoveEvents != null)
            {
                MoveEvents.onStoptMove.AddListener(OnStopMove);
            }
        }
    }

    void OnDestroy()
    {
        if (MoveEvents != null)
        {
            MoveEvents.onStoptMove.RemoveListener(OnStopMove);
        }
    }

    /// <summary>
    /// The move the ability was active for is over: its reload starts. Otherwise a running reload
    /// counts one move down.
    /// </summary>
    private void OnStopMove()
    {
        if (isActivated)
        {
            isActivated = false;
            reloadTurnsLeft = ReloadTurns;
        }
        else if (reloadTurnsLeft > 0)
        {
            reloadTurnsLeft--;
        }
    }
}
