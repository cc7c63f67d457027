namespace TalriTec.Services.Veterans;

/// <summary>One editor cell a review flag points at. Stat and Grade cells are named; the
/// card/rating/record cells are singletons.</summary>
public readonly record struct ReviewCell(ReviewIssueKind Kind, string Name)
{
    public static ReviewCell Card { get; } = new(ReviewIssueKind.Card, "");
    public static ReviewCell Rating { get; } = new(ReviewIssueKind.Rating, "");
    public static ReviewCell Record { get; } = new(ReviewIssueKind.RaceOutcome, "");
    public static ReviewCell Stat(string name) => new(ReviewIssueKind.Stat, name);
    public static ReviewCell Grade(string name) => new(ReviewIssueKind.Grade, name);
}
