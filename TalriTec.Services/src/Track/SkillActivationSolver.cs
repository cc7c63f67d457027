/*
 * Works out the stretches of a course, in metres from the start, where a skill's trigger
 * conditions can hold. Each condition splits on '@' into alternative groups and each group on '&'
 * into atoms. A group starts as the whole course, and each positional atom narrows it by clipping
 * or intersecting with intervals from the course geometry cached in Context. Course-level atoms
 * such as track_id can empty a group outright, while other matched atoms are reported as
 * race-state conditions or unknowns. The intervals of all groups are unioned by Merge.
 */
using System.Globalization;
using System.Text.RegularExpressions;
using TalriTec.Common.Models;

namespace TalriTec.Services.Track;

public static class SkillActivationSolver
{
    /// <summary>
    /// Group 1 is the lowercase name, group 2 the operator and group 3 a signed decimal, with
    /// nothing else allowed. Names with digits or capitals do not match, so SolveGroup skips them.
    /// </summary>
    private static readonly Regex Atom = new(@"^([a-z_]+)(>=|<=|==|!=|>|<)(-?\d+(?:\.\d+)?)$", RegexOptions.Compiled);
    /// <summary>
    /// An atom with any of these names sets the positional flag of the result, even when its
    /// constraint leaves the intervals unchanged.
    /// </summary>
    private static readonly HashSet<string> PositionalVariables = new(["distance_rate", "distance_rate_after_random", "remain_distance", "phase", "phase_random", "phase_firsthalf_random", "phase_laterhalf_random", "is_lastspurt", "is_finalcorner", "is_finalcorner_random", "is_finalcorner_laterhalf", "last_straight_random", "is_last_straight_onetime", "corner", "corner_random", "all_corner_random", "straight_random", "straight_front_type", "slope", "up_slope_random", "down_slope_random"], StringComparer.Ordinal);
    /// <summary>
    /// Race-state names with no course position; atoms using them go to the "others" list instead
    /// of "unknowns". Note that "lastspurt" is listed here while "is_lastspurt" is positional.
    /// </summary>
    private static readonly HashSet<string> KnownRaceState = new(["order", "order_rate", "order_rate_in", "order_rate_out", "running_style", "running_style_count_same", "running_style_count_same_rate", "running_style_count_nige_otherself", "running_style_count_senko_otherself", "running_style_count_sashi_otherself", "running_style_count_oikomi_otherself", "running_style_equal_popularity_one", "running_style_temptation_opponent_count_nige", "running_style_temptation_opponent_count_senko", "running_style_temptation_opponent_count_sashi", "running_style_temptation_opponent_count_oikomi", "is_overtake", "overtake_target_time", "overtake_target_no_order_up_time", "change_order_onetime", "change_order_up_end_after", "change_order_up_finalcorner_after", "bashin_diff_behind", "bashin_diff_infront", "distance_diff_top", "distance_diff_rate", "is_move_lane", "lane_type", "blocked_side_continuetime", "blocked_front", "blocked_front_continuetime", "infront_near_lane_time", "behind_near_lane_time", "behind_near_lane_time_set", "near_count", "is_surrounded", "hp_per", "accumulatetime", "temptation_count", "is_temptation", "temptation_opponent_count_behind", "temptation_opponent_count_infront", "popularity", "rotation", "post_number", "season", "weather", "ground_condition", "time", "random_lot", "is_exist_chara_id", "is_basis_distance", "base_power", "is_behind_in", "is_badstart", "activate_count_middle", "activate_count_heal", "activate_count_all", "activate_count_start", "activate_count_end_after", "activate_count_later_half", "is_activate_any_skill", "compete_fight_count", "same_skill_horse_count", "is_dirtgrade", "is_other_character_activate_advantage_skill", "remain_distance_viewer_id", "grade", "motivation", "lastspurt"], StringComparer.Ordinal);

    /// <summary>
    /// Uses the Condition string of each trigger, in trigger order.
    /// </summary>
    public static SkillActivation Solve(UmaSkill skill, TrackCourse course) =>
        Solve(skill.Triggers.Select(trigger => trigger.Condition), course);

