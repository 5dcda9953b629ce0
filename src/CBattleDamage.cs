/// <summary>
/// Sent when a move has been played: the damage dealt during it by the sender's ship (and by the
/// AI ships when the sender steers them), one entry per (target, owner). A negative value with
/// Target == Owner is a repair.
/// </summary>
public class CBattleDamage
{
    public class Damage
    {
        public byte Target;
        public byte Owner;
        public float Value;

        public Damage()
        {
        }
    }

    public Damage[] Damages = new Damage[0];

    public CBattleDamage()
    {
    }

    public CBattleDamage(Damage[] damages)
    {
        Damages = damages;
    }
}
