/// <summary>
/// One leaderboard row. Position starts at 1.
/// </summary>
public struct LeaderBoardItem
{
    public int UserId;
    public int Score;
    public int Position;

    public LeaderBoardItem(int user_id, int score, int position)
    {
        UserId = user_id;
        Score = score;
        Position = position;
    }
}
