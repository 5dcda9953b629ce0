/// <summary>
/// Server message: Ends one init step of the login data (one per ship item, and the tutorial and rating steps of a login).
/// Runs on the main thread, like every message that moves UserManager's init count (the main
/// thread changes it too).
/// </summary>
public class SGameDataLoadDone
{
    public void Execute()
    {
        Dispatcher.instance.InvokeOnMainThread(
        delegate ()
        {
            UserManager.GetInstance().GameDataLoadDone();
        });
    }
}
