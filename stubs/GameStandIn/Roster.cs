// A stand-in for the game: the veterans whose details modal GameStandIn draws, made of the sample dataset's cards, skills, supports and sparks.
namespace TalriTec.Stubs.Game;

/// <summary>A skill row: its name, rarity (1 normal, 2 gold, 5 unique) and mark ("", "○" or "◎").</summary>
public sealed record StandInSkill(string Name, int Rarity, string Marker = "");

/// <summary>A deck card: support id, limit break 0-4, borrowed from a friend.</summary>
public sealed record StandInCard(int SupportId, int LimitBreak, bool Borrowed = false);

/// <summary>A spark chip: Kind "Stat", "Aptitude", "Unique" or "White", its text and stars 1-3.</summary>
public sealed record StandInSpark(string Kind, string Text, int Stars);

/// <summary>One section of the Inspiration list: its banner and the carrier's sparks, stat spark first.</summary>
public sealed record StandInCarrier(string Section, IReadOnlyList<StandInSpark> Sparks);

/// <summary>
/// A veteran as the game holds it. Grades follow VeteranBuild.Names (Turf, Dirt, Sprint, Mile,
/// Medium, Long, Front, Pace, Late, End); Deck has six slots, null for an empty one.
/// </summary>
public sealed record StandInVeteran(
    int CardId, string Name, string Title, int Rating, int[] Stats, string[] Grades,
    IReadOnlyList<StandInSkill> Skills, IReadOnlyList<StandInCard?> Deck, int Races, int Wins,
    IReadOnlyList<StandInCarrier> Sparks, IReadOnlyList<string> History);

public static class Roster
{
    /// <summary>
    /// The support cards the stand-in draws: id and name, as the sample dataset holds them. The decks hold
    /// only its global ones, as the game does.
    /// </summary>
    public static readonly IReadOnlyDictionary<int, string> Supports = new Dictionary<int, string>
    {
        [30001] = "Tailwind Promise", [30002] = "Forge of Will", [30003] = "Quiet Current",
        [30004] = "Lantern Study", [30005] = "Steady Steps",
    };

    /// <summary>Veterans of the sample dataset's cards, with its skills, supports and sparks.</summary>
    public static IReadOnlyList<StandInVeteran> Sample { get; } =
    [
        new(100101, "Gale Sonata", "[Wind Over Meadows]", 12480, [1105, 872, 934, 615, 702],
            ["A", "G", "C", "A", "A", "B", "B", "A", "C", "G"],
            [
                new("Gale's Refrain", 5), new("Straightaway Adept", 1, "◎"), new("Corner Recovery", 1, "○"),
                new("Early Lead", 1), new("Rainy Days", 1), new("Steady Pace", 1), new("Focused Mind", 1),
            ],
            [new(30001, 4), new(30002, 3), new(30003, 2), new(30005, 0), null, null],
            24, 9,
            [
                new("Trainee", [new("Stat", "Speed", 3), new("Aptitude", "Turf", 2), new("Unique", "Gale's Refrain", 1),
                    new("White", "Corner Recovery", 1), new("White", "Early Lead", 2), new("White", "Straightaway Adept", 1)]),
                new("First Legacy", [new("Stat", "Stamina", 2), new("Aptitude", "Long", 1), new("Unique", "Gale's Refrain", 2),
                    new("White", "Early Lead", 1)]),
                new("Second Legacy", [new("Stat", "Power", 1), new("Aptitude", "Mile", 3),
                    new("White", "Corner Recovery", 2), new("White", "Straightaway Adept", 3)]),
            ],
            ["Spring Cup 1st", "Harbor Stakes 2nd"]),
        new(100201, "Ember Crown", "[Crimson Pace]", 9875, [820, 1010, 760, 540, 488],
            ["B", "A", "G", "C", "A", "A", "A", "B", "E", "G"],
            [new("Crimson Surge", 5), new("Early Lead", 1), new("Focused Mind", 1, "◎"), new("Corner Recovery", 1)],
            [new(30005, 1), new(30002, 4), new(30003, 3), new(30001, 1, true), null, null],
            18, 5,
            [
                new("Trainee", [new("Stat", "Stamina", 3), new("Aptitude", "Dirt", 1), new("White", "Early Lead", 1)]),
            ],
            ["Night Derby 1st"]),
        new(100301, "Tidal Verse", "[Harbor Lights]", 11020, [950, 700, 1040, 805, 660],
            ["A", "F", "D", "B", "A", "C", "D", "A", "A", "F"],
            [new("Harbor Glow", 5), new("Corner Recovery", 1, "◎"), new("Steady Pace", 1), new("Rainy Days", 1)],
            [new(30005, 4), new(30003, 3), new(30001, 0), new(30002, 4, true), null, null],
            21, 7,
            [
                new("Trainee", [new("Stat", "Guts", 2), new("Aptitude", "Late", 3),
                    new("White", "Straightaway Adept", 2)]),
                new("First Legacy", [new("Stat", "Wit", 1), new("Aptitude", "Medium", 2), new("White", "Early Lead", 1)]),
            ],
            ["Harbor Stakes 1st"]),
    ];
}
