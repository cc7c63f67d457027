namespace TalriTec.Common.Models;

/// <summary>
/// Everything read off one screenshot of a veteran's details modal. The identity, rating, stats
/// and grades are read on every tab; <see cref="Tab"/> says which tab was open, and so which of
/// <see cref="Skills"/>, <see cref="Deck"/> with <see cref="Races"/>/<see cref="Wins"/>, or
/// <see cref="Sparks"/> were read.
/// </summary>
public record ScreenshotReading(
    bool ModalFound,
    bool Clipped,
    ReadValue Name,
    ReadValue Title,
    ReadValue Rating,
    IReadOnlyList<ReadValue> Stats,
    IReadOnlyList<ReadGrade> Grades,
    IReadOnlyList<ReadSkillRow> Skills,
    ReadRect? Window)
{
    /// <summary>The five stats, in the order <see cref="Stats"/> holds them.</summary>
    public static IReadOnlyList<string> StatNames { get; } = ["Speed", "Stamina", "Power", "Guts", "Wisdom"];

    /// <summary>A screenshot with no details modal on it.</summary>
    public static ScreenshotReading NotFound { get; } = new(false, false, ReadValue.Missing, ReadValue.Missing,
        ReadValue.Missing, [], [], [], null);

    /// <summary>"CareerInfo", "Skills", "Inspiration", or "" when the tab was not told.</summary>
    public string Tab { get; init; } = "";
    public IReadOnlyList<ReadSupportTile> Deck { get; init; } = [];
    public ReadValue Races { get; init; } = ReadValue.Missing;
    public ReadValue Wins { get; init; } = ReadValue.Missing;
    public IReadOnlyList<ReadSparkRow> Sparks { get; init; } = [];
}

/// <summary>
/// One support tile of the deck: its art hash, limit break, level text, whether it was borrowed.
/// </summary>
public record ReadSupportTile(int Slot, string Hash, int LimitBreak, string Level, bool Borrowed, double Confidence,
    ReadRect? Region = null)
{
    public string Signature { get; init; } = "";
}

/// <summary>
/// One row of the spark list: a section title (Kind "Section") or a spark chip with its stars.
/// <see cref="ContentY"/> is the row's position in the scrolled list, so rows of overlapping
/// screenshots can be told apart.
/// </summary>
public record ReadSparkRow(string Text, string Kind, int Stars, double StarsConfidence, double Confidence, int Group,
    int Column, ReadRect? Region = null)
{
    public double ContentY { get; init; }
}

/// <summary>One uploaded screenshot file.</summary>
public record ScreenshotUpload(string FileName, byte[] Content);
