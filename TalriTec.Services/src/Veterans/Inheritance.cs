using TalriTec.Abstractions;
using TalriTec.Common.Models;

namespace TalriTec.Services.Veterans;

/// <summary>
/// Combines a horse and its two parents into one merged white sparks list.
/// </summary>
public static class Inheritance
{
    // Roles of the two parents, in ParentIds order.
    private static readonly IReadOnlyList<string> ParentRoles = ["Legacy 1", "Legacy 2"];
    private const string SelfRole = "This uma";

    public static InheritanceView Of(
        Veteran record,
        IReadOnlyDictionary<string, Veteran> records,
        IReadOnlyDictionary<int, UmaCharacterCardSummary> cards,
        IReadOnlyDictionary<int, UmaSpark> sparks)
    {
        // The horse itself is always the first member, ahead of any parents that are found.
        var members = new List<InheritanceMember> { Member(record, SelfRole, cards, isSelf: true) };

        // Only the first two parent ids are read, because any further id has no role.
        for (var i = 0; i < record.ParentIds.Count && i < ParentRoles.Count; i++)
        {
            var parentId = record.ParentIds[i];

            // A missing parent, or one whose id equals the horse's own, is skipped.
            if (string.IsNullOrEmpty(parentId) || parentId == record.Id || !records.TryGetValue(parentId, out var parent))
            {
                continue;
            }

            members.Add(Member(parent, ParentRoles[i], cards, isSelf: false));
        }

        return new InheritanceView(
            members,
            Merge(members, sparks),
            Lineage.Contribution(record, records),
            members.Sum(member => member.Sparks.Whites.Sum(white => white.Stars)));
    }

    /// <summary>
    /// The spark's name from the catalog, or a numbered fallback when it has none.
    /// </summary>
    public static string NameOf(int groupId, IReadOnlyDictionary<int, UmaSpark> sparks) =>
        sparks.GetValueOrDefault(groupId)?.Name is { Length: > 0 } name ? name : $"Spark {groupId}";

    /// <summary>
    /// Totals identical white sparks across the whole pool, keeping every member that holds one.
    /// </summary>
    private static IReadOnlyList<InheritanceWhite> Merge(
        IReadOnlyList<InheritanceMember> pool,
        IReadOnlyDictionary<int, UmaSpark> sparks)
    {
        var merged = new Dictionary<int, (int Stars, List<InheritanceMember> Holders)>();

        foreach (var member in pool)
        {
            foreach (var white in member.Sparks.Whites)
            {
                // The tuple is a copy, but its Holders list is shared, so adding here updates the
                // stored list. The stars must be written back separately on the next line. A
                // member that holds the same group twice is listed twice.
                var entry = merged.GetValueOrDefault(white.GroupId, (0, []));
                entry.Holders.Add(member);
                merged[white.GroupId] = (entry.Stars + white.Stars, entry.Holders);
            }
        }

        return
        [
            .. merged
                .Select(entry => new InheritanceWhite(entry.Key, NameOf(entry.Key, sparks), entry.Value.Stars, entry.Value.Holders))
                .OrderByDescending(white => white.Stars)
                .ThenBy(white => white.GroupId)
        ];
    }

    private static InheritanceMember Member(
        Veteran record,
        string role,
        IReadOnlyDictionary<int, UmaCharacterCardSummary> cards,
        bool isSelf) =>
        new(record.Id, record.CardId, Lineage.Label(record, cards), role, record.Sparks, isSelf);
}
