/// <summary>
/// Every human player's move is in: the moves of all ships (as the CPlayerMoves carried them) and
/// the move starts on every client.
/// </summary>
public class SMoveStart
{
    public CPlayerMove.Move[] Moves = new CPlayerMove.Move[0];

    public SMoveStart()
    {
    }

    public void Execute()
    {
        Battle battle = UserManager.GetInstance().GetBattleData();
        if (battle != null)
        {
            battle.StartMove(Moves);
        }
    }
}
