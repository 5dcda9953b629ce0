/// <summary>
/// Server message: Answers a locked request that failed or has no other answer, releasing one lock.
/// </summary>
public class SUnLockScreen
{
    public void Execute()
    {
        UserManager.GetInstance().UnLockScreen();
    }
}
