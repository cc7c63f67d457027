/*
 * Turns matched spark groups into legacy spark records: the trainee-flagged group becomes the
 * trainee's sparks, and each other group becomes a parent import with its owner card, sparks and
 * unique spark name.
 */
using TalriTec.Abstractions;
using TalriTec.Common.Models;

namespace TalriTec.Services.Veterans;

public static class SparkImport
{
    public static (LegacySparks? Trainee, IReadOnlyList<ParentImport> Parents) Convert(
        IReadOnlyList<MatchedSparkGroup> groups,
        IReadOnlyList<UmaCharacterCardSummary> cards)
    {
        // With no trainee-flagged group, the trainee result is null and all groups become parents.
        var trainee = groups.FirstOrDefault(group => group.Trainee);
        var parents = groups
            .Where(group => group != trainee)
            .Select(group => new ParentImport(
                OwnerCard(group, cards),
                ToSparks(group),
                group.Unique?.Name ?? ""))
            .ToList();
        return (trainee is null ? null : ToSparks(trainee), parents);
    }

    public static LegacySparks ToSparks(MatchedSparkGroup group)
    {
        // White sparks whose group id or star count is zero or negative are dropped.
        var whites = group.Whites
            .Where(white => white.GroupId > 0 && white.Stars > 0)
            .Select(white => new LegacyWhiteSpark(white.GroupId, white.Stars))
            .ToList();
        return new LegacySparks(ToLegacy(group.Blue), ToLegacy(group.Pink))
        {
            Whites = whites
        };
    }

    /// <summary>
    /// A null spark, empty key or non-positive star count maps to LegacySpark.Empty.
    /// </summary>
    private static LegacySpark ToLegacy(MatchedSpark? spark) =>
        spark is { Key.Length: > 0, Stars: > 0 }
            ? new LegacySpark(spark.Key, spark.Stars)
            : LegacySpark.Empty;

    public static int OwnerCard(MatchedSparkGroup group, IReadOnlyList<UmaCharacterCardSummary> cards)
    {
        var groupId = group.Unique?.GroupId ?? 0;
        // Returns the unique spark's group id only when a card has it as CardId; e.g. group id
        // 1001 with no such card gives 0.
        return cards.Any(card => card.CardId == groupId) ? groupId : 0;
    }
}
