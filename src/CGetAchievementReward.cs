/// <summary>
/// Command to the server: Claims the waiting reward of an achievement.
/// </summary>
public class CGetAchievementReward
{
    public byte AchievementId;

    public CGetAchievementReward()
    {
    }

    public CGetAchievementReward(byte achievement_id)
    {
        AchievementId = achievement_id;
    }
}
