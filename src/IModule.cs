using UnityEngine;

/// <summary>
/// One module of a ship: its prices and delivery time from the server's ship data, its stat
/// changes, and, for ability modules, activation for one move followed by a reload.
/// </summary>
public interface IModule
{
    /// <summary>
    /// Module id within its ship; the key of UserShip.ModulesAvailability.
    /// </summary>
    byte Id { get; }

    uint CreditPrice { get; }
    /// <summary>
    /// Gold price of a boost at the start of the delivery.
    /// </summary>
    uint BoostPrice { get; }
    /// <summary>
    /// Delivery time in seconds.
    /// </summary>
    long DeliveryTime { get; }

    /// <summary>
    /// Number of moves the ability waits after its move before it can be activated again.
    /// </summary>
    int AbilityReloadTurns { get; }
    /// <summary>
    /// Moves left until the ability can be activated again; 0 means ready.
    /// </summary>
    int AbilityReloadTurnsLeft { get; set; }
    string AbilityNameLocalizationString { get; }

    LootCount[] GetLootPrice();
    ShipModule.Type GetModuleType();

    string GetLocalizedName();
    string GetLocalizedDescription();
    string GetLocalizedAbilityName();
    Sprite GetSprite();
    Sprite GetAbilitySprite();

    /// <summary>
    /// Armour added in percent by side, or null when the module adds none.
    /// </summary>
    ShipInfo.Armor GetArmorDiff();
    float GetHealthImprovement();
    float GetSpeedImprovement();
    float GetTurnImprovement();
    float GetDamageImprovement();

    bool GetIsAbility();
    /// <summary>
    /// Installed on the ship in this battle (see ModuleManager.EnableModules).
    /// </summary>
    bool IsEnabled();
    /// <summary>
    /// Activates the ability for the next (or the running) move; ignored when the module is no
    /// ability, is not enabled or is still reloading.
    /// </summary>
    void ActivateAbility();
    bool IsAbilityActivated();

    /// <summary>
    /// Weights of the ability critical effect by hit side.
    /// </summary>
    ICritical.Weight GetWeight();
}
