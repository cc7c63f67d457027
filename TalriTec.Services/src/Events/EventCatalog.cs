/*
 * Lists the dated event windows and answers which are running at a given moment. The single entry
 * reuses AimForStarsSlug as its slug, so callers can test that event with IsActive.
 */
namespace TalriTec.Services.Events;

public static class EventCatalog
{
    public const string AimForStarsSlug = "aim-for-the-stars";

    private static readonly EventWindow[] Windows =
    [
        new(
            AimForStarsSlug,
            "Aim for the Stars",
            "aim-for-the-stars",
            new DateTimeOffset(2026, 6, 25, 0, 0, 0, TimeSpan.Zero),
            new DateTimeOffset(2026, 7, 15, 0, 0, 0, TimeSpan.Zero)),
    ];

    public static IReadOnlyList<EventWindow> ActiveAt(DateTimeOffset now) =>
        Windows.Where(window => window.IsActiveAt(now)).ToList();

    /// <summary>
    /// Slugs are compared with ordinal, case-sensitive equality, and an unknown slug gives false.
    /// </summary>
    public static bool IsActive(string slug, DateTimeOffset now) =>
        Windows.Any(window => window.Slug == slug && window.IsActiveAt(now));
}
