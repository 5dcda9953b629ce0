using System.Collections.Generic;

/// <summary>
/// Server message: Answer to CGetNonconsumableIAPs: store product ids the account owns.
/// Runs on the main thread, like every message that moves UserManager's init count (the main
/// thread changes it too).
/// </summary>
public class SNonconsumables
{
    public HashSet<string> Products = new HashSet<string>();

    public void Execute()
    {
        Dispatcher.instance.InvokeOnMainThread(
        delegate ()
        {
            IAPManager.GetInstance().NonconsumablesFromServer(Products);
        });
    }
}
