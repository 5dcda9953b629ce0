/// <summary>
/// Server message: Answer to CCheckDailyBonus: the bonus id, 1 when it can be claimed now, and when it is available (epoch seconds).
/// </summary>
public class SCheckDailyBonusResp
{
    public byte BonusId;
    public byte AlreadyAvailable;
    public long AvailableTime;

    public void Execute()
    {
        UserManager.GetInstance().CheckDailyBonusResp(BonusId, AlreadyAvailable, AvailableTime);
    }
}
