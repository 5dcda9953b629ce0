/// <summary>
/// Command to the server: Claims the daily bonus; answered by SClaimDailyBonusResp.
/// </summary>
public class CClaimDailyBonus
{

    public CClaimDailyBonus()
    {
    }
}
