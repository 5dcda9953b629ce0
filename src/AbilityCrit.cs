/*
 * Critical effect that lengthens one ability module's reload. Enabling adds a full reload period
 * to the module's remaining turns, and disabling takes away whatever moves the effect still has
 * left.
 */
using UnityEngine;


class AbilityCrit : ICritical
{
    public IModule damagedAbility;

    protected override void Do()
    {
    }

    public override string GetDescription()
    {
        return LocalizationManager.GetInstance().GetText("ABILITY_CRIT_HINT") + LocalizationManager.GetInstance().GetText(damagedAbility.AbilityNameLocalizationString);
    }

    public override Weight GetWeight()
    {
        return damagedAbility.GetWeight();
    }

    protected override void Disabled()
    {
        damagedAbility.AbilityReloadTurnsLeft -= movesLeft;
    }

    protected override void Enabled()
    {
        damagedAbility.AbilityReloadTurnsLeft += damagedAbility.AbilityReloadTurns;
        // Example: with AbilityReloadTurns 3, reload grows by 3 and the effect lasts 2 moves.
        movesLeft = damagedAbility.AbilityReloadTurns - 1;
    }
}
