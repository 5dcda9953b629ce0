/// <summary>
/// The battle after the server summed a move's reported damage: each player's ship health and
/// statistics, index = player Idx.
/// </summary>
public class SBattleUpdate
{
    public float[] ShipHealth = new float[0];
    public float[] Damage = new float[0];
    public byte[] Kills = new byte[0];

    public SBattleUpdate()
    {
    }

    public void Execute()
    {
        Battle battle = UserManager.GetInstance().GetBattleData();
        if (battle != null)
        {
            battle.UpdatePlayers(ShipHealth, Damage, Kills);
        }
    }
}
