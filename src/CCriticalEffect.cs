/// <summary>
/// A critical effect rolled for a ship: the player's own ship, or an AI ship the sender steers. The
/// server sends it to every player of the battle as SCriticalEffect.
/// </summary>
public class CCriticalEffect
{
    public byte PlayerIdx;
    /// <summary>
    /// The crit's index in the ship's CritController.
    /// </summary>
    public byte Effect;

    public CCriticalEffect()
    {
    }

    public CCriticalEffect(byte player_idx, byte effect)
    {
        PlayerIdx = player_idx;
        Effect = effect;
    }
}
