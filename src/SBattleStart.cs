/*
 * Turns the server's battle start into a client Battle: each participant becomes a
 * PlayerBattleInfo whose Idx is its position in Players, and the filled battle goes to
 * UserManager.GoBattle.
 */
using System.Collections.Generic;

/// <summary>
/// A battle was made for this player (after CJoin): the map and every participant, index = Idx.
/// </summary>
public class SBattleStart
{
    public class Player
    {
        public int Id;
        public byte TeamId;
        public uint ShipId;
        public int RespIdx;
        public bool IsAI;
        public float ShipHealth;
        public byte[] InstalledModules = new byte[0];

        public Player()
        {
        }
    }

    public byte MapId;
    /// <summary>
    /// The receiving player's team.
    /// </summary>
    public byte PlayerTeamId;
    public Player[] Players = new Player[0];

    public SBattleStart()
    {
    }

    public void Execute()
    {
        Battle battle = new Battle();
        battle.MapId = MapId;
        battle.PlayerTeamId = PlayerTeamId;
        for (int i = 0; i < Players.Length; i++)
        {
            PlayerBattleInfo info = new PlayerBattleInfo();
            info.Id = Players[i].Id;
            // Later battle messages address players by this position, for example the per-player
            // arrays of SBattleUpdate and SCriticalEffect.PlayerIdx.
            info.Idx = (byte)i;
            info.TeamId = Players[i].TeamId;
            info.ShipId = Players[i].ShipId;
            info.RespIdx = Players[i].RespIdx;
            info.IsAI = Players[i].IsAI;
            info.ShipHealth = Players[i].ShipHealth;
            // A null module array leaves the info's own default; otherwise the bytes are copied
            // into a new list.
            if (Players[i].InstalledModules != null)
            {
                info.InstalledModules = new List<byte>(Players[i].InstalledModules);
            }
            battle.Players.Add(info);
        }

        UserManager.GetInstance().GoBattle(battle);
    }
}
