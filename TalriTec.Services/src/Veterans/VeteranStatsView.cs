/*
 * Turns a veteran's five stats into display columns. Each value is matched by position (Speed
 * first, Wisdom last) with the name, icon and color at the same index in CmFormatters' tables.
 */
using TalriTec.Services.Cm;
using TalriTec.Abstractions;

namespace TalriTec.Services.Veterans;

public static class VeteranStatsView
{
    public static IReadOnlyList<VeteranStatColumn> Columns(VeteranStats stats) =>
    [
        ..((int[]) [
            stats.Speed,
            stats.Stamina,
            stats.Power,
            stats.Guts,
            stats.Wisdom
        ]).Select((value, index) => new VeteranStatColumn(
            CmFormatters.Stats[index].Name,
            CmFormatters.Stats[index].Icon,
            CmFormatters.StatColors[index],
            value))
    ];
}
