using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One participant of an online battle, as the server describes it; its Idx is its index in
/// Battle.Players and the shell owner index of its ship's shots.
/// </summary>
public class PlayerBattleInfo
{
    /// <summary>
    /// The player's battle statistics, as the server counts them from the reported damage.
    /// </summary>
    public class Statistics
    {
        public float damage;
        public byte kills;
    }

    public int Id;
    public byte Idx;
    public byte TeamId;
    public uint ShipId;
    public int RespIdx;
    public bool IsAI;
    public List<byte> InstalledModules = new List<byte>();

    /// <summary>
    /// The ship's instance on the map; null until the battle scene makes it and after it is
    /// destroyed.
    /// </summary>
    public GameObject Ship;

    /// <summary>
    /// Health as the server holds it; the ship's health follows it.
    /// </summary>
    public float ShipHealth;

    /// <summary>
    /// Damage this player's ship took since the last report, by shell owner index; repair is
    /// stored as negative damage under the ship's own index.
    /// </summary>
    public Dictionary<byte, float> DamageData = new Dictionary<byte, float>();

    public Statistics statistics = new Statistics();
}
