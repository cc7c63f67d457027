using System;
using System.Collections.Generic;
using System.Linq;

namespace TalriTec.Data.Search;

/// <summary>
/// Derives the short handles people use for a character — initials of a multi-word name (Kitasan
/// Black → "kb") — plus hand-curated ones ("ktb" for Kitasan Black, "mfk" for Matikanefukukitaru).
/// </summary>
public static class CharacterAbbreviations
{
    private static readonly Dictionary<string, string[]> CharacterAliases = new(StringComparer.OrdinalIgnoreCase)
    {
        ["Kitasan Black"] = ["ktb"],
        ["Matikanefukukitaru"] = ["mfk"],
        ["Mr. C.B."] = ["cb"],
        ["T.M. Opera O"] = ["temuopera"],
        ["Matikanetannhauser"] = ["mambo"],
    };

    /// <summary>Per-card alias overrides keyed by card ID.</summary>
    private static readonly IReadOnlyDictionary<int, string[]> CardAliases = new Dictionary<int, string[]>
    {
        [100402] = ["smaru"],
        [100602] = ["xoguri"],
        [101502] = ["nyop"],
        [103002] = ["hallorice"],
        [103702] = ["valflash"],
        [104502] = ["hallocreek"],
        [106102] = ["chalo"],
    };

    /// <summary>Per-support alias overrides keyed by support ID.</summary>
    private static readonly IReadOnlyDictionary<int, string[]> SupportAliases = new Dictionary<int, string[]>
    {
        [30107] = ["smaru"],
    };

    /// <summary>
    /// Combines derived initials with the hand-curated entries; the name lookup ignores case, but
    /// alias sets compare ordinally.
    /// </summary>
    public static IReadOnlySet<string> For(string characterName)
    {
        var aliases = new HashSet<string>(StringComparer.Ordinal);

        var initials = Initials(characterName);
        // Single-word names give one letter, too short to be a useful alias, so only initials of
        // two or more letters are kept.
        if (initials.Length >= 2)
        {
            aliases.Add(initials);
        }

        if (CharacterAliases.TryGetValue(characterName, out var extra))
        {
            foreach (var alias in extra)
            {
                aliases.Add(alias);
            }
        }

        return aliases;
    }

    /// <summary>Aliases for a character card, including per-card overrides.</summary>
    public static IReadOnlySet<string> ForCard(string characterName, int cardId) =>
        Combine(For(characterName), CardAliases, cardId);

    /// <summary>Aliases for a support card, including per-support overrides.</summary>
    public static IReadOnlySet<string> ForSupport(string characterName, int supportId) =>
        Combine(For(characterName), SupportAliases, supportId);

    private static IReadOnlySet<string> Combine(
        IReadOnlySet<string> umaAliases, IReadOnlyDictionary<int, string[]> variantAliases, int variantId)
    {
        if (!variantAliases.TryGetValue(variantId, out var extra))
        {
            // With no per-variant override the shared character set is returned as is; otherwise a
            // copy is built, so the character set is never modified.
            return umaAliases;
        }

        var combined = new HashSet<string>(umaAliases, StringComparer.Ordinal);
        foreach (var alias in extra)
        {
            combined.Add(alias);
        }

        return combined;
    }

    /// <summary>"Kitasan Black" → "kb"; "Mr. C.B." → "mc".</summary>
    public static string Initials(string characterName) =>
        new(characterName.Split((char[]?)null, StringSplitOptions.RemoveEmptyEntries)
            .Where(word => char.IsLetterOrDigit(word[0]))
            .Select(word => char.ToLowerInvariant(word[0]))
            .ToArray());
}
