/// <summary>
/// Server message: The user's own score and leaderboard position.
/// </summary>
public class SUserRating
{
    public int Score;
    public int Position;

    public void Execute()
    {
        UserManager.GetInstance().SetLeaderBoardData(Score, Position);
    }
}
