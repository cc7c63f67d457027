using TalriTec.Abstractions;
using TalriTec.Common.Models;

namespace TalriTec.Services.Veterans;

/// <summary>Where a candidate skill came from, for grouping and for the user's benefit.</summary>
public enum VeteranSkillSource
{
    Uma,
    Hint,
    Event,

    /// <summary>An upgraded version of a skill found through the other sources.</summary>
    Upgrade
}

public static class VeteranSkillSources
{
    /// <summary>Order the pickers show groups in.</summary>
    public static readonly IReadOnlyList<VeteranSkillSource> All = [VeteranSkillSource.Uma, VeteranSkillSource.Hint, VeteranSkillSource.Event, VeteranSkillSource.Upgrade];

    public static string Label(VeteranSkillSource source) => source switch
    {
        VeteranSkillSource.Hint => "Hint",
        VeteranSkillSource.Event => "Event",
        VeteranSkillSource.Upgrade => "Upgrade",
        _ => "Uma",
    };

    /// <summary>Chip colour for a source, from the mud palette.</summary>
    public static string Color(VeteranSkillSource source) => source switch
    {
        VeteranSkillSource.Hint => "var(--mud-palette-success)",
        VeteranSkillSource.Event => "var(--mud-palette-info)",
        VeteranSkillSource.Upgrade => "var(--mud-palette-warning)",
        _ => "var(--mud-palette-primary)",
    };
}

/// <summary>
/// The skills a veteran could be planning around, drawn from its own card
/// and its deck's supports, earned or not, plus the upgraded versions of
/// the non-gold skills among them.
/// </summary>
public static class VeteranSkillCandidates
{
    /// <summary>The rarity value of gold skills.</summary>
    private const int GoldRarity = 2;

    /// <summary>
    /// Everything a character could be planning around, with where each skill
    /// comes from. A skill found on both keeps its first source: own cards win.
    /// </summary>
    public static IReadOnlyDictionary<int, VeteranSkillSource> For(Veteran uma, IReadOnlyDictionary<int, UmaCharacterCardSummary> cards, IReadOnlyDictionary<int, UmaSupportCard> supports,
        IReadOnlyDictionary<int, UmaSkillSummary> skills)
    {
        // Sources are added in the order Uma, Hint, Event, Upgrade. TryAdd keeps the first, so
        // that order decides which source a skill shows.
        Dictionary<int, VeteranSkillSource> found = new();

        if (cards.TryGetValue(uma.CardId, out UmaCharacterCardSummary? card))
        {
            Add(found, card.SkillIds, VeteranSkillSource.Uma, skills);
        }

        // Empty deck slots, and supports missing from the lookup, contribute nothing.
        foreach (VeteranDeckCard deckCard in uma.Deck.Where(deckCard => deckCard.IsSet))
        {
            if (supports.TryGetValue(deckCard.SupportId, out UmaSupportCard? support))
            {
                Add(found, support.HintSkills, VeteranSkillSource.Hint, skills);
                Add(found, support.EventSkills, VeteranSkillSource.Event, skills);
            }
        }

        // Buyable non-gold skills also bring in their upgraded versions.
        foreach (int skillId in found.Keys.ToList())
        {
            // Skills named with ×, gold skills and unknown ids bring in no upgrades.
            if (!skills.TryGetValue(skillId, out UmaSkillSummary? skill) || !IsBuyable(skillId, skills) || skill.Rarity == GoldRarity)
            {
                continue;
            }

            // Only variants that are non-gold ◎ skills count as upgrades.
            Add(found, skill.VariantIds.Where(variantId => IsUpgrade(variantId, skills)), VeteranSkillSource.Upgrade, skills);
        }

        return found;
    }

    private static void Add(Dictionary<int, VeteranSkillSource> found, IEnumerable<int> skillIds, VeteranSkillSource source, IReadOnlyDictionary<int, UmaSkillSummary> skills)
    {
        // Only skills present in the skill list are offered.
        foreach (int skillId in skillIds.Where(skills.ContainsKey))
        {
            // A skill already found keeps its earlier source.
            found.TryAdd(skillId, source);
        }
    }

    /// <summary>True for a known skill whose name does not end with ×.</summary>
    private static bool IsBuyable(int skillId, IReadOnlyDictionary<int, UmaSkillSummary> skills)
        => skills.TryGetValue(skillId, out UmaSkillSummary? skill) && !skill.Name.TrimEnd().EndsWith('×');

    /// <summary>True for a known non-gold skill whose name ends with ◎.</summary>
    private static bool IsUpgrade(int skillId, IReadOnlyDictionary<int, UmaSkillSummary> skills)
        => skills.TryGetValue(skillId, out UmaSkillSummary? skill) && skill.Rarity != GoldRarity && skill.Name.TrimEnd().EndsWith('◎');
}
