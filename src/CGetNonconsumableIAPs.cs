/// <summary>
/// Command to the server: Asks for the non-consumable products the account owns; answered by SNonconsumables.
/// </summary>
public class CGetNonconsumableIAPs
{

    public CGetNonconsumableIAPs()
    {
    }
}
