/*
 * Turns skill condition strings into key, operator and value terms, then classifies them against a
 * fixed list of labelled tag predicates grouped for the filter UI. Parse splits the raw strings
 * and hands each piece to ParseTerm. Each tag's predicate then tests the resulting term list,
 * mostly through the small private helpers at the end. The only shared state is the static tag
 * list, which Groups and InGroup read in declaration order.
 */
namespace TalriTec.Services.Skills;

/// <summary>
/// The curated set of trigger tags offered in skill filters. Classification runs on parsed terms,
/// never raw text.
/// </summary>
public static class SkillTriggerTags
{
    /// <summary>
    /// Entry order sets the group order returned by Groups, since Distinct keeps first appearances,
    /// and the tag order within InGroup. One term list can match several tags: a key containing
    /// "finalcorner" satisfies both Corner and Final corner, because both use substring checks.
    /// </summary>
    public static readonly IReadOnlyList<SkillTriggerTag> All =
    [
        new("Location", "Corner", t => AnyKeyContains(t, "corner")),
        new("Location", "Final corner", t => AnyKeyContains(t, "finalcorner")),
        new("Location", "Straight", t => AnyKeyContains(t, "straight")),
        new("Location", "Uphill", t => t.Any(x => x.Key == "slope" && x.Value == 1) || t.Any(x => x.Key == "up_slope_random")),
        new("Location", "Downhill", t => t.Any(x => x.Key == "slope" && x.Value == 2) || t.Any(x => x.Key == "down_slope_random")),

        new("Phase", "Opening leg", t => Phase(t, 0)),
        new("Phase", "Middle leg", t => Phase(t, 1)),
        new("Phase", "Final leg", t => Phase(t, 2)),
        new("Phase", "Final spurt", t => Phase(t, 3) || AnyKey(t, "is_lastspurt")),

        new("Position", "In the lead", t => t.Any(x => x.Key == "order" && x.Value == 1)),
        new("Position", "Near the front", t => t.Any(x => x.Key == "order_rate" && IsAtMost(x.Op))),
        new("Position", "Toward the back", t => t.Any(x => x.Key == "order_rate" && IsAtLeast(x.Op))),

        new("Running style", "Front Runner", t => Value(t, "running_style", 1)),
        new("Running style", "Pace Chaser", t => Value(t, "running_style", 2)),
        new("Running style", "Late Surger", t => Value(t, "running_style", 3)),
        new("Running style", "End Closer", t => Value(t, "running_style", 4)),

        new("Distance", "Sprint", t => Value(t, "distance_type", 1)),
        new("Distance", "Mile", t => Value(t, "distance_type", 2)),
        new("Distance", "Medium", t => Value(t, "distance_type", 3)),
        new("Distance", "Long", t => Value(t, "distance_type", 4)),

        new("Situation", "Overtaking", t => t.Any(x => x.Key.Contains("overtake") || x.Key.Contains("change_order"))),
        new("Situation", "Blocked", t => t.Any(x => x.Key.Contains("blocked") || x.Key == "is_behind_in")),
        new("Situation", "Surrounded", t => t.Any(x => x.Key == "is_surrounded" || x.Key == "near_count")),
        new("Situation", "Low stamina", t => t.Any(x => x.Key == "hp_per" && IsAtMost(x.Op))),
    ];

    /// <summary>The groups in display order.</summary>
    public static IReadOnlyList<string> Groups => All.Select(tag => tag.Group).Distinct().ToList();

    public static IEnumerable<SkillTriggerTag> InGroup(string group) => All.Where(tag => tag.Group == group);

    /// <summary>
    /// Splits condition strings on "&amp;" and "@" into terms, skipping the unconditional "always" marker.
    /// </summary>
    public static IReadOnlyList<SkillConditionTerm> Parse(IEnumerable<string> conditions)
    {
        var terms = new List<SkillConditionTerm>();
        foreach (var condition in conditions)
        {
            // Both separators are treated alike, so predicates see one flat term list however the
            // terms were joined; empty pieces are dropped and each piece is trimmed.
            foreach (var part in condition.Split(['&', '@'], StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
            {
                // This is an ordinal prefix test, so any piece beginning with "always", such as
                // "always==1", is skipped, not only the bare word.
                if (!part.StartsWith("always", StringComparison.Ordinal))
                {
                    terms.Add(ParseTerm(part));
                }
            }
        }

        return terms;
    }

    private static SkillConditionTerm ParseTerm(string term)
    {
        var opStart = term.IndexOfAny(['>', '<', '=', '!']);
        if (opStart < 0)
        {
            // A piece with no operator character becomes a key-only term with an empty Op and
            // Value 0.
            return new SkillConditionTerm(term, string.Empty, 0);
        }

        var opEnd = opStart;
        // The operator spans every consecutive operator character, so "order_rate<=50" yields key
        // "order_rate", op "<=" and value 50.
        while (opEnd < term.Length && "<>=!".Contains(term[opEnd]))
        {
            opEnd++;
        }

        var key = term[..opStart].Trim();
        var op = term[opStart..opEnd];
        // The TryParse result is discarded, so Value stays 0 whenever the remainder is not an
        // integer.
        _ = int.TryParse(term[opEnd..], out var value);
        return new SkillConditionTerm(key, op, value);
    }

    private static bool AnyKey(IReadOnlyList<SkillConditionTerm> terms, string key) => terms.Any(t => t.Key == key);

    private static bool AnyKeyContains(IReadOnlyList<SkillConditionTerm> terms, string fragment) => terms.Any(t => t.Key.Contains(fragment));

    private static bool Value(IReadOnlyList<SkillConditionTerm> terms, string key, int value) => terms.Any(t => t.Key == key && t.Value == value);

    private static bool Phase(IReadOnlyList<SkillConditionTerm> terms, int leg) =>
        terms.Any(t => t.Key is "phase" or "phase_random" && t.Value == leg);

    /// <summary>
    /// Strict and non-strict comparisons both count, while "==" and "!=" satisfy neither this nor
    /// IsAtLeast.
    /// </summary>
    private static bool IsAtMost(string op) => op is "<=" or "<";

    private static bool IsAtLeast(string op) => op is ">=" or ">";
}
