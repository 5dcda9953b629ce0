/// <summary>
/// Every human player's move is in: the moves of all ships (as the CPlayerMoves carried them) and
/// the move starts on every client.
/// </summary>
public class SMoveStart
{
    public CPlayerMove.Move[] Moves = new CPlayerMove.Move[0];
    /// <summary>
    /// Index of the player whose client steers the AI ships from this move on.
    /// </summary>
    public byte AIHostIdx;

    public SMoveStart()
    {
    }

    public void Execute()
    {
        Battle battle = UserManager.GetInstance().GetBattleData();
        if (battle != null)
        {
            battle.StartMove(Moves, AIHostIdx);
        }
    }
}
