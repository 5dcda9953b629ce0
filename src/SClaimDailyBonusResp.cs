using System.Collections.Generic;

/// <summary>
/// Server message: Answer to CClaimDailyBonus: the reward granted.
/// </summary>
public class SClaimDailyBonusResp
{
    public int Credits;
    public int Gold;
    public Dictionary<byte, int> Loot = new Dictionary<byte, int>();

    public void Execute()
    {
        UserManager.GetInstance().ClaimDailyBonusResp(Credits, Gold, Loot);
    }
}
