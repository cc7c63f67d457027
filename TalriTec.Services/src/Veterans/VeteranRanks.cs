namespace TalriTec.Services.Veterans;

/// <summary>
/// Veteran ranks, with the thresholds that map a total rating or a single
/// stat onto them.
/// </summary>
public static class VeteranRanks
{
    /// <summary>The ordered rank labels, as the game shows them.</summary>
    public static readonly IReadOnlyList<string> Labels = BuildLabels();

    /// <summary>
    /// 18 ordinary labels plus 8 U groups of 10 (the bare group and its 1–9) give 98.
    /// </summary>
    public const int Count = 98;

    /// <summary>The highest a stat can be.</summary>
    public const int MaxStat = 2000;

    /// <summary>
    /// Stat thresholds for the ranks below UG.
    /// </summary>
    private static readonly int[] OrdinaryStatMinimums = [0, 50, 100, 150, 200, 250, 300, 350, 400, 500, 600, 700, 800, 900, 1000, 1050, 1100, 1150];

    /// <summary>
    /// U ranks step in 10s from here, up to the stat cap.
    /// </summary>
    private const int FirstUStat = 1201;
    private const int UStatStep = 10;

    /// <summary>
    /// Total rating thresholds, one per rank.
    /// </summary>
    private static readonly int[] RatingMinimums = [0, 300, 600, 900, 1300, 1800, 2300, 2900, 3500, 4900, 6500, 8200, 10000, 12100, 14500, 15900, 17500, 19200, 19600, 20000, 20400, 20800, 21200, 21600, 22100, 22500, 23000, 23400, 23900, 24300, 24800, 25300, 25800, 26300, 26800, 27300, 27800, 28300, 28800, 29400, 29900, 30400, 31000, 31500, 32100, 32700, 33200, 33800, 34400, 35000, 35600, 36200, 36800, 37500, 38100, 38700, 39400, 40000, 40700, 41300, 42000, 42700, 43400, 44000, 44700, 45400, 46200, 46900, 47600, 48300, 49000, 49800, 50500, 51300, 52000, 52800, 53600, 54400, 55200, 55900, 56700, 57500, 58400, 59200, 60000, 60800, 61700, 62500, 63400, 64200, 65100, 66000, 66800, 67700, 68600, 69500, 70400, 71400];

    private static string[] BuildLabels()
    {
        // Their order must match OrdinaryStatMinimums, one threshold per label.
        string[] ordinary = ["G", "G+", "F", "F+", "E", "E+", "D", "D+", "C", "C+", "B", "B+", "A", "A+", "S", "S+", "SS", "SS+"];
        string[] us = ["UG", "UF", "UE", "UD", "UC", "UB", "UA", "US"];

        List<string> labels = new(Count);
        labels.AddRange(ordinary);
        foreach (string group in us)
        {
            labels.Add(group);
            // For example UG is followed by UG1 … UG9, then UF.
            labels.AddRange(Enumerable.Range(1, 9).Select(step => $"{group}{step}"));
        }

        return labels.ToArray();
    }

    /// <summary>The rating at which the top rank begins.</summary>
    public static int TopRating => RatingMinimums[^1];

    /// <summary>The rank that matches a total rating.</summary>
    public static int OfRating(int rating) => LastNotAbove(RatingMinimums, rating);

    /// <summary>The rank that matches a single stat.</summary>
    public static int OfStat(int stat)
    {
        if (stat < FirstUStat)
        {
            return LastNotAbove(OrdinaryStatMinimums, stat);
        }

        // Stats above MaxStat are clamped, so the highest rank is 98 (US9).
        int steps = (Math.Min(stat, MaxStat) - FirstUStat) / UStatStep;
        // The +1 skips past SS+ to UG. For example, 1201 gives 18 + 1 + 0 = 19 (UG), 1215 gives 20
        // (UG1), and 2000 gives 19 + 79 = 98.
        return OrdinaryStatMinimums.Length + 1 + steps;
    }

    /// <summary>The label for a rank, 1-based.</summary>
    public static string Label(int rank) => rank > 0 && rank <= Count ? Labels[rank - 1] : "";

    /// <summary>The icon sprite for a rank, 0-based.</summary>
    public static int SpriteIndex(int rank) => rank - 1;

    /// <summary>The 1-based rank of the last threshold the value reaches, or 1 below the first.</summary>
    private static int LastNotAbove(int[] minimums, int value)
    {
        // Values below the first threshold, such as negatives, still get rank 1.
        int rank = 1;
        for (int i = 0; i < minimums.Length; i++)
        {
            // Thresholds must be ascending, because the scan stops at the first one above the
            // value.
            if (minimums[i] > value)
            {
                break;
            }

            rank = i + 1;
        }

        return rank;
    }
}
