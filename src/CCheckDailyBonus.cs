/// <summary>
/// Command to the server: Asks for the daily bonus state; answered by SCheckDailyBonusResp.
/// </summary>
public class CCheckDailyBonus
{

    public CCheckDailyBonus()
    {
    }
}
