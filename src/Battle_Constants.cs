using System.Collections.Generic;

/// <summary>
/// The battle maps. Name is the scene loaded additively for the map; Header and Description are
/// localization keys. Maps 0, 1 and 3 are for online battles; the training loads 2 and 4 together,
/// the tutorial battle 0 and 5.
/// </summary>
public class Battle_Constants
{
    public class MapEntry
    {
        public byte Id;
        public string Name;
        public string Header;
        public string Description;

        public MapEntry(byte id, string name, string header, string description)
        {
            Id = id;
            Name = name;
            Header = header;
            Description = description;
        }
    }

    private static Battle_Constants instance;

    public static Battle_Constants Instance()
    {
        if (instance == null)
            instance = new Battle_Constants();
        return instance;
    }

    public List<MapEntry> Maps = new List<MapEntry>
    {
        new MapEntry(0, "Map_Asteroids", "MAP_0_HEADER", "MAP_0_DESC"),
        new MapEntry(1, "Map_Nebula", "MAP_1_HEADER", "MAP_1_DESC"),
        new MapEntry(2, "Map_DeepSpace", "MAP_2_HEADER", "MAP_2_DESC"),
        new MapEntry(3, "Map_Station", "MAP_3_HEADER", "MAP_3_DESC"),
        new MapEntry(4, "Map_Training", "MAP_4_HEADER", "MAP_4_DESC"),
        new MapEntry(5, "Map_TutorialBattle", "MAP_5_HEADER", "MAP_5_DESC")
    };
}
