using UnityEngine;

/// <summary>
/// A spawn point of a map, a child of the object tagged "Respawn"; command_id is the team that may
/// start here.
/// </summary>
public class BattleStartPosition : MonoBehaviour
{
    public int command_id;
}
