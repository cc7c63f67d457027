using System.Globalization;
using System.Text.RegularExpressions;

namespace TalriTec.Services.Skills;

/// <summary>
/// Renders a single skill condition term as the sentence it describes, for a player reading a skill rather
/// than the game executing it.
/// </summary>
/// <remarks>
/// <para>
/// A condition is the game's own expression language
/// (<c>INVALID or is_last_straight == 1 or phase_random == 2</c>, <c>distance_rate&gt;=50</c>): a disjunction
/// of <c>key op value</c> terms. The terms are the game's internal vocabulary, so rendering one term at a
/// time is the contract rather than a limitation: callers decide where the sentence's conjunction belongs.
/// </para>
/// <para>
/// Translation is by key, not by value range, so the meaning of a key is decided
/// once instead of per value. A key or enum the map does not carry falls back to the term with underscores
/// for spaces and the operator as a symbol (<c>distance rate ≥ 50</c>) — degraded but human, so a game update
/// that adds a condition key still reads sanely until the new key is translated.
/// </para>
/// </remarks>
public static partial class SkillConditionHumanizer
{
    /// <summary>
    /// One condition term, <c>key</c> then its operator then an integer — the only shape the
    /// skill data uses. A term that does not parse this way falls back to being shown as written.
    /// </summary>
    [GeneratedRegex(@"^(?<key>[a-z_0-9]+?)\s*(?<op>>=|<=|==|!=|>|<)\s*(?<value>-?\d+)$")]
    private static partial Regex TermPattern();

    /// <summary>
    /// The sentence for one condition term. Unknown keys and enums degrade to <c>key ≥ 50</c> form rather
    /// than failing, so a new game key is visible (and translatable) the first time it appears.
    /// </summary>
    public static string Humanize(string term)
    {
        // The pattern is anchored at both ends and takes only lowercase letters, digits and
        // underscores in the key. Surrounding spaces, capitals or a non-integer value make the
        // match fail and send the term to Tidy. The lazy key plus \s* accepts both
        // "distance_rate>=50" and "distance_rate >= 50". ">=" and "<=" are listed before ">" and
        // "<", so the two-character operators are read whole.
        Match match = TermPattern().Match(term);
        if (!match.Success)
        {
            // Not the game's `key op value` shape at all — show it as the game wrote it, underscores tidied.
            return Tidy(term);
        }

        string key = match.Groups["key"].Value;
        string op = match.Groups["op"].Value;
        // \d+ has no length limit, so the value must fit in an int or int.Parse throws.
        // InvariantCulture keeps the leading minus sign and the digits from depending on the
        // machine's locale.
        int value = int.Parse(match.Groups["value"].Value, CultureInfo.InvariantCulture);

        // Translate returns null only when no arm matches. "always" maps to an empty string, which
        // is not null, so callers receive "" rather than the fallback text.
        return Translate(key, op, value) ?? Fallback(key, op, value);
    }

