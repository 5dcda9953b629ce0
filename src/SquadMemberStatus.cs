/// <summary>
/// A squad member's state. The order matters: statuses below Invited are out of the squad, and
/// statuses below WaitingSquadBattle join battles alone. The upper-cased name makes the key
/// SQUAD_STATUS_NAME of the status message.
/// </summary>
public enum SquadMemberStatus : byte
{
    None = 0,
    Declined = 1,
    Offline = 2,
    Invited = 3,
    WaitingSquadBattle = 4,
    InSquadBattle = 5,
    Active = 6,
    Leader = 7
}
