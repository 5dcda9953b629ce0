/// <summary>
/// Command to the server: Asks for a new avatar; answered by SChangeAvatarResp.
/// </summary>
public class CChangeUserAvatar
{
    public byte AvatarId;

    public CChangeUserAvatar()
    {
    }

    public CChangeUserAvatar(byte avatar_id)
    {
        AvatarId = avatar_id;
    }
}
