using System.Collections.Generic;

/// <summary>
/// Server message: Answer to CGetLeaderBoard: rows by position. Runs on the main thread: the leaderboard event is raised on the calling thread.
/// </summary>
public class SLeaderBoard
{
    public class Row
    {
        public int UserId;
        public int Score;
        public int Position;
    }

    public List<Row> Rows = new List<Row>();

    public void Execute()
    {
        Dispatcher.instance.InvokeOnMainThread(
        delegate ()
        {
            UserManager.GetInstance().ClearLeaderBoard();
            foreach (Row row in Rows)
            {
                LeaderBoardItem item = new LeaderBoardItem();
                item.UserId = row.UserId;
                item.Score = row.Score;
                item.Position = row.Position;
                UserManager.GetInstance().AddLeaderBoardItem(item);
            }
            UserManager.GetInstance().LeaderBoardUpdated();
        });
    }
}
