/// <summary>
/// Server message: Sent once after login: the number of SUserShipData messages that follow, each closed by an SGameDataLoadDone.
/// Runs on the main thread, like every message that moves UserManager's init count (the main
/// thread changes it too).
/// </summary>
public class SStartShipsModulesInit
{
    public int TotalCount;

    public void Execute()
    {
        Dispatcher.instance.InvokeOnMainThread(
        delegate ()
        {
            UserManager.GetInstance().StartShipsModulesInit(TotalCount);
        });
    }
}
