using System.Collections.Generic;

/// <summary>
/// The callsigns a player can choose. A callsign's ID is its index in the list. It unlocks once
/// the progress of achievement achivement_id reaches ach_value; its description is that
/// achievement's description with ach_value.
/// </summary>
public static class Callsign_Constants
{
    public class CallsignEntry
    {
        public byte ID;
        public string callsign_localization;
        public byte achivement_id;
        public uint ach_value;

        public CallsignEntry(byte id, string localization, byte achievement_id, uint value)
        {
            ID = id;
            callsign_localization = localization;
            achivement_id = achievement_id;
            ach_value = value;
        }
    }

    public static List<CallsignEntry> CallsignsItems = new List<CallsignEntry>
    {
        new CallsignEntry(0, "CS_0", 3, 1),     // fly a battle
        new CallsignEntry(1, "CS_1", 1, 1),     // win a battle
        new CallsignEntry(2, "CS_2", 0, 3),     // ships destroyed in one battle
        new CallsignEntry(3, "CS_3", 16, 50),   // ships destroyed
        new CallsignEntry(4, "CS_4", 6, 1),     // win without damage
        new CallsignEntry(5, "CS_5", 7, 1),     // rear kills
        new CallsignEntry(6, "CS_6", 8, 5),     // wins in a row
        new CallsignEntry(7, "CS_7", 11, 10),   // first hits
        new CallsignEntry(8, "CS_8", 12, 10),   // critical hits
        new CallsignEntry(9, "CS_9", 14, 5),    // crafted items
        new CallsignEntry(10, "CS_10", 4, 1),   // squad wins
        new CallsignEntry(11, "CS_11", 23, 1),  // squad led into battle
        new CallsignEntry(12, "CS_12", 25, 1),  // top 10000
        new CallsignEntry(13, "CS_13", 26, 1),  // top 1000
        new CallsignEntry(14, "CS_14", 27, 1),  // top 100
        new CallsignEntry(15, "CS_15", 28, 1),  // top 10
        new CallsignEntry(16, "CS_16", 29, 1)   // market purchase
    };
}