    /// <summary>
    /// With no non-blank conditions the result has no intervals, empty lists and positional false.
    /// </summary>
    public static SkillActivation Solve(IEnumerable<string> conditions, TrackCourse course)
    {
        var context = Context.Build(course);
        var intervals = new List<MetreInterval>();
        var others = new List<string>();
        var unknowns = new List<string>();
        var positional = false;
        foreach (var condition in conditions)
        {
            if (string.IsNullOrWhiteSpace(condition))
            {
                continue;
            }
            // '@' separates alternatives; empty pieces from doubled or trailing '@' are dropped.
            foreach (var group in condition.Split('@', StringSplitOptions.RemoveEmptyEntries))
            {
                // positional goes by ref so any group can set the shared flag; nothing resets it
                // to false.
                intervals.AddRange(SolveGroup(group, context, others, unknowns, ref positional));
            }
        }
        // Unions all groups; for example [100,300] from one group and [250,500] from another
        // become [100,500]. Others and unknowns are then deduplicated by exact string.
        intervals = Merge(intervals);
        return new SkillActivation(
            intervals,
            others.Distinct(StringComparer.Ordinal).ToList(),
            unknowns.Distinct(StringComparer.Ordinal).ToList(),
            positional);
    }

    /// <summary>
    /// Geometry derived once per Solve call and shared by every group and atom.
    /// </summary>
    private sealed record Context(
        TrackCourse Course,
        List<MetreInterval> Corners,
        List<MetreInterval> Straights,
        MetreInterval? FinalCorner,
        MetreInterval? HomeStraight,
        List<MetreInterval> Uphill,
        List<MetreInterval> Downhill)
    {
        /// <summary>
        /// Reads Course.Straights directly rather than the segments from TrackGeometry, and matches
        /// FrontType exactly.
        /// </summary>
        public List<MetreInterval> StraightsOfFrontType(int frontType) =>
            Course.Straights.Where(straight => straight.FrontType == frontType).Select(straight => new MetreInterval(straight.Start, straight.End)).ToList();

        public static Context Build(TrackCourse course)
        {
            var segments = TrackGeometry.BuildSegments(course);
            var corners = segments.Where(segment => segment.Kind == TrackSegmentKind.Corner).Select(segment => new MetreInterval(segment.Start, segment.End)).ToList();
            // Every non-corner segment kind counts as a straight, so the home straight segment is
            // in this list too.
            var straights = segments.Where(segment => segment.Kind != TrackSegmentKind.Corner).Select(segment => new MetreInterval(segment.Start, segment.End)).ToList();
            // The final corner is whichever corner comes last in the order BuildSegments returns;
            // it is null on a course with no corners.
            var finalCorner = corners.Count == 0 ? (MetreInterval?)null : corners[^1];
            var homeStraightSegment = segments.FirstOrDefault(segment => segment.Kind == TrackSegmentKind.HomeStraight);
            var homeStraight = homeStraightSegment is null ? (MetreInterval?)null : new MetreInterval(homeStraightSegment.Start, homeStraightSegment.End);
            // Each slope covers Start to Start + Length; slopes with Slope 0 fall in neither list.
            var uphill = course.Slopes.Where(slope => slope.Slope > 0).Select(slope => new MetreInterval(slope.Start, slope.Start + slope.Length)).ToList();
            var downhill = course.Slopes.Where(slope => slope.Slope < 0).Select(slope => new MetreInterval(slope.Start, slope.Start + slope.Length)).ToList();
            return new Context(course, corners, straights, finalCorner, homeStraight, uphill, downhill);
        }
    }

