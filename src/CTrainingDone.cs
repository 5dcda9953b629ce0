/// <summary>
/// Command to the server: Marks the training battle done; answered by STrainingBattleDoneConfirmed.
/// </summary>
public class CTrainingDone
{

    public CTrainingDone()
    {
    }
}
