using TalriTec.Services.Characters;

namespace TalriTec.Services.Aptitude;

/// <summary>
/// Pink-factor arithmetic for raising aptitude grades: pinks per grade step, the inheritance
/// slots those pinks fill, and which target grades a source grade can reach.
/// </summary>
public static class AptitudePinkMath
{
    /// <summary>
    /// Ordered best to worst, so list order matches rank order only if GradeRank agrees; S is kept
    /// out and placed first in TargetGrades.
    /// </summary>
    public static readonly IReadOnlyList<string> Grades = ["A", "B", "C", "D", "E", "F", "G"];
    public static readonly IReadOnlyList<string> TargetGrades = ["S", .. Grades];

    public const int MaxRaiseSteps = 4;
    public const int TotalSlots = 6;
    public const int PinksPerSlot = 3;
    /// <summary>
    /// Six slots of three pinks each, so 18 pinks in total.
    /// </summary>
    public const int TotalPinks = TotalSlots * PinksPerSlot;

    /// <summary>
    /// Pinks needed to advance <paramref name="steps"/> grades; none for zero or fewer steps.
    /// </summary>
    public static int PinksForSteps(int steps) => steps <= 0 ? 0 : 3 * steps - 2;

    /// <summary>
    /// One row per step count from 1 to MaxRaiseSteps, as (1,1), (2,4), (3,7), (4,10).
    /// </summary>
    public static readonly IReadOnlyList<(int Steps, int Pinks)> ReferenceRows =
        Enumerable.Range(1, MaxRaiseSteps).Select(steps => (steps, PinksForSteps(steps))).ToList();

    /// <summary>
    /// Keeps only the grades no more than <see cref="MaxRaiseSteps"/> ranks beyond the source grade.
    /// </summary>
    private static IReadOnlyList<string> CapToRaiseLimit(
        IReadOnlyList<string> candidates, string sourceGrade)
    {
        // A higher rank counts as further from the source grade, so a grade passes when its rank
        // is at most source rank plus four.
        var maxRank = CharacterFilter.GradeRank(sourceGrade) + MaxRaiseSteps;
        var reachable = new List<string>();
        reachable.AddRange(candidates.Where(grade => CharacterFilter.GradeRank(grade) <= maxRank));
        return reachable.AsReadOnly();
    }

    /// <summary>Targets you can actually climb to from a factor of this grade.</summary>
    public static IReadOnlyList<string> ReachableTargets(string sourceGrade) =>
        CapToRaiseLimit(TargetGrades, sourceGrade);

    /// <summary>
    /// Reachable targets from this grade, leaving out S.
    /// </summary>
    public static IReadOnlyList<string> ReachableFixedTargets(string sourceGrade) =>
        CapToRaiseLimit(Grades, sourceGrade);

    /// <summary>
    /// A target at or below the base grade gives zero or negative steps and so needs no pinks.
    /// </summary>
    public static int Pinks(string baseGrade, string targetGrade) =>
        PinksForSteps(CharacterFilter.GradeRank(targetGrade) - CharacterFilter.GradeRank(baseGrade));

    /// <summary>
    /// Rounds up, since a part-filled slot still uses a whole slot: 4 pinks take 2 slots, 10 take
    /// 4.
    /// </summary>
    public static int SlotsForPinks(int pinks) => pinks <= 0 ? 0 : (pinks + PinksPerSlot - 1) / PinksPerSlot;

    public static AptitudePlan Plan(
        IReadOnlyDictionary<string, string> source, IReadOnlyDictionary<string, string> target)
    {
        var requirements = new List<AptitudePinkRequirement>();
        var sTargets = new List<AptitudeSTarget>();
        var forcedSlots = 0;

        foreach (var dimension in CharacterFilter.Dimensions)
        {
            // A dimension absent from either map counts as G.
            var from = source.GetValueOrDefault(dimension.Key, "G");
            var to = target.GetValueOrDefault(dimension.Key, "G");

            // An S target never adds to forcedSlots, so only its pinks to A are reported.
            if (to == "S")
            {
                // S is listed separately, with the pinks needed to reach A first.
                sTargets.Add(new AptitudeSTarget(
                    dimension.Key, dimension.Label, from, Pinks(from, "A")));
                continue;
            }

            var pinks = Pinks(from, to);
            // Targets already met, or below the source grade, need no entry and use no slots.
            if (pinks <= 0)
            {
                continue;
            }

            requirements.Add(new AptitudePinkRequirement(dimension.Key, dimension.Label, from, to, pinks));
            forcedSlots += SlotsForPinks(pinks);
        }

        // Clamped at zero when forced slots run over six; the last argument flags that
        // over-commit.
        var free = Math.Max(0, TotalSlots - forcedSlots);
        return new AptitudePlan(requirements, sTargets, forcedSlots, free, free * PinksPerSlot,
            forcedSlots > TotalSlots);
    }
}