    /// <summary>
    /// Treats the atoms of one group as all required, starting from the whole course [0, distance]
    /// and narrowing it atom by atom.
    /// </summary>
    private static List<MetreInterval> SolveGroup(
        string group,
        Context context,
        List<string> others,
        List<string> unknowns,
        ref bool positional)
    {
        var distance = context.Course.Distance;
        var intervals = new List<MetreInterval> { new(0, distance) };
        foreach (var raw in group.Split('&', StringSplitOptions.RemoveEmptyEntries))
        {
            var atom = raw.Trim();
            var match = Atom.Match(atom);
            // An atom that does not fit the pattern adds no constraint and is not reported
            // anywhere.
            if (!match.Success)
            {
                continue;
            }
            var name = match.Groups[1].Value;
            var op = match.Groups[2].Value;
            // The regex guarantees a numeric string, and InvariantCulture makes "." the decimal
            // separator whatever the locale.
            var value = double.Parse(match.Groups[3].Value, CultureInfo.InvariantCulture);
            if (PositionalVariables.Contains(name))
            {
                positional = true;
            }
            switch (name)
            {
                case "distance_rate":
                    // The value is a percentage of the course: at distance 2000,
                    // "distance_rate>=50" keeps [1000, 2000]; "==" and "!=" leave the intervals as
                    // they are.
                    intervals = ApplyBound(intervals, op, value / 100 * distance);
                    break;
                case "distance_rate_after_random":
                    // The operator is ignored; the group always keeps everything from the
                    // percentage point on.
                    intervals = Clip(intervals, value / 100 * distance, double.PositiveInfinity);
                    break;
                case "remain_distance":
                    intervals = ApplyRemain(intervals, op, value, distance);
                    break;
                case "phase":
                case "phase_random":
                case "phase_firsthalf_random":
                case "phase_laterhalf_random":
                    // The phase number is compared against each leg's index, so several legs can
                    // be kept at once.
                    intervals = Intersect(intervals, PhaseRanges(name, op, value, distance));
                    break;
                case "is_lastspurt":
                    intervals = Intersect(intervals, LastSpurt(value, distance));
                    break;
                case "is_finalcorner":
                    intervals = Intersect(intervals, FinalCorner(value, context));
                    break;
                case "is_finalcorner_random":
                    // The whole final corner is used whatever the value or operator.
                    intervals = Intersect(intervals, FinalCornerSegment(context, false));
                    break;
                case "is_finalcorner_laterhalf":
                    intervals = Intersect(intervals, FinalCornerSegment(context, true));
                    break;
                case "is_last_straight_onetime":
                case "last_straight_random":
                    // Both names restrict to the home straight, or empty the group when the course
                    // has none; the value is ignored.
                    intervals = Intersect(intervals, context.HomeStraight is { } home ? [home] : []);
                    break;
                case "corner_random":
                case "corner":
                case "all_corner_random":
                    intervals = Intersect(intervals, CornerRange(name, op, value, context));
                    break;
                case "straight_random":
                    intervals = Intersect(intervals, context.Straights);
                    break;
                case "straight_front_type":
                    // The value is truncated to an int before matching FrontType.
                    intervals = Intersect(intervals, context.StraightsOfFrontType((int)value));
                    break;
                case "slope":
                    intervals = Intersect(intervals, SlopeRange(value, context));
                    break;
                case "up_slope_random":
                    intervals = Intersect(intervals, context.Uphill);
                    break;
                case "down_slope_random":
                    intervals = Intersect(intervals, context.Downhill);
                    break;
                case "track_id":
                    // Course-level checks discard the group outright on failure rather than
                    // narrowing it, and do not set positional.
                    if (!Compare(op, value, context.Course.RaceTrackId)) return [];
                    break;
                case "distance_type":
                    if (!Compare(op, value, context.Course.DistanceType)) return [];
                    break;
                case "ground_type":
                    if (!Compare(op, value, context.Course.Surface)) return [];
                    break;
                case "always":
                    break;
                default:
                    (KnownRaceState.Contains(name) ? others : unknowns).Add(atom);
                    break;
            }
            // Once empty, no later intersection or clip can add anything back, so the group stops
            // early.
            if (intervals.Count == 0)
            {
                return intervals;
            }
        }
        return intervals;
    }

    /// <summary>
    /// Strict and non-strict bounds give the same cut, since intervals are treated as continuous
    /// ranges.
    /// </summary>
    private static List<MetreInterval> ApplyBound(List<MetreInterval> intervals, string op, double position) => op switch
    {
        ">=" or ">" => Clip(intervals, position, double.PositiveInfinity),
        "<=" or "<" => Clip(intervals, double.NegativeInfinity, position),
        _ => intervals
    };

    /// <summary>
    /// The operators are reversed because remaining distance shrinks as position grows: at distance
    /// 2000, "remain_distance&lt;=400" gives position 1600 and keeps [1600, end).
    /// </summary>
    private static List<MetreInterval> ApplyRemain(List<MetreInterval> intervals, string op, double remain, double distance)
    {
        var position = distance - remain;
        return op switch
        {
            "<=" or "<" => Clip(intervals, position, double.PositiveInfinity),
            ">=" or ">" => Clip(intervals, double.NegativeInfinity, position),
            _ => intervals
        };
    }

    /// <summary>
    /// Legs come from TrackGeometry.BuildLegs and the list index is the phase number; for
    /// "phase&gt;=2" every leg from index 2 on is kept. The half variants cut each kept leg at its
    /// midpoint.
    /// </summary>
    private static List<MetreInterval> PhaseRanges(string name, string op, double value, int distance)
    {
        var legs = TrackGeometry.BuildLegs(distance);
        var result = new List<MetreInterval>();
        for (var index = 0; index < legs.Count; index++)
        {
            if (!Compare(op, value, index)) continue;
            var leg = legs[index];
            var middle = (leg.Start + leg.End) / 2;
            result.Add(name switch
            {
                "phase_firsthalf_random" => new(leg.Start, middle),
                "phase_laterhalf_random" => new(middle, leg.End),
                _ => new(leg.Start, leg.End)
            });
        }
        return result;
    }

