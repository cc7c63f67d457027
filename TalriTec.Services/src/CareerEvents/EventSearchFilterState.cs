/*
 * Holds the career-events page's source and section filter choices and tests search rows against
 * them. Each filter passes every row while it is unset: Source at All, or Sections empty.
 * ActiveCount and ClearAll read and reset the same two fields.
 */
using TalriTec.Common.Models;

namespace TalriTec.Services.CareerEvents;

/// <summary>
/// Mutable filter selections for the career-events search page.
/// </summary>
public sealed class EventSearchFilterState
{
    public EventSourceFilter Source { get; set; } = EventSourceFilter.All;
    /// <summary>
    /// Stores formatted section titles rather than enum values, so MatchesSection must format each
    /// row's section before looking it up.
    /// </summary>
    public HashSet<string> Sections { get; } = [];

    public void ClearAll()
    {
        Source = EventSourceFilter.All;
        Sections.Clear();
    }

    public bool MatchesSource(EventSearchRow row) => Source switch
    {
        EventSourceFilter.Umas => row.OwnerKind == EventOwnerKind.Uma,
        EventSourceFilter.Supports => row.OwnerKind == EventOwnerKind.Support,
        EventSourceFilter.Scenarios => row.OwnerKind == EventOwnerKind.Scenario,
        _ => true
    };

    public bool MatchesSection(EventSearchRow row) =>
        Sections.Count == 0 || Sections.Contains(CareerEventFormatting.SectionTitle(row.Event.Section));

    /// <summary>
    /// Example: Source set to Supports plus two selected sections gives 1 + 2 = 3.
    /// </summary>
    public int ActiveCount => (Source == EventSourceFilter.All ? 0 : 1) + Sections.Count;

    /// <summary>Section headings present among the given results, in display order.</summary>
    public static List<string> SectionTitles(IEnumerable<EventSearchRow> rows)
    {
        var present = rows.Select(row => row.Event.Section).ToHashSet();
        // Titles follow the enum's declaration order, not the order of the rows. Distinct drops
        // repeats when more than one section formats to the same title.
        return [.. Enum.GetValues<CareerEventSection>()
            .Where(present.Contains)
            .Select(CareerEventFormatting.SectionTitle)
            .Distinct()];
    }
}
