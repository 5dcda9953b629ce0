using System.Collections.Generic;

/// <summary>
/// Server message: Loot counts by loot id. Runs on the main thread: the loot event is raised on the calling thread.
/// </summary>
public class SLoot
{
    public Dictionary<byte, int> Loot = new Dictionary<byte, int>();

    public void Execute()
    {
        Dispatcher.instance.InvokeOnMainThread(
        delegate ()
        {
            foreach (KeyValuePair<byte, int> item in Loot)
            {
                UserManager.GetInstance().SetLoot(item.Key, item.Value);
            }
        });
    }
}
