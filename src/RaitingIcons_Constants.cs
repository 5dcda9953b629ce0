using System.Collections.Generic;

/// <summary>
/// Rank icon groups by leaderboard position: places 1, 2 and 3, then the top 10, 100, 1000 and
/// 10000, and everyone else. Sprites load from Resources/Raiting by these names.
/// </summary>
public static class RaitingIcons_Constants
{
    public enum RaitingGroup
    {
        I,
        II,
        III,
        Top10,
        Top100,
        Top1000,
        Top10000,
        All
    }

    public static Dictionary<RaitingGroup, string> RaitingIconsResources = new Dictionary<RaitingGroup, string>
    {
        {RaitingGroup.I, "raiting_1"},
        {RaitingGroup.II, "raiting_2"},
        {RaitingGroup.III, "raiting_3"},
        {RaitingGroup.Top10, "raiting_top10"},
        {RaitingGroup.Top100, "raiting_top100"},
        {RaitingGroup.Top1000, "raiting_top1000"},
        {RaitingGroup.Top10000, "raiting_top10000"},
        {RaitingGroup.All, "raiting_all"}
    };
}
