namespace TalriTec.Data.Search;

/// <summary>
/// A costume variant's themes, for the character search: each listed card id maps to the themes of its outfit.
/// </summary>
public static class CharacterVariantTags
{
    /// <summary>
    /// The tag for a card with no themed outfit.
    /// </summary>
    public const string Vanilla = "vanilla";

    /// <summary>
    /// NewYear is the only theme whose tag differs from its lower-cased name; it gains a space so
    /// it matches what players type.
    /// </summary>
    public static string ToSearchTag(this VariantTheme theme) =>
        theme == VariantTheme.NewYear ? "new year" : theme.ToString().ToLowerInvariant();

    /// <summary>The themes a card's variant carries, or none for a card that isn't listed.</summary>
    public static IReadOnlyList<VariantTheme> Of(int cardId) =>
        Themes.TryGetValue(cardId, out var themes) ? themes : [];

    /// <summary>The tags a card's variant carries: its outfit's theme tags.</summary>
    public static IReadOnlyList<string> ForCard(int cardId) =>
        Of(cardId).Select(theme => theme.ToSearchTag()).ToArray();

    // card_id → the outfit's themes, curated by hand.
    private static readonly Dictionary<int, VariantTheme[]> Themes = new()
    {
        [100102] = [VariantTheme.Summer],
        [100103] = [VariantTheme.Special],
        [100302] = [VariantTheme.Anime],
        [100402] = [VariantTheme.Summer],
        [100502] = [VariantTheme.Ballroom],
        [100602] = [VariantTheme.Christmas, VariantTheme.Winter],
        [100702] = [VariantTheme.Summer],
        [101002] = [VariantTheme.Camping],
        [101102] = [VariantTheme.Fantasy],
        [101302] = [VariantTheme.Anime],
        [101303] = [VariantTheme.Summer],
        [101402] = [VariantTheme.Fantasy],
        [101502] = [VariantTheme.NewYear],
        [101702] = [VariantTheme.Festival],
        [101802] = [VariantTheme.Wedding],
        [102002] = [VariantTheme.Ballroom],
        [102202] = [VariantTheme.Wedding],
        [102302] = [VariantTheme.Winter, VariantTheme.Christmas],
        [102402] = [VariantTheme.Wedding],
        [102602] = [VariantTheme.Valentine],
        [103002] = [VariantTheme.Halloween],
        [103702] = [VariantTheme.Valentine],
        [103802] = [VariantTheme.Wedding],
        [104002] = [VariantTheme.Festival],
        [104502] = [VariantTheme.Halloween],
        [105202] = [VariantTheme.NewYear],
        [105602] = [VariantTheme.Special],
        [105902] = [VariantTheme.Camping],
        [106002] = [VariantTheme.Cheerleader],
        [106102] = [VariantTheme.Cheerleader],
    };
}