    /// <summary>
    /// A non-zero value keeps the last leg; zero keeps everything before it.
    /// </summary>
    private static List<MetreInterval> LastSpurt(double value, int distance)
    {
        var legs = TrackGeometry.BuildLegs(distance);
        var last = legs[^1];
        return value != 0 ? [new(last.Start, last.End)] : [new(0, last.Start)];
    }

    /// <summary>
    /// A non-zero value keeps from the start of the final corner to the finish; zero keeps the
    /// stretch before the corner.
    /// </summary>
    private static List<MetreInterval> FinalCorner(double value, Context context)
    {
        if (context.FinalCorner is not { } corner)
        {
            return [];
        }

        return value != 0 ? [new(corner.Start, context.Course.Distance)] : [new(0, corner.Start)];
    }

    /// <summary>
    /// Keeps either the whole final corner or the part from its midpoint to its end.
    /// </summary>
    private static List<MetreInterval> FinalCornerSegment(Context context, bool laterHalf)
    {
        if (context.FinalCorner is not { } corner)
        {
            return [];
        }

        return laterHalf ? [new((corner.Start + corner.End) / 2, corner.End)] : [corner];
    }

    /// <summary>
    /// Only "corner==0" selects straights; every other name, operator or value selects all corners,
    /// so "corner==2" also returns every corner.
    /// </summary>
    private static List<MetreInterval> CornerRange(string name, string op, double value, Context context) => name == "corner" && op == "==" && value == 0 ? context.Straights : context.Corners;

    /// <summary>
    /// 1 selects uphill and 2 downhill; any other value selects flat ground, the complement of the
    /// merged slopes over the course.
    /// </summary>
    private static List<MetreInterval> SlopeRange(double value, Context context) => (int)value switch
    {
        1 => context.Uphill,
        2 => context.Downhill,
        _ => Complement(Merge(context.Uphill.Concat(context.Downhill).ToList()), context.Course.Distance)
    };

    private static bool Compare(string op, double value, double actual) => op switch
    {
        "==" => actual == value,
        "!=" => actual != value,
        ">=" => actual >= value,
        "<=" => actual <= value,
        ">" => actual > value,
        "<" => actual < value,
        _ => true
    };

    /// <summary>
    /// Pieces that end up with zero or negative length are dropped, because end must be strictly
    /// greater than start.
    /// </summary>
    private static List<MetreInterval> Clip(List<MetreInterval> intervals, double min, double max)
    {
        var result = new List<MetreInterval>();
        foreach (var interval in intervals)
        {
            var start = Math.Max(interval.Start, min);
            var end = Math.Min(interval.End, max);
            if (end > start)
            {
                result.Add(new(start, end));
            }
        }
        return result;
    }

    /// <summary>
    /// Compares every pair, so the output is not sorted and may overlap when the right list
    /// overlaps; Merge in Solve settles this.
    /// </summary>
    private static List<MetreInterval> Intersect(List<MetreInterval> left, List<MetreInterval> right)
    {
        var result = new List<MetreInterval>();
        foreach (var l in left)
        foreach (var r in right)
        {
            var start = Math.Max(l.Start, r.Start);
            var end = Math.Min(l.End, r.End);
            if (end > start)
            {
                result.Add(new(start, end));
            }
        }
        return result;
    }

    /// <summary>
    /// Sorts the given list in place before fusing. Intervals that only touch, where the start
    /// equals the previous end, are fused too.
    /// </summary>
    private static List<MetreInterval> Merge(List<MetreInterval> intervals)
    {
        if (intervals.Count == 0)
        {
            return intervals;
        }
        intervals.Sort((left, right) => left.Start.CompareTo(right.Start));
        var result = new List<MetreInterval> { intervals[0] };
        foreach (var interval in intervals.Skip(1))
        {
            var previous = result[^1];
            if (interval.Start <= previous.End)
            {
                result[^1] = new(previous.Start, Math.Max(previous.End, interval.End));
            }
            else
            {
                result.Add(interval);
            }
        }
        return result;
    }

    /// <summary>
    /// Expects sorted, merged input within [0, distance]: at distance 2000, [300,500] and
    /// [900,1200] give [0,300], [500,900] and [1200,2000].
    /// </summary>
    private static List<MetreInterval> Complement(List<MetreInterval> intervals, double distance)
    {
        var result = new List<MetreInterval>();
        var position = 0.0;
        foreach (var interval in intervals)
        {
            if (interval.Start > position)
            {
                result.Add(new(position, interval.Start));
            }
            position = Math.Max(position, interval.End);
        }
        if (position < distance)
        {
            result.Add(new(position, distance));
        }
        return result;
    }
}
