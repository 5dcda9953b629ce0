/// <summary>
/// Server message: The training battle is done for this account.
/// </summary>
public class STrainingBattleDoneConfirmed
{
    public void Execute()
    {
        UserManager.GetInstance().TrainingBattleDoneConfirmed();
    }
}
