// A stand-in for the game: the made-up veterans whose details modal GameStandIn draws.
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
    /// <summary>The support cards the decks draw from: id and name.</summary>
    public static readonly IReadOnlyDictionary<int, string> Supports = new Dictionary<int, string>
    {
        [30001] = "Lantern Keeper", [30002] = "Harbor Lights", [30003] = "Copper Kettle",
        [30004] = "Quiet Library", [30005] = "Summer Drum", [30006] = "Paper Crane",
        [30007] = "Morning Frost", [30008] = "Tidewatch",
    };

    public static IReadOnlyList<StandInVeteran> Sample { get; } =
    [
        new(100101, "Sunny Meadow", "[Spring Gale]", 12480, [1105, 872, 934, 615, 702],
            ["A", "G", "C", "A", "A", "B", "B", "A", "C", "G"],
            [
                new("Meadow Sunrise", 5), new("Swift Pursuit", 2), new("Corner Adept", 1, "○"),
                new("Straight Adept", 1, "◎"), new("Mile Corners", 1, "○"), new("Early Lead", 1),
                new("Calm Breathing", 1), new("Focus", 1), new("Homestretch", 2), new("Pace Keeper", 1, "○"),
                new("Clear Mind", 1), new("Tailwind", 1), new("Firm Footing", 1, "◎"), new("Slipstream", 1),
                new("Last Spurt", 2), new("Right Turns", 1, "○"),
            ],
            [new(30001, 4), new(30002, 3), new(30003, 2), new(30004, 4), new(30005, 0), new(30007, 4, true)],
            24, 9,
            [
                new("Trainee", [new("Stat", "Speed", 3), new("Aptitude", "Turf", 2), new("Unique", "Meadow Sunrise", 1),
                    new("White", "Corner Adept", 1), new("White", "Spring Cup", 2), new("White", "Early Lead", 1)]),
                new("First Legacy", [new("Stat", "Stamina", 2), new("Aptitude", "Long", 1), new("Unique", "Comet Tail", 2),
                    new("White", "Calm Breathing", 1)]),
                new("Second Legacy", [new("Stat", "Power", 1), new("Aptitude", "Mile", 3), new("Unique", "Harbor Tide", 1),
                    new("White", "Swift Pursuit", 2), new("White", "Tailwind", 3)]),
            ],
            ["Spring Cup 1st", "Harbor Stakes 2nd"]),
        new(100201, "Iron Comet", "[Midnight Engine]", 9875, [820, 1010, 760, 540, 488],
            ["B", "A", "G", "C", "A", "A", "A", "B", "E", "G"],
            [new("Comet Tail", 5), new("Early Lead", 1), new("Pace Keeper", 1, "◎"), new("Clear Mind", 1),
                new("Last Spurt", 2)],
            [new(30006, 1), new(30002, 4), new(30008, 2), new(30003, 3), new(30001, 1, true), null],
            18, 5,
            [
                new("Trainee", [new("Stat", "Stamina", 3), new("Aptitude", "Dirt", 1), new("Unique", "Comet Tail", 2),
                    new("White", "Night Derby", 1)]),
            ],
            ["Night Derby 1st"]),
        new(100301, "Velvet Harbor", "[Tidal Crown]", 11020, [950, 700, 1040, 805, 660],
            ["A", "F", "D", "B", "A", "C", "D", "A", "A", "F"],
            [new("Harbor Tide", 5), new("Homestretch", 2), new("Right Turns", 1, "◎"), new("Slipstream", 1),
                new("Focus", 1), new("Firm Footing", 1, "○")],
            [new(30004, 2), new(30005, 4), new(30007, 3), new(30006, 0), new(30008, 4), new(30003, 1)],
            21, 7,
            [
                new("Trainee", [new("Stat", "Power", 2), new("Aptitude", "Late", 3), new("Unique", "Harbor Tide", 1),
                    new("White", "Slipstream", 2), new("White", "Harbor Stakes", 1)]),
                new("First Legacy", [new("Stat", "Wisdom", 1), new("Aptitude", "Medium", 2), new("White", "Focus", 1)]),
            ],
            ["Harbor Stakes 1st"]),
    ];
}
