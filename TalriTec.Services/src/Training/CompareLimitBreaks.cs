/*
 * Offers limit-break levels from highest to lowest and labels level 4 as MLB.
 */
namespace TalriTec.Services.Training;

public static class CompareLimitBreaks
{
    public static readonly IReadOnlyList<int> Levels = new[] { 4, 3, 2, 1, 0 };

    public static string Label(int level) => level == 4 ? "MLB" : $"{level}LB";
}
