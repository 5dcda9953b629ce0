/// <summary>
/// Server message: the user's progress on one achievement and the reward waiting to be claimed.
/// </summary>
public class SAchievementUpdate
{
    public byte Id;
    public uint Progress;
    public byte Level;
    public uint GoldRewardWaiting;
    public uint ExpRewardWaiting;

    public void Execute()
    {
        Achievement achievement = GameEntryManager.GetInstance().GetAchievement(Id);
        if (achievement.Id != Id)
        {
            return;
        }
        achievement.Progress = Progress;
        achievement.Level = Level;
        achievement.GoldRewardWaiting = GoldRewardWaiting;
        achievement.ExpRewardWaiting = ExpRewardWaiting;
        GameEntryManager.GetInstance().AchievementUpdated(achievement);
    }
}