    /// <summary>
    /// Arms are tried top to bottom. Each key's guarded arms must come before that key's unguarded
    /// arm, or the guards are never reached. For example, remain_distance with "==" or "!=" falls
    /// through to "around {value}m from the finish". A key with only guarded arms returns null for
    /// any other operator and so uses Fallback. For example, "distance_rate==50" reads as "distance
    /// rate = 50". Several arms ignore the operator or the value entirely: phase_random uses only
    /// the value, and is_overtake uses neither. So "phase&gt;=1" becomes "in the middle leg or
    /// later", while "is_overtake==0" still reads "while overtaking".
    /// </summary>
    private static string? Translate(string key, string op, int value) => key switch
    {
        // ---- Race phase: the race's three legs (0–2) and the final spurt. ----
        "phase" => $"in the {Leg(value)}" + (op == ">=" ? " or later" : op == "<=" ? " or earlier" : ""),
        "phase_random" => $"at a random point in the {Leg(value)}",
        "phase_laterhalf_random" => "at a random point in the later half of a leg",
        "phase_firsthalf_random" => "at a random point in the earlier half of a leg",

        // ---- How far through the race: a percentage of the course completed. ----
        "distance_rate" when op == ">=" => value == 50 ? "in the second half of the race" : $"after {value}% of the race",
        "distance_rate" when op == "<=" => $"within the first {value}% of the race",
        "distance_rate_after_random" => "at a random point after the halfway mark",
        "remain_distance" when op is "<=" or "<" => $"with {value}m or less to go",
        "remain_distance" when op is ">=" or ">" => $"with {value}m or more to go",
        "remain_distance" => $"around {value}m from the finish",

        // ---- The race's last corner and its one long straight. ----
        "is_finalcorner" => value == 1 ? "on the final corner" : "before the final corner",
        "is_finalcorner_random" => "at a random point on the final corner",
        "is_finalcorner_laterhalf" => "in the later half of the final corner",
        "corner" when op == "==" => value == 0 ? "on a straight" : $"on corner {value}",
        "corner" when op == "!=" => value == 0 ? "on a corner" : $"not on corner {value}",
        "corner_random" => $"at a random point on corner {value}",
        "all_corner_random" => "at a random corner",
        "straight_random" => "at a random point on a straight",
        "last_straight_random" => "at a random point on the final straight",
        "straight_front_type" => value == 2 ? "on the backstretch" : "on the home straight",
        "is_lastspurt" => "during the final spurt",
        "is_last_straight_onetime" or "is_last_straight" => "on the final straight",

        // ---- Position in the pack (1 leads). ----
        "order" when op == "==" => value == 1 ? "in the lead" : $"in {Ordinal(value)} place",
        "order" when op == "<=" => value == 1 ? "in the lead" : $"in the top {value}",
        "order" when op == ">=" => $"in {Ordinal(value)} place or further back",
        "order_rate" when op is "<=" or "<" => value == 50 ? "in the front half of the pack" : $"in the front {value}% of the pack",
        "order_rate" when op is ">=" or ">" => value == 50 ? "in the back half of the pack" : "toward the back of the pack",

        // ---- Odds and stall position. ----
        "popularity" when op == "==" => value == 1 ? "as the favorite" : $"as the {Ordinal(value)} favorite",
        "popularity" when op == ">=" => $"as the {Ordinal(value)} favorite or lower",
        "popularity" when op == "<=" => $"among the top {value} favorites",
        "post_number" when op == "<=" => $"from an inside gate (1–{value})",
        "post_number" when op == ">=" => $"from an outside gate ({value}+)",
        "post_number" => $"from gate {value}",

        // ---- Bashin distances: length gaps between runners. ----
        "bashin_diff_behind" when op == ">=" => $"{value}+ length{Plural(value)} ahead of the runner behind",
        "bashin_diff_behind" => $"within {value} length{Plural(value)} of the runner behind",
        "bashin_diff_infront" when op == "<=" => $"within {value} length{Plural(value)} of the runner ahead",
        "bashin_diff_infront" => $"{value}+ lengths behind the runner ahead",
        "distance_diff_top" when op == "<=" => $"within {value} lengths of the leader",
        "distance_diff_top" => $"more than {value} lengths behind the leader",
        "distance_diff_rate" when op is "<=" or "<" => "fairly close to the leader",
        "distance_diff_rate" => "well behind the leader",
        "near_count" => $"with {value}+ rivals nearby",
        "same_skill_horse_count" => $"with {value}+ runners sharing this skill",

        // ---- Race-instance one-shots and in-race situations. ----
        "change_order_onetime" => "right after changing position",
        "is_basis_distance" => value == 1 ? "at your ideal distance" : "away from your ideal distance",
        "is_overtake" => "while overtaking",
        "is_behind_in" => "while boxed in",
        "is_surrounded" => "while surrounded",
        "is_move_lane" => "while changing lanes",

        // ---- Blocking, tailing and battling. ----
        "blocked_front" => "while blocked in front",
        "blocked_side_continuetime" => $"after {value}s blocked to the side",
        "blocked_front_continuetime" => $"after {value}s blocked in front",
        "overtake_target_time" => $"after tailing a rival for {value}s",
        "overtake_target_no_order_up_time" => $"after chasing a rival for {value}s without passing",
        "compete_fight_count" => "while battling a rival",

        // ---- The race itself: style, distance band, turf/dirt, going, weather, season, slope, rotation,
        // venue and grade. ----
        "running_style" => $"as a {Style(value)}",
        "distance_type" => $"in {Distance(value)} races",
        "ground_type" => $"on {(value == 2 ? "Dirt" : "Turf")}",
        "ground_condition" => $"on {GroundCondition(value)} ground",
        "weather" => $"in {Weather(value)} weather",
        "season" => $"in {Season(value)}",
        "slope" => value == 1 ? "on an uphill" : value == 2 ? "on a downhill" : "on flat ground",
        "up_slope_random" => "at a random point on an uphill",
        "down_slope_random" => "at a random point on a downhill",
        "rotation" => $"on a {(value == 2 ? "left" : "right")}-handed track",
        "track_id" => $"at {Track(value)}",
        "grade" => $"in {Grade(value)} races",

        // ---- The horse's own run: stamina remaining, and time in the race. ----
        "hp_per" when op == ">=" => $"with {value}%+ stamina remaining",
        "hp_per" => $"with {value}% or less stamina",
        "accumulatetime" => $"after {value}s in the race",

        // ---- Mood and proc history. ----
        "is_badstart" => value == 0 ? "with a clean start" : "after a poor start",
        "is_temptation" or "temptation_count" => value == 0 ? "while composed" : "while distracted",
        "activate_count_heal" => $"after using {value}+ recovery skills",
        "activate_count_middle" => $"after using {value}+ skills mid-race",
        "activate_count_all" when op == ">=" => $"after using {value}+ skills",
        "activate_count_all" => $"with {value} or fewer skills used",

        // ---- Gained-places one-shots. ----
        "change_order_up_end_after" => $"after gaining {value}+ places late-race",
        "change_order_up_finalcorner_after" => $"after gaining {value}+ places past the final corner",

        // ---- Chance triggers. ----
        "random_lot" => $"at random (~{value}% chance)",

        // ---- No condition at all. ----
        "always" => "",

        _ => null
    };

