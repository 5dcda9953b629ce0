/*
 * Crit that disables the ship's weapon when enabled and again at each move start while running. It
 * lasts two moves, reverts nothing when it ends, and can be drawn from front (2) or side (1) hits,
 * never rear.
 */
using UnityEngine;

public class WeaponCrit : ICritical {

    protected override void Enabled()
    {
        shipController.DisableWeapon();
        movesLeft = 2;
	}

    public override string GetDescription()
    {
        return LocalizationManager.GetInstance().GetText("WEAPON_CRIT_HINT");
    }

    protected override void Do()
    {
        shipController.DisableWeapon();
    }

    public override Weight GetWeight()
    {
        return new Weight
        {
            Front = 2.0f,
            Side = 1.0f,
            Rear = 0.0f
        };
    }

    protected override void Disabled()
    {
    }
}
