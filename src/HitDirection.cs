/// <summary>
/// Side of the target a shot comes from.
/// </summary>
public enum HitDirection
{
    Front = 0,
    Side = 1,
    Rear = 2
}
