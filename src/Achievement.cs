/// <summary>
/// An achievement: its localization keys, the user's progress towards EndVal, the level reached,
/// the reward per level and the reward waiting to be claimed. Hidden ones (isVisible false) are not
/// listed but still count for callsigns and avatars.
/// </summary>
public class Achievement
{
    public byte Id;
    public string LocalizationName;
    public string LocalizationDescription;
    public uint Progress;
    public byte Level;
    public uint EndVal;
    public uint GoldReward;
    public uint ExpReward;
    public uint GoldRewardWaiting;
    public uint ExpRewardWaiting;
    public bool isVisible = true;

    public string GetName()
    {
        return LocalizationManager.GetInstance().GetText(LocalizationName);
    }

    /// <summary>
    /// The localized description takes EndVal as {0}.
    /// </summary>
    public string GetDescription()
    {
        return string.Format(LocalizationManager.GetInstance().GetText(LocalizationDescription), EndVal);
    }
}
