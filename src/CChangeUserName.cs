/// <summary>
/// Command to the server: Asks for a new user name; answered by SUpdateName.
/// </summary>
public class CChangeUserName
{
    public string Name;

    public CChangeUserName()
    {
    }

    public CChangeUserName(string name)
    {
        Name = name;
    }
}
