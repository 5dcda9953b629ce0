/// <summary>
/// Command to the server: Asks for the leaderboard; answered by SLeaderBoard.
/// </summary>
public class CGetLeaderBoard
{

    public CGetLeaderBoard()
    {
    }
}
