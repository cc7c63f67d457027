/*
 * Turns career-event model values (sections, effect kinds, choice positions, outcome labels,
 * reward figures, skill and status effects, and race conditions) into English display text. Every
 * member is a static function with no shared state, so callers may use them in any order. Reward
 * and hint displays share IsFigureList and Figures to decide whether a value text is a
 * slash-separated list of figures. ConditionText resolves ids through the caller's name
 * dictionaries and falls back to generic wording when a lookup misses. Unmatched enum values yield
 * an empty string, null, or the condition's own text.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TalriTec.Common.Models;

namespace TalriTec.Services.CareerEvents;

public static class CareerEventFormatting
{
    /// <summary>
    /// Random and Shared both map to "Random events", so the two sections share one heading; an
    /// unmatched section gives an empty title.
    /// </summary>
    public static string SectionTitle(CareerEventSection section) => section switch
    {
        CareerEventSection.Chain => "Event chain",
        CareerEventSection.CareerStory => "Career story",
        CareerEventSection.Secret => "Secret events",
        CareerEventSection.Random => "Random events",
        CareerEventSection.Shared => "Random events",
        CareerEventSection.Special => "Special events",
        CareerEventSection.Scenario => "Scenario events",
        _ => ""
    };

    /// <summary>
    ///     Whether a section's events follow one another in order. Only the chain
    ///     and the story do; the other sections are pools.
    /// </summary>
    public static bool IsOrdered(CareerEventSection section)
    {
        return section is CareerEventSection.Chain or CareerEventSection.CareerStory;
    }

    /// <summary>
    /// Skill kinds are not listed here and get an empty label; SkillBadge builds their text
    /// instead.
    /// </summary>
    public static string EffectLabel(EventEffectKind kind) => kind switch
    {
        EventEffectKind.Speed => "Speed",
        EventEffectKind.Stamina => "Stamina",
        EventEffectKind.Power => "Power",
        EventEffectKind.Guts => "Guts",
        EventEffectKind.Wit => "Wit",
        EventEffectKind.SkillPoints => "Skill points",
        EventEffectKind.Energy => "Energy",
        EventEffectKind.MaxEnergy => "Max energy",
        EventEffectKind.Mood => "Mood",
        EventEffectKind.Bond => "Bond",
        _ => ""
    };

    /// <summary>
    ///     The card type an effect raises. Only the five trainable stats have one.
    /// </summary>
    public static SupportCardType? StatType(EventEffectKind kind) => kind switch
    {
        EventEffectKind.Speed => SupportCardType.Speed,
        EventEffectKind.Stamina => SupportCardType.Stamina,
        EventEffectKind.Power => SupportCardType.Power,
        EventEffectKind.Guts => SupportCardType.Guts,
        EventEffectKind.Wit => SupportCardType.Wit,
        _ => null
    };

    /// <summary>
    ///     A choice column's heading. A single choice is simply the outcome.
    /// </summary>
    public static string ChoiceLabel(int ordinal, int totalChoices)
    {
        // The single-choice check wins over the ordinal, so one choice is always headed "Outcome"
        // whatever ordinal is passed.
        if (totalChoices == 1)
        {
            return "Outcome";
        }

        // Only 1 to 3 have their own suffixes; any other ordinal takes "th", e.g. 4 gives "4th
        // option".
        return ordinal switch
        {
            1 => "1st option",
            2 => "2nd option",
            3 => "3rd option",
            _ => $"{ordinal}th option"
        };
    }

    /// <summary>
    ///     A caption above a choice's outcomes telling the reader which result they
    ///     get, because a branch is otherwise just a run of <c>or</c> lines.
    ///     Null when the choice has no random branch.
    /// </summary>
    public static string? BranchCaption(IReadOnlyList<UmaEventOutcome> outcomes)
    {
        // A choice counts as random if any one outcome has a "di" or "di_s" label. The caption
        // then counts every outcome, including ones with other labels; three outcomes with one
        // "di" give "Randomly one of three".
        var chance = outcomes.Any(outcome => outcome.Label is "di" or "di_s");
        if (chance)
        {
            // NumberWord spells out only 2 to 5, and 2 is handled here as "either"; six outcomes
            // give "Randomly one of 6".
            return outcomes.Count == 2 ? "Randomly either" : "Randomly one of " + NumberWord(outcomes.Count);
        }

        return null;
    }

    /// <summary>
    ///     The caption an outcome's effects are presented under. Known labels are
    ///     spelled out; any other label is shown as written, without a leading <c>※</c>.
    /// </summary>
    public static string BranchLabel(string label) => label switch
    {
        "di" or "di_s" => "or",
        "success" => "On success",
        "fail" => "On failure",
        "result_good" => "Good result",
        "result_bad" => "Bad result",
        "result_average" => "Average result",
        "hi_s" => "Higher stat",
        "lo_s" => "Lower stat",
        "other_cases" => "Otherwise",
        _ => (label ?? "").TrimStart('※').Trim()
    };

    /// <summary>
    /// Only 2 to 5 are spelled out; every other count is printed as invariant digits.
    /// </summary>
    private static string NumberWord(int count) => count switch
    {
        2 => "two",
        3 => "three",
        4 => "four",
        5 => "five",
        _ => count.ToString(CultureInfo.InvariantCulture)
    };

    /// <summary>
    /// True for the two skill kinds, whose pill text comes from SkillBadge rather than EffectLabel.
    /// </summary>
    public static bool IsSkill(EventEffectKind kind) =>
        kind is EventEffectKind.SkillHint or EventEffectKind.SkillGain;

    /// <summary>
    /// Only positive values gain an explicit plus: 10 gives "+10", while 0 stays "0" and -5 keeps
    /// its own minus as "-5".
    /// </summary>
    public static string SignedValue(int value) =>
        value <= 0 ? value.ToString(CultureInfo.InvariantCulture) : $"+{value}";

    /// <summary>
    ///     A reward's figure for display. A list of figures is a set of
    ///     possibilities, not a sum, so it is not given a single sign.
    /// </summary>
    public static string ValueDisplay(int value, string? valueText)
    {
        // Null text, or text with anything beyond digits, spaces, signs and slashes, falls back to
        // the signed integer; the full wording is then left to ValueTooltip.
        if (valueText is null || !IsFigureList(valueText))
        {
            return SignedValue(value);
        }

        var figures = Figures(valueText);
        // Two figures are joined with "or", so "+10/+20" gives "+10 or +20". One figure, or three
        // or more, return the text as written, so "10" stays unsigned and "5/10/15" is unchanged.
        return figures.Count == 2 ? figures[0] + " or " + figures[1] : valueText;
    }

    /// <summary>
    ///     The full wording of a reward that is not a plain list of figures.
    ///     Null when the pill already shows all there is.
    /// </summary>
    public static string? ValueTooltip(string? valueText) =>
        valueText is not null && !IsFigureList(valueText) ? valueText : null;

    /// <summary>
    ///     Digits, spaces, signs and <c>/</c> only.
    /// </summary>
    private static bool IsFigureList(string valueText) =>
        valueText.All(static character => char.IsAsciiDigit(character) ||
            character is ' ' or '+' or '-' or '/');

    /// <summary>
    /// Entries are trimmed and empty ones dropped, so "5 / /10" yields the two figures "5" and
    /// "10".
    /// </summary>
    private static List<string> Figures(string valueText) =>
        valueText.Split('/', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries).ToList();

    /// <summary>
    ///     A skill effect's pill text: a learned skill, or a hint with its level.
    /// </summary>
    public static string SkillBadge(UmaEventEffect effect)
    {
        var level = HintLevel(effect);
        // Only SkillGain reads "learned"; every other kind is shown as a hint with its level.
        var badge = effect.Kind == EventEffectKind.SkillGain ? "learned" : $"hint ×{level}";
        // A random effect is prefixed, e.g. "random · hint ×3".
        return effect.IsRandom ? $"random · {badge}" : badge;
    }

    /// <summary>
    /// A figure-list text gives the level from its figures; any other text falls back to the
    /// integer Value.
    /// </summary>
    private static string HintLevel(UmaEventEffect effect)
    {
        if (effect.ValueText is null || !IsFigureList(effect.ValueText))
        {
            return effect.Value.ToString(CultureInfo.InvariantCulture);
        }

        // Plus signs are removed before splitting, so "+1/+3" becomes "1 or ×3", which reads "hint
        // ×1 or ×3" after the badge prefix. Three figures rejoin with slashes, e.g. "1/2/3".
        var figures = Figures(effect.ValueText.Replace("+", "", StringComparison.Ordinal));
        return figures.Count == 2 ? figures[0] + " or ×" + figures[1] : string.Join("/", figures);
    }

    /// <summary>
    /// Random effects get a "(random) " prefix. A non-random effect with no name yields an empty
    /// string.
    /// </summary>
    public static string StatusLabel(UmaEventEffect effect)
    {
        if (effect.IsRandom)
        {
            return "(random) " + effect.StatusName;
        }

        return effect.StatusName ?? "";
    }

    /// <summary>
    /// Builds one sentence per condition kind. Race ids become a comma-joined list in their stored
    /// order, and unknown ids read "Race #" plus the id. When the optional uma and track
    /// dictionaries are omitted, rival and track wording falls back to "your rival" and "the
    /// track".
    /// </summary>
    public static string ConditionText(
        UmaEventCondition condition,
        IReadOnlyDictionary<int, string> raceNames,
        IReadOnlyDictionary<int, string>? umaNames = null,
        IReadOnlyDictionary<int, string>? trackNames = null)
    {
        // The race list is built before the switch for every kind, including kinds whose text does
        // not use it.
        var names = string.Join(", ", condition.RaceIds.Select(raceId => RaceName(raceId, raceNames)));
        // Arm order matters: the guarded WinG1Count arm must stay above the unguarded one. Count 1
        // with no CountMax gives "Win any G1 race", while Count 2 with CountMax 4 gives "Win 2-4
        // G1 races". WinSomeOf uses the race count when Count is null, and WinAny joins its races
        // with " or the ".
        return condition.Kind switch
        {
            EventConditionKind.PickAndWin => $"Pick the {names} as an objective and win{YearSuffix(condition)}",
            EventConditionKind.DontPickAndWin => $"Enter the {names} as an optional race and win{YearSuffix(condition)}",
            EventConditionKind.DoNotParticipate => $"Do NOT participate in the {names}{YearSuffix(condition)}",
            EventConditionKind.LoseRace => $"Lose the {names}{YearSuffix(condition)}",
            EventConditionKind.WinAllOf => $"Win the following races: {names}",
            EventConditionKind.WinSomeOf =>
                $"Win at least {condition.Count ?? condition.RaceIds.Count} of the following races: {names}",
            EventConditionKind.WinWithStrategy =>
                $"Win the {names} as a {StyleName(condition.RunningStyle)}{YearSuffix(condition)}",
            EventConditionKind.WinWithoutStrategy =>
                $"Win the {names} with any strategy other than {StyleName(condition.RunningStyle)}{YearSuffix(condition)}",
            EventConditionKind.WinG1WithStrategy =>
                $"Win a G1 race as {StyleName(condition.RunningStyle)}{TimesSuffix(condition)}",
            EventConditionKind.UseStrategy => $"Use the {StyleName(condition.RunningStyle)} strategy",
            EventConditionKind.WinG1AtTrack =>
                $"Win a G1 race on the {TrackName(condition.TrackId, trackNames)} racetrack{TimesSuffix(condition)}",
            EventConditionKind.WinAtTrack =>
                $"Win any race on the {TrackName(condition.TrackId, trackNames)} racetrack{TimesSuffix(condition)}",
            EventConditionKind.WinG1Count when condition.Count == 1 && condition.CountMax is null => "Win any G1 race",
            EventConditionKind.WinG1Count => $"Win {CountRange(condition)} G1 races",
            EventConditionKind.WinG1CountInYear => $"Win at least {condition.Count} G1 races during year {condition.Year}",
            EventConditionKind.NeverWonG1 => "No previous G1 wins",
            EventConditionKind.AlreadyWonG1 => "At least one previous G1 win",
            EventConditionKind.WinGradedStreak =>
                $"Get a win streak of {condition.Count}+ graded races (G3, G2, G1)",
            EventConditionKind.WinOnStreak => $"After the win streak, without breaking it, also win the {names}{YearSuffix(condition)}",
            EventConditionKind.ReachFans => $"Have at least {Fans(condition.Count)} fans",
            EventConditionKind.ReachFansBeforeFinals => $"Have at least {Fans(condition.Count)} fans before the finals",
            EventConditionKind.TripleCrownRoute => "Select the Triple Crown route",
            EventConditionKind.ThirdInNonGoalRace => "Place 3rd in any non-objective race",
            EventConditionKind.MeetCareerGoal => "Objective-related, but the event varies with your result",
            EventConditionKind.WinRaceTwice => $"Win the {names} twice",
            EventConditionKind.PlaceInRace => $"Place {Ordinal(condition.Count)} or better in the {names}{YearSuffix(condition)}",
            EventConditionKind.DoNotWinRace => $"Do not win the {names}{YearSuffix(condition)}",
            EventConditionKind.DistanceWinsBranch => $"The rewards depend on how many {condition.Text} races you have won",
            EventConditionKind.TrackWinsBranch => $"The rewards depend on how many races you have won at {TrackName(condition.TrackId, trackNames)}",
            EventConditionKind.PopularityFavourite => $"Be the #{condition.Count} favourite for the race",
            EventConditionKind.ClearObjective => $"Clear objective #{condition.Count}",
            EventConditionKind.BrianFiveG1 => "Or win at least 5 G1 races before the third year",
            EventConditionKind.GoldCityRace => "From Senior Year Early May, the rewards for non-objective races change",
            EventConditionKind.WinConnectLive => "Finish your Fan Promise from the previous event",
            EventConditionKind.Descriptive => condition.Text ?? "",
            EventConditionKind.WinRace => $"Win the {names}{YearSuffix(condition)}",
            EventConditionKind.WinAny => $"Win the {string.Join(" or the ", condition.RaceIds.Select(raceId => RaceName(raceId, raceNames)))}",
            EventConditionKind.ParticipateRace => $"Participate in the {names}{YearSuffix(condition)}",
            EventConditionKind.TripleCrown => "Win the Triple Crown",
            EventConditionKind.SpringTripleCrown => "Win the Spring Triple Crown",
            EventConditionKind.AutumnTripleCrownSenior => "Win the senior Autumn Triple Crown",
            EventConditionKind.TripleTiara => "Win the Triple Tiara",
            EventConditionKind.BeatRival => $"Participate in the {names} and beat {RivalName(condition, umaNames)}{YearSuffix(condition)}",
            EventConditionKind.LoseToRival => $"Participate in the {names} and lose to {RivalName(condition, umaNames)}{YearSuffix(condition)}",
            EventConditionKind.RivalDraw => $"Both you and {RivalName(condition, umaNames)} lose the {names}{YearSuffix(condition)}",
            EventConditionKind.Date => DateText(condition),
            EventConditionKind.BeatRivals => BeatRivalsText(condition),
            _ => condition.Text ?? ""
        };
    }

    /// <summary>
    /// Only styles 1 to 4 have names; null or any other value reads "any style".
    /// </summary>
    private static string StyleName(int? style) => style switch
    {
        1 => "Front",
        2 => "Pace",
        3 => "Late",
        4 => "End",
        _ => "any style"
    };

    /// <summary>
    /// A name is returned only when there is an id, a dictionary and a hit in it; any miss yields
    /// "the track".
    /// </summary>
    private static string TrackName(int? trackId, IReadOnlyDictionary<int, string>? trackNames)
    {
        if (trackId is int id && trackNames is not null && trackNames.TryGetValue(id, out var name))
        {
            return name;
        }

        return "the track";
    }

    private static string CountPrefix(UmaEventCondition condition) => condition.Count is null ? "" : $"{condition.Count} ";

    /// <summary>
    /// With a CountMax the result is a range such as "2-4"; without one it is the count alone. A
    /// missing Count reads as 0 in both forms.
    /// </summary>
    private static string CountRange(UmaEventCondition condition) =>
        condition.CountMax is int end ? $"{condition.Count ?? 0}-{end}" : (condition.Count ?? 0).ToString(CultureInfo.InvariantCulture);

    /// <summary>
    /// Only counts above one add a suffix, so Count 3 gives " 3 times" and Count 1 or null adds
    /// nothing.
    /// </summary>
    private static string TimesSuffix(UmaEventCondition condition) =>
        condition.Count is > 1 and var count ? $" {count} times" : "";

    /// <summary>
    /// The "N0" format with the invariant culture groups thousands with commas, so 100000 gives
    /// "100,000"; null gives "the required".
    /// </summary>
    private static string Fans(int? count) =>
        count is int value ? value.ToString("N0", CultureInfo.InvariantCulture) : "the required";

    /// <summary>
    /// Any place after 3 takes "th", e.g. 4 gives "4th"; a missing place gives "in place".
    /// </summary>
    private static string Ordinal(int? place) => place switch
    {
        1 => "1st",
        2 => "2nd",
        3 => "3rd",
        int value => $"{value}th",
        null => "in place"
    };

    /// <summary>
    /// Only the first chara id is looked up. An empty id list, a missing dictionary, a missing id
    /// or an empty name all give "your rival".
    /// </summary>
    private static string RivalName(UmaEventCondition condition, IReadOnlyDictionary<int, string>? umaNames)
    {
        if (condition.CharaIds.Count == 0)
        {
            return "your rival";
        }

        var chara = condition.CharaIds[0];
        return umaNames is not null && umaNames.TryGetValue(chara, out var name) && name.Length > 0
            ? name
            : "your rival";
    }

    /// <summary>
    /// True for the four crown kinds, whose ConditionText wording names no races.
    /// </summary>
    public static bool ShowsRaceListSeparately(EventConditionKind kind) => kind is
        EventConditionKind.TripleCrown or
        EventConditionKind.SpringTripleCrown or
        EventConditionKind.AutumnTripleCrownSenior or
        EventConditionKind.TripleTiara;

    /// <summary>
    /// A missing id falls back to "Race #" plus the id, e.g. 1001 gives "Race #1001".
    /// </summary>
    public static string RaceName(int raceId, IReadOnlyDictionary<int, string> raceNames) =>
        raceNames.TryGetValue(raceId, out var name) ? name : $"Race #{raceId}";

    /// <summary>
    /// Year 2 gives " (Year 2)"; a missing year adds nothing.
    /// </summary>
    private static string YearSuffix(UmaEventCondition condition) =>
        condition.Year is int year ? $" (Year {year})" : "";

    private static string DateText(UmaEventCondition condition)
    {
        // Only Half 1 is the first half; any other value, including null, reads "second half".
        // Year 2, Month 5, Half 1 gives "Year 2, May first half".
        var when = condition.Half == 1 ? "first half" : "second half";
        return $"Year {condition.Year}, {MonthName(condition.Month)} {when}";
    }

    /// <summary>
    /// Months 1 to 12 use the invariant culture's English names; null or out-of-range values give
    /// an empty string.
    /// </summary>
    private static string MonthName(int? month) => month is >= 1 and <= 12
        ? CultureInfo.InvariantCulture.DateTimeFormat.GetMonthName(month.Value)
        : "";

    private static string BeatRivalsText(UmaEventCondition condition)
    {
        // With no Count, every named rival is needed: three chara ids give "Beat 3 of the named
        // rivals".
        var need = condition.Count ?? condition.CharaIds.Count;
        return $"Beat {need} of the named rivals";
    }
}
