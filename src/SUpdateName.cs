/// <summary>
/// Server message: Answer to CChangeUserName: Ok, or UniqueConstraintFail for a taken name.
/// </summary>
public class SUpdateName
{
    public QueryStatusCode Status;

    public void Execute()
    {
        UserManager.GetInstance().UpdateName(Status);
    }
}
