using TalriTec.Abstractions;

namespace TalriTec.Services.Veterans;

/// <summary>
/// Filtering and ordering the veteran list.
/// </summary>
public static class VeteranBrowse
{
    /// <summary>Whether a veteran matches the name/id search the user has typed.</summary>
    public static bool Matches(Veteran uma, string displayName, string search)
    {
        // An empty or whitespace search matches everything.
        if (string.IsNullOrWhiteSpace(search))
        {
            return true;
        }

        string term = search.Trim();
        // Either the display name or the id may contain the term, ignoring case.
        return displayName.Contains(term, StringComparison.OrdinalIgnoreCase)
            || uma.Id.Contains(term, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>The veterans in the chosen order.</summary>
    public static IReadOnlyList<Veteran> Sort(IEnumerable<Veteran> umas, VeteranSort sort, Func<Veteran, string> displayName)
    {
        return sort switch
        {
            VeteranSort.Recent => [.. umas.OrderByDescending(uma => uma.ChangedAt ?? DateTimeOffset.MinValue)],
            VeteranSort.Name => [.. umas.OrderBy(displayName, StringComparer.CurrentCultureIgnoreCase)],
            _ => [.. umas.OrderByDescending(uma => uma.Rating).ThenBy(displayName, StringComparer.CurrentCultureIgnoreCase)],
        };
    }
}
