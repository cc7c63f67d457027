using TalriTec.Common.Models;

namespace TalriTec.Services.Veterans;

// The ranking a spark search uses, and the one everything that needs a spark by group uses.
public static class SparkCatalog
{
	// The rank of a spark that matches nothing; a search leaves such sparks out rather than padding out a list.
	const int NoMatch = 3;

	// The picker's own source: every white spark, by name.
	public static IReadOnlyList<UmaSpark> Whites(IEnumerable<UmaSpark> catalogue)
		=> catalogue.Where(spark => spark.Kind >= SparkKind.Skill).OrderBy(spark => spark.Name, StringComparer.OrdinalIgnoreCase).ThenBy(spark => spark.GroupId).ToList();

	// The list, ranked and cut off. Sparks already taken stay out.
	public static IReadOnlyList<UmaSpark> Search(IReadOnlyList<UmaSpark> whites, string term, IReadOnlySet<int> taken, int limit = 30)
	{
		var available = whites.Where(spark => !taken.Contains(spark.GroupId));
		// With no term the list keeps its alphabetical order and is only cut to the limit.
		if (string.IsNullOrWhiteSpace(term)) return available.Take(limit).ToList();

		var needle = term.Trim();
		return available
			.Select(spark => (spark, rank: RankOf(spark, needle)))
			.Where(match => match.rank < NoMatch)
			.OrderBy(match => match.rank).ThenBy(match => match.spark.Name, StringComparer.OrdinalIgnoreCase)
			.Take(limit).Select(match => match.spark).ToList();
	}

	public static IReadOnlyDictionary<int, UmaSpark> ById(IEnumerable<UmaSpark> catalogue)
		=> catalogue.GroupBy(spark => spark.GroupId).ToDictionary(group => group.Key, group => group.First());

	static int RankOf(UmaSpark spark, string term)
	{
		// Rank 0 is a name prefix, 1 is the name containing the term elsewhere, 2 is a description
		// match only. For a term "spe", "Speed" ranks 0.
		if (spark.Name.StartsWith(term, StringComparison.OrdinalIgnoreCase)) return 0;
		if (spark.Name.Contains(term, StringComparison.OrdinalIgnoreCase)) return 1;
		return spark.Description.Contains(term, StringComparison.OrdinalIgnoreCase) ? 2 : NoMatch;
	}
}
