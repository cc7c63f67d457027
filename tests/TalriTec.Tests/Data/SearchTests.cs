/*
 * Runs the three search engines over the JSON client's sample data. CharacterSearchEngine and
 * SkillSearchEngine judge one item at a time and give a rank, while SupportCardSearchEngine
 * filters a whole list. Expected ids and names are listed in the order the client returns them.
 */
using TalriTec.Data.Search;

namespace TalriTec.Tests.Data;

public class SearchTests
{
    [Fact]
    public async Task CharacterSearchMatchesNamesVariantTagsAndInitials()
    {
        var cards = await UmaDataTestHost.JsonClient().GetCharacterCardsAsync();
        // Gives the ids of matching cards, kept in client order.
        int[] Found(string text) => cards.Where(card => CharacterSearchEngine.Matches(card, text)).Select(card => card.CardId).ToArray();

        Assert.Equal([100101, 100102], Found("gale"));
        Assert.Equal([100102], Found("summer"));
        Assert.Equal([100101, 100201, 100301, 100401], Found("vanilla"));
        // Initials such as "g s" rank 3 and the word "meadows" ranks 1 against the first card.
        Assert.Equal(3, CharacterSearchEngine.Rank(cards[0], "g s"));
        Assert.Equal(1, CharacterSearchEngine.Rank(cards[0], "meadows"));
        Assert.Empty(Found("zephyr"));
    }

    [Fact]
    public async Task SupportSearchFiltersByRarityAndTypeWords()
    {
        var supports = await UmaDataTestHost.JsonClient().GetSupportsAsync();
        int[] Found(string text) => SupportCardSearchEngine.Filter(text, supports).Select(support => support.SupportId).ToArray();

        // One rarity word keeps only that rarity.
        Assert.Equal([30001, 30002], Found("SSR"));
        // A rarity word and a type word must both hold, as the empty result for "ssr stamina" also
        // shows.
        Assert.Equal([30004], Found("sr wit"));
        Assert.Equal([30001, 30005], Found("gale"));
        Assert.Equal([30005], Found("guts gale"));
        // Two rarity words act as alternatives, so "ssr r" keeps cards of either rarity.
        Assert.Equal([30001, 30002, 30005], Found("ssr r"));
        Assert.Empty(Found("ssr stamina"));
    }

    [Fact]
    public async Task SkillSearchRanksNameOwnerAndInitials()
    {
        var skills = await UmaDataTestHost.JsonClient().GetSkillsAsync();
        // A null rank means no match. The matches are dropped of nulls and sorted ascending, so a
        // lower rank comes first.
        var ranked = skills
            .Select(skill => (skill.Name, Rank: SkillSearchEngine.Rank(skill, "recovery")))
            .Where(hit => hit.Rank is not null)
            .OrderBy(hit => hit.Rank)
            .ToList();

        Assert.Equal([("Corner Recovery", (int?)1)], ranked);
        // "gale" matches on the owner as well as the name: both Gale's Refrain and Squall Sprint
        // are returned.
        Assert.Equal(["Gale's Refrain", "Squall Sprint"], skills.Where(skill => SkillSearchEngine.Matches(skill, "gale")).Select(skill => skill.Name));
        // Initials "sa" give rank 3 for skill 200012.
        Assert.Equal(3, SkillSearchEngine.Rank(skills.Single(skill => skill.Id == 200012), "sa"));
        Assert.Null(SkillSearchEngine.Rank(skills[0], "zephyr"));
    }
}
