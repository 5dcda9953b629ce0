/// <summary>
/// Server message: Answer to an accepted CChangeCallsign (a refused one gets SUnLockScreen). Runs on the main thread: the callsign event is raised on the calling thread.
/// </summary>
public class SCallsignChangeConfirmed
{
    public void Execute()
    {
        Dispatcher.instance.InvokeOnMainThread(
        delegate ()
        {
            UserManager.GetInstance().CallsigninChangeConfirmed();
        });
    }
}
