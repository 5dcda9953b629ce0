/// <summary>
/// Server message: Sent after the user's achievements.
/// Runs on the main thread, like every message that moves UserManager's init count (the main
/// thread changes it too).
/// </summary>
public class SAchievementDataLoaded
{
    public void Execute()
    {
        Dispatcher.instance.InvokeOnMainThread(
        delegate ()
        {
            UserManager.GetInstance().AchievementDataLoaded();
        });
    }
}
