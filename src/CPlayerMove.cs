/// <summary>
/// The player's move: where its ship's moving point is and which ability it uses. The client that
/// steers the AI ships (Battle.IsAIHost) adds their moves too. The server starts the move
/// (SMoveStart) once every human player in the battle has sent one.
/// </summary>
public class CPlayerMove
{
    public class Move
    {
        /// <summary>
        /// The ship's player index in the battle.
        /// </summary>
        public byte Idx;
        /// <summary>
        /// World position of the ship's moving point.
        /// </summary>
        public float X;
        public float Y;
        /// <summary>
        /// Id of the ability module used this move, -1 for none.
        /// </summary>
        public short Ability = -1;

        public Move()
        {
        }
    }

    public Move[] Moves = new Move[0];

    public CPlayerMove()
    {
    }

    public CPlayerMove(Move[] moves)
    {
        Moves = moves;
    }
}
