/*
 * Queries the JSON-backed IUmaDataClient that UmaDataTestHost.JsonClient builds, and pins its
 * answers to the shipped sample data. The tests cover counts, joins between cards, characters,
 * supports and skills, a skill's change status against a baseline, and which cards or supports
 * each event belongs to. Each test builds its own client, so no state passes between them.
 * Assert.Equal compares sequences in order, so every expected id list also fixes the order in
 * which the client returns its items.
 */
using TalriTec.Common.Models;

namespace TalriTec.Tests.Data;

public class JsonStoreTests
{
    [Fact]
    public async Task CardsCharactersAndCardDetail()
    {
        var client = UmaDataTestHost.JsonClient();

        var cards = await client.GetCharacterCardsAsync();
        Assert.Equal(5, cards.Count);
        // SkillIds come back in stored order, not sorted: 200062 comes before 200012.
        Assert.Equal([200062, 200012, 100012], cards.Single(card => card.CardId == 100102).SkillIds);
        Assert.Equal(4, (await client.GetCharactersAsync()).Count);

        // The detail joins the character, its other cards, the supports and the skills. An unknown
        // id such as 999999 yields null instead of throwing.
        var detail = await client.GetCharacterCardAsync(100101);
        Assert.Equal("Gale Sonata", detail!.Character!.Name);
        // OtherCards leaves out the card being viewed, so only the character's second card,
        // 100102, remains.
        Assert.Equal([100102], detail.OtherCards.Select(card => card.CardId));
        Assert.Equal([30001, 30005], detail.Supports.Select(support => support.SupportId));
        Assert.Equal([200012, 200022, 200032, 200042, 100011], detail.Skills.Select(skill => skill.Id));
        Assert.Null(await client.GetCharacterCardAsync(999999));
    }

    [Fact]
    public async Task SupportSummariesFullAndDetail()
    {
        var client = UmaDataTestHost.JsonClient();

        var summaries = await client.GetSupportsAsync();
        Assert.Equal(5, summaries.Count);
        // A plain unique effect adds to every limit break; a conditional one (type 101) stays out.
        var tailwind = summaries.Single(support => support.SupportId == 30001).Effects;
        // Effects are listed by type id. The third one, type 8, carries one value for each of the
        // five limit breaks, 0 to 4.
        Assert.Equal([1, 3, 8], tailwind.Select(effect => effect.TypeId));
        Assert.Equal([5, 5, 5, 5, 5], tailwind[2].ValuesByLimitBreak);
        // Support 30002 carries only effect types 1 and 8.
        Assert.Equal([1, 8], summaries.Single(support => support.SupportId == 30002).Effects.Select(effect => effect.TypeId));
        // Type is read from the full support list, where 30005 is a Guts card.
        Assert.Equal(SupportCardType.Guts, (await client.GetSupportsFullAsync()).Single(support => support.SupportId == 30005).Type);

        var detail = await client.GetSupportAsync(30001);
        Assert.Equal([100101, 100102], detail!.CharacterCards.Select(card => card.CardId));
        Assert.Equal([30005], detail.OtherSupports.Select(support => support.SupportId));
        Assert.Equal([200012, 200062], detail.Skills.Select(skill => skill.Id));
    }

    [Fact]
    public async Task SkillsWithChangeStatusAndDiffAgainstTheBaseline()
    {
        var client = UmaDataTestHost.JsonClient();

        // ToDictionary throws on a duplicate key, so this line also proves that skill ids are
        // unique.
        var skills = (await client.GetSkillsAsync()).ToDictionary(skill => skill.Id);
        Assert.Equal(12, skills.Count);
        // Of the 12 skills, compared with the baseline, one is Modified, one is New and the other
        // 10 are None.
        Assert.Equal(SkillDiffStatus.Modified, skills[200012].ChangeStatus);
        Assert.Equal(SkillDiffStatus.New, skills[200072].ChangeStatus);
        Assert.Equal(10, skills.Values.Count(skill => skill.ChangeStatus == SkillDiffStatus.None));
        Assert.True(skills[100011].IsUnique);
        // OwnerNames names the character whose card holds this unique skill.
        Assert.Equal(["Gale Sonata"], skills[100011].OwnerNames);
        Assert.Equal(SkillKind.Debuff, skills[200052].Kind);
        Assert.Equal(SkillKind.Recovery, skills[200022].Kind);
        Assert.True(skills[200072].IsCharacterExclusive);

        Assert.Equal("Gale's Refrain", (await client.GetSkillAsync(100011))!.Name);
        var diff = await client.GetSkillDiffAsync(200012);
        Assert.Equal(SkillDiffStatus.Modified, diff.Status);
        // The baseline version of 200012 had a first trigger lasting 2.4 seconds.
        Assert.Equal(2.4, diff.Before!.Triggers[0].DurationSeconds);
        Assert.Equal(new SkillDiff(SkillDiffStatus.New, null), await client.GetSkillDiffAsync(200072));
    }

    [Fact]
    public async Task RacesEventsScenariosSparksAndCounts()
    {
        var client = UmaDataTestHost.JsonClient();

        // Races are compared in the order returned: the G1 races first and Open last.
        Assert.Equal(["G1", "G1", "G2", "G3", "Open"], (await client.GetRacesAsync()).Select(race => race.GradeLabel));
        // Chain events belong to one card; other sections to every card of the character.
        Assert.Equal([501001001L, 501001002L, 501001011L], (await client.GetCareerEventsForCardAsync(100101)).Select(e => e.StoryId));
        // The second card of the same character sees only 501001011, the event shared across the
        // character's cards.
        Assert.Equal([501001011L], (await client.GetCareerEventsForCardAsync(100102)).Select(e => e.StoryId));
        // Events without a support id belong to every support of the character.
        Assert.Equal([801001001L, 803000101L, 803000102L], (await client.GetSupportEventsAsync(30001)).Select(e => e.StoryId));
        Assert.Equal([801001001L], (await client.GetSupportEventsAsync(30005)).Select(e => e.StoryId));
        // An unknown support id yields an empty list, not null.
        Assert.Empty(await client.GetSupportEventsAsync(1));
        // Totals across all sources: 5 career events, 4 support events and 3 scenario events.
        Assert.Equal(5, (await client.GetAllCareerEventsAsync()).Count);
        Assert.Equal(4, (await client.GetAllSupportEventsAsync()).Count);
        Assert.Equal(3, (await client.GetAllScenarioEventsAsync()).Count);

        Assert.Equal(["Starlight Finals", "Harvest League"], (await client.GetScenariosAsync()).Select(scenario => scenario.Name));
        var sparks = await client.GetSparksAsync();
        // The sample holds 5 stat sparks and 10 aptitude sparks, and spark group 401 points at
        // skill 200012.
        Assert.Equal(5, sparks.Count(spark => spark.Kind == SparkKind.Stat));
        Assert.Equal(10, sparks.Count(spark => spark.Kind == SparkKind.Aptitude));
        Assert.Equal(200012, sparks.Single(spark => spark.GroupId == 401).SkillId);
        // Record equality checks the three positional counts and the two global counts set by the
        // initializer.
        Assert.Equal(new UmaDatasetCounts(5, 5, 12) { GlobalCharacterCards = 3, GlobalSupportCards = 4 }, await client.GetCountsAsync());
    }
}
