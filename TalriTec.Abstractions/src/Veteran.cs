/*
 * Describes a veteran and turns partial or null-filled data into a fixed shape. Normalized copies
 * the record with `with`, replacing null parts with their Empty defaults. It pads the deck to six
 * slots and the parents to two, and it cleans up the sparks. An Origin value that is not a defined
 * enum member falls back to Career.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TalriTec.Abstractions;

public record Veteran(
	string Id,
	int CardId,
	string Nickname,
	int Rating,
	VeteranStats Stats,
	VeteranBuild Build,
	VeteranRaceRecord Record,
	IReadOnlyList<VeteranDeckCard> Deck,
	IReadOnlyList<int> SkillIds,
	IReadOnlyList<string> ParentIds,
	DateTimeOffset? ChangedAt,
	VeteranOrigin Origin = VeteranOrigin.Career)
{
	public const int DeckSlots = 6;
	public const int ParentSlots = 2;

	public LegacySparks Sparks { get; init; } = LegacySparks.Empty;
	public bool HasUma => CardId > 0;

	/// <summary>
	/// A veteran counts as incomplete when it has a card but zero rating, stats equal to
	/// VeteranStats.Empty by record equality, and no set deck card.
	/// </summary>
	public bool IsIncomplete => HasUma
		&& Rating == 0
		&& Stats == VeteranStats.Empty
		&& Deck.All(card => !card.IsSet);

	public Veteran Normalized() => this with
	{
		Nickname = Nickname ?? "",
		Stats = Stats ?? VeteranStats.Empty,
		Build = Normalize(Build),
		Record = Record ?? VeteranRaceRecord.Empty,
		Deck = FullDeck(Deck),
		SkillIds = SkillIds ?? Array.Empty<int>(),
		ParentIds = FullParents(ParentIds),
		Sparks = Normalize(Sparks),
		Origin = Enum.IsDefined(Origin) ? Origin : VeteranOrigin.Career
	};

	private static LegacySparks Normalize(LegacySparks? sparks) => sparks is not null
		? sparks with { Blue = NormalizeSpark(sparks.Blue), Pink = NormalizeSpark(sparks.Pink), Whites = NormalizeWhites(sparks.Whites) }
		: LegacySparks.Empty;

	/// <summary>
	/// A set spark with zero or negative stars is raised to one star; unset sparks keep whatever
	/// star count they had.
	/// </summary>
	private static LegacySpark NormalizeSpark(LegacySpark? spark) => spark is null ? LegacySpark.Empty
		: spark.IsSet && spark.Stars <= 0 ? spark with { Stars = 1 }
		: spark;

	private static IReadOnlyList<LegacyWhiteSpark> NormalizeWhites(IReadOnlyList<LegacyWhiteSpark>? whites)
	{
		if (whites is null || whites.Count == 0) return LegacySparks.NoWhites;
		// Null and unset whites are dropped first, then only the first white of each GroupId is
		// kept; whites with group ids 5, 5, 7 become two entries.
		List<LegacyWhiteSpark> distinct = whites
			.Where(white => white is not null && white.IsSet)
			.DistinctBy(white => white.GroupId)
			.ToList();
		return distinct.Count is 0 ? LegacySparks.NoWhites : distinct;
	}

	private static VeteranBuild Normalize(VeteranBuild? build) => build ?? VeteranBuild.Empty;

	private static IReadOnlyList<string> FullParents(IReadOnlyList<string>? parents)
	{
		// A list that is already full and has no null entries is returned as given. Otherwise up
		// to two entries are copied, and nulls or missing slots become empty strings, so ["a"]
		// becomes ["a", ""] and entries past the second are dropped.
		if (parents is not null && parents.Count == ParentSlots && parents.All(parent => parent is not null))
			return parents;
		List<string> full = new(ParentSlots);
		for (int i = 0; i < ParentSlots; i++)
			full.Add(parents is not null && i < parents.Count ? parents[i] ?? "" : "");
		return full;
	}

	private static IReadOnlyList<VeteranDeckCard> FullDeck(IReadOnlyList<VeteranDeckCard>? deck)
	{
		// Follows the same padding rule as FullParents: missing or null cards become new(0, 0,
		// false), and entries past the sixth are dropped.
		if (deck is not null && deck.Count == DeckSlots && deck.All(card => card is not null))
			return deck;
		List<VeteranDeckCard> full = new(DeckSlots);
		for (int i = 0; i < DeckSlots; i++)
			full.Add(deck is not null && i < deck.Count ? deck[i] ?? new(0, 0, false) : new(0, 0, false));
		return full;
	}
}