    /// <summary>The leg label for an <c>enum_condition_phase</c> value; the final spurt is named apart from the three legs it cuts across.</summary>
    private static string Leg(int value) => value switch
    {
        0 => "opening leg",
        1 => "middle leg",
        2 => "final leg",
        _ => "final spurt"
    };

    /// <summary>
    /// Values outside 1–4 read as "style 7" and so on, which keeps a new value visible instead of
    /// mislabelling it as a known style.
    /// </summary>
    private static string Style(int value) => value switch
    {
        1 => "Front Runner",
        2 => "Pace Chaser",
        3 => "Late Surger",
        4 => "End Closer",
        _ => $"style {value}"
    };

    /// <summary>
    /// Same rule as Style: an unmapped value shows its raw number, for example "type 5", so the
    /// sentence reads "in type 5 races".
    /// </summary>
    private static string Distance(int value) => value switch
    {
        1 => "Sprint",
        2 => "Mile",
        3 => "Medium",
        4 => "Long",
        _ => $"type {value}"
    };

    /// <summary>
    /// An unmapped value shows as "condition {value}", so the sentence reads "on condition 5
    /// ground" rather than naming a wrong going.
    /// </summary>
    private static string GroundCondition(int value) => value switch
    {
        1 => "Firm",
        2 => "Good",
        3 => "Soft",
        4 => "Heavy",
        _ => $"condition {value}"
    };

    /// <summary>
    /// An unmapped value reads as "in weather 5 weather". The wording is awkward, but the raw
    /// number stays visible.
    /// </summary>
    private static string Weather(int value) => value switch
    {
        1 => "Sunny",
        2 => "Cloudy",
        3 => "Rainy",
        4 => "Snowy",
        _ => $"weather {value}"
    };

    /// <summary>The four season names; any other value reads as the off-season.</summary>
    private static string Season(int value) => value switch
    {
        1 => "Spring",
        2 => "Summer",
        3 => "Autumn",
        4 => "Winter",
        _ => "the off-season"
    };

    /// <summary>The race grade graded races are keyed on: 100 G1 … 400 Open.</summary>
    private static string Grade(int value) => value switch
    {
        100 => "G1",
        200 => "G2",
        300 => "G3",
        400 => "Open",
        _ => $"grade {value}"
    };

    /// <summary>
    /// Venue names, keyed by the same ids as <see cref="Track.TrackVenues"/>.
    /// </summary>
    private static string Track(int value) => value switch
    {
        10001 => "Sapporo",
        10002 => "Hakodate",
        10003 => "Niigata",
        10004 => "Fukushima",
        10005 => "Nakayama",
        10006 => "Tokyo",
        10007 => "Chukyo",
        10008 => "Kyoto",
        10009 => "Hanshin",
        10010 => "Kokura",
        10101 => "Oi",
        10201 => "Longchamp",
        _ => $"track {value}"
    };

    /// <summary>"1st", "2nd", "3rd", "4th" — the placing a value of 1–3+ reads as in an English sentence.</summary>
    private static string Ordinal(int value) => value switch
    {
        1 => "1st",
        2 => "2nd",
        3 => "3rd",
        _ => $"{value}th"
    };

    /// <summary>The trailing "s" for a count that is not 1, threaded through the length-gap sentences ("3+ lengths ahead").</summary>
    private static string Plural(int value) => value == 1 ? "" : "s";

    /// <summary>The raw term for a key the map does not carry: underscores for spaces and the operator as a symbol. Degraded but still human.</summary>
    private static string Fallback(string key, string op, int value) =>
        $"{key.Replace('_', ' ')} {Symbol(op)} {value}";

    /// <summary>The operator as it reads in prose: `&gt;=` / `&lt;=` / `==` / `!=`.</summary>
    private static string Symbol(string op) => op switch
    {
        ">=" => "≥",
        "<=" => "≤",
        "==" => "=",
        "!=" => "≠",
        _ => op
    };

    /// <summary>
    /// A term the pattern could not read, shown as the game wrote it with underscores spaced out rather than
    /// judged as a sentence.
    /// </summary>
    private static string Tidy(string term) => term.Replace('_', ' ');
}
