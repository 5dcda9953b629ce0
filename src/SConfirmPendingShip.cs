/// <summary>
/// Server message: Answer to CSetCurrentShip.
/// </summary>
public class SConfirmPendingShip
{
    public bool IsSuccess;

    public void Execute()
    {
        UserManager.GetInstance().ConfirmePendingShip(IsSuccess);
    }
}
