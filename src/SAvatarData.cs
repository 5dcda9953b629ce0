/// <summary>
/// Server message: The user's current avatar.
/// </summary>
public class SAvatarData
{
    public byte AvatarId;

    public void Execute()
    {
        UserManager.GetInstance().AvatarDataFromServer(AvatarId);
    }
}
