using TalriTec.Abstractions;
using TalriTec.Common.Models;

namespace TalriTec.Services.Veterans;

public sealed class ScreenshotReview
{
	private static readonly IReadOnlyList<ScreenshotFields> Fields =
	[
		ScreenshotFields.Card, ScreenshotFields.Rating, ScreenshotFields.Stats, ScreenshotFields.Build,
		ScreenshotFields.Deck, ScreenshotFields.Record, ScreenshotFields.Sparks, ScreenshotFields.Parents
	];

	/// <summary>
	/// Fields the user switched off, or that the screenshot did not keep. A flag here wins over
	/// Reads, so a field can carry a value and still be left out of the result.
	/// </summary>
	private ScreenshotFields dropped;

	private readonly List<MatchedSparkGroup> sparkGroups;
	private readonly IReadOnlyList<UmaCharacterCardSummary> cards;

	// The compared cells the user has looked at. A cell they have seen stops counting: the badge counts what is still unresolved, and nothing more.
	private readonly HashSet<ReviewCell> settled = new HashSet<ReviewCell>();

	public IReadOnlyList<ParentImport> Parents { get; private set; } = Array.Empty<ParentImport>();

	ScreenshotReview(ScreenshotMatch match, IReadOnlyList<MatchedSparkGroup> sparkGroups, IReadOnlyList<UmaCharacterCardSummary> cards)
	{
		Match = match;
		CardId = match.CardId.Value;
		Rating = match.Rating.Value;
		Stats = match.Stats.Value;
		Build = match.Build.Value;
		Deck = match.Deck;
		Record = match.Record.Value;
		Skills = new List<ReviewSkill>(match.Skills.Select(skill => new ReviewSkill(skill)));
		this.sparkGroups = sparkGroups.ToList();
		this.cards = cards;
		// Sparks are converted before anything reads Parents or TraineeSparks, so Reads(Sparks)
		// and Reads(Parents) see the screenshot's groups from the start.
		Reconvert();
		// Only the four plain fields start dropped when their reading was not kept; deck, record,
		// sparks and parents are kept whenever they carry anything.
		dropped = Missing(match);
	}

	public static ScreenshotReview Of(ScreenshotMatch match)
		=> new(match, Array.Empty<MatchedSparkGroup>(), Array.Empty<UmaCharacterCardSummary>());

	public static ScreenshotReview Of(ScreenshotMatch match, IReadOnlyList<MatchedSparkGroup> sparkGroups, IReadOnlyList<UmaCharacterCardSummary> cards)
		=> new(match, sparkGroups, cards);

	public ScreenshotMatch Match { get; }
	public IReadOnlyList<MatchedSparkGroup> SparkGroups => sparkGroups;
	public LegacySparks? TraineeSparks { get; private set; }

	// The values under the categorical rows: the user's own, or the screenshot's until they make one.
	public int CardId { get; private set; }
	public int Rating { get; private set; }
	public VeteranStats? Stats { get; private set; }
	public VeteranBuild? Build { get; private set; }

	// Support cards are categorical cells, so they are editable too. Empty slots and cards that could not be resolved are omitted on apply, not guessed.
	public IReadOnlyList<MatchedDeckCard> Deck { get; private set; }
	public IReadOnlyList<ReviewSkill> Skills { get; }
	public VeteranRaceRecord? Record { get; private set; }

	public bool IsSettled(ReviewCell cell) => settled.Contains(cell);
	public void Settle(ReviewCell cell) => settled.Add(cell);

	public IReadOnlyList<ReviewSkill> KeptSkills => new List<ReviewSkill>(Skills.Where(skill => skill.Kept));

	public int CleanCount => Count(MatchQuality.Confident);
	public int CheckCount => Count(MatchQuality.Plausible);
	public int UnreadCount => Count(MatchQuality.Missing);

	// Whether a field is currently kept.
	public bool Keeps(ScreenshotFields field) => !dropped.HasFlag(field) && Reads(field);

	// Whether a field carries anything.
	public bool Reads(ScreenshotFields field) => field switch
	{
		ScreenshotFields.Card => Match.CardId.Keep || CardId > 0,
		ScreenshotFields.Rating => Match.Rating.Keep || Rating > 0,
		ScreenshotFields.Stats => Match.Stats.Keep,
		ScreenshotFields.Build => Match.Build.Keep,
		ScreenshotFields.Deck => Deck.Any(card => card.Resolved),
		ScreenshotFields.Record => Match.Record.Keep || Record.Starts > 0 || Record.Wins > 0,
		ScreenshotFields.Sparks => TraineeSparks is { IsSet: true },
		ScreenshotFields.Parents => Parents.Any(parent => parent.Sparks.IsSet),
		_ => false,
	};

	public void Toggle(ScreenshotFields field, bool keep)
		=> dropped = keep ? dropped & ~field : dropped | field;

	public void SetCard(int cardId)
	{
		CardId = cardId;
		// Setting the card to zero or less drops the field rather than saving an empty card; a
		// positive id turns it back on.
		Toggle(ScreenshotFields.Card, cardId > 0);
		Settle(ReviewCell.Card);
	}

	public void SetRating(int rating)
	{
		Rating = rating;
		Toggle(ScreenshotFields.Rating, rating > 0);
		Settle(ReviewCell.Rating);
	}

	public void SetRecord(int starts, int wins)
	{
		// Record is assumed non-null here; a correction keeps every other part of the record and
		// forces the field on.
		Record = Record! with { Starts = starts, Wins = wins };
		Toggle(ScreenshotFields.Record, true);
		Settle(ReviewCell.Record);
	}

	public void SetStat(string name, int value)
	{
		Stats = name switch
		{
			"Speed" => Stats! with { Speed = value },
			"Stamina" => Stats! with { Stamina = value },
			"Power" => Stats! with { Power = value },
			"Guts" => Stats! with { Guts = value },
			"Wisdom" => Stats! with { Wisdom = value },
			_ => Stats,
		};
		Toggle(ScreenshotFields.Stats, true);
		Settle(ReviewCell.Stat(name));
	}

	public int StatOf(string name) => name switch
	{
		"Speed" => Stats!.Speed,
		"Stamina" => Stats!.Stamina,
		"Power" => Stats!.Power,
		"Guts" => Stats!.Guts,
		"Wisdom" => Stats!.Wisdom,
		_ => 0,
	};

	public void SetGrade(string name, string grade)
	{
		Build = Build!.With(name, grade);
		Toggle(ScreenshotFields.Build, true);
		Settle(ReviewCell.Grade(name));
	}

	// A correction of a support card the screenshot read, slot by slot. An empty slot is a card the user removed; one that could not be resolved cannot be saved.
	public void SetDeck(IReadOnlyList<VeteranDeckCard> cards)
	{
		var bySlot = Deck.ToDictionary(card => card.Slot);
		// The index in the incoming list is the slot number, so unset entries are skipped without
		// shifting the slots of the ones after them. The read text and source of the card first
		// read in that slot carry over.
		Deck = cards.Select((card, slot) => (card, slot)).Where(pair => pair.card.IsSet)
			.Select(pair => new MatchedDeckCard(
				pair.slot, pair.card.SupportId, pair.card.LimitBreak, pair.card.Borrowed,
				MatchQuality.Confident, bySlot.GetValueOrDefault(pair.slot)?.ReadText ?? "", bySlot.GetValueOrDefault(pair.slot)?.Source)).ToList();
		// A deck the user emptied is dropped as a whole; KeptDeck then never runs for it.
		Toggle(ScreenshotFields.Deck, Deck.Count > 0);
	}

	// The user has looked at the deck as a whole, so a card that is only unmatched clears when they commit to a correction or a removal. One that could not be resolved stays.
	public void ConfirmDeck()
		=> Deck = Deck.Select(card => card.Resolved ? card with { Quality = MatchQuality.Confident } : card).ToList();

	// Fixing a spark settles it: a corrected spark is one the user has looked at. How the friend line is derived off whatever lands in a slot is
	// SparkImport's business, not the review's.
	public void FixSparkKey(MatchedSpark spark, string key) => ReplaceSpark(spark, spark with { Key = key, Name = key });
	public void FixSparkName(MatchedSpark spark, UmaSpark entry) => ReplaceSpark(spark, spark with { GroupId = entry.GroupId, Name = entry.Name });
	public void FixSparkStars(MatchedSpark spark, int stars) => ReplaceSpark(spark, spark with { Stars = stars });
	/// <summary>
	/// Passing the spark as its own correction raises it to confident if it already resolves and
	/// has stars, without changing anything else.
	/// </summary>
	public void ConfirmSpark(MatchedSpark spark) => ReplaceSpark(spark, spark);

	public void DropSpark(MatchedSpark spark)
	{
		for (var index = 0; index < sparkGroups.Count; index++)
		{
			var group = sparkGroups[index];
			// Sparks are matched by reference, not by value, so two equal sparks in different
			// slots are told apart. Every group is rebuilt, even those holding nothing to drop.
			sparkGroups[index] = group with
			{
				Blue = ReferenceEquals(group.Blue, spark) ? null : group.Blue,
				Pink = ReferenceEquals(group.Pink, spark) ? null : group.Pink,
				Unique = ReferenceEquals(group.Unique, spark) ? null : group.Unique,
				Whites = group.Whites.Where(white => !ReferenceEquals(white, spark)).ToList(),
			};
		}
		// Removing a spark changes what SparkImport derives, so trainee and parent sparks are
		// rebuilt each time.
		Reconvert();
	}

	void ReplaceSpark(MatchedSpark spark, MatchedSpark corrected)
	{
		// A correction only becomes confident once it resolves and has at least one star;
		// otherwise it keeps its old quality and still counts towards the badge.
		if (corrected.Resolved && corrected.Stars > 0)
			corrected = corrected with { Quality = MatchQuality.Confident };

		for (var index = 0; index < sparkGroups.Count; index++)
		{
			var group = sparkGroups[index];
			sparkGroups[index] = group with
			{
				Blue = ReferenceEquals(group.Blue, spark) ? corrected : group.Blue,
				Pink = ReferenceEquals(group.Pink, spark) ? corrected : group.Pink,
				Unique = ReferenceEquals(group.Unique, spark) ? corrected : group.Unique,
				Whites = group.Whites.Select(white => ReferenceEquals(white, spark) ? corrected : white).ToList(),
			};
		}
		Reconvert();
	}

	void Reconvert()
	{
		(TraineeSparks, Parents) = SparkImport.Convert(sparkGroups, cards);
	}

	public ScreenshotResult Result()
	{
		var fields = ScreenshotFields.None;
		foreach (var field in Fields)
			if (Keeps(field)) fields |= field;

		// Duplicate chosen ids collapse, so two skills corrected to the same entry import once.
		// Any kept skill turns on the Skills flag, which is not in Fields.
		var skillIds = KeptSkills.Select(skill => skill.ChosenId).Distinct().ToList();
		if (skillIds.Count > 0) fields |= ScreenshotFields.Skills;

		return new ScreenshotResult(fields, CardId, Rating, Stats, Build, skillIds)
		{
			Deck = KeptDeck(fields),
			Record = Record,
			Sparks = TraineeSparks,
			Parents = fields.HasFlag(ScreenshotFields.Parents) ? Parents : Array.Empty<ParentImport>(),
		};
	}

	IReadOnlyList<VeteranDeckCard> KeptDeck(ScreenshotFields fields)
	{
		if (!fields.HasFlag(ScreenshotFields.Deck)) return Array.Empty<VeteranDeckCard>();

		// Every slot, resolved or not: a card the user removed has to arrive as an empty slot, not as the old card.
		var bySlot = Deck.ToDictionary(card => card.Slot);
		// Always six slots, 0 to 5; a missing or unresolved slot becomes a zero card with no limit
		// break.
		return Enumerable.Range(0, Veteran.DeckSlots).Select(slot =>
			bySlot.TryGetValue(slot, out var card) && card.Resolved
				? new VeteranDeckCard(card.SupportId, card.LimitBreak, card.Borrowed)
				: new VeteranDeckCard(0, 0, false)).ToList();
	}

	/// <summary>
	/// Builds the whole result on each read, so it reflects the current toggles and corrections.
	/// </summary>
	public bool HasAnything => Result().Fields != ScreenshotFields.None;

	static ScreenshotFields Missing(ScreenshotMatch match)
	{
		var missing = ScreenshotFields.None;
		if (!match.CardId.Keep) missing |= ScreenshotFields.Card;
		if (!match.Rating.Keep) missing |= ScreenshotFields.Rating;
		if (!match.Stats.Keep) missing |= ScreenshotFields.Stats;
		if (!match.Build.Keep) missing |= ScreenshotFields.Build;
		return missing;
	}

	int Count(MatchQuality quality)
		=> Match.StatCells.Count(cell => cell.Quality == quality && !IsSettled(ReviewCell.Stat(cell.Name))) +
		   Match.GradeCells.Count(cell => cell.Quality == quality && !IsSettled(ReviewCell.Grade(cell.Name))) +
		   (Match.CardId.Quality == quality && !IsSettled(ReviewCell.Card) ? 1 : 0) +
		   (Match.Rating.Quality == quality && !IsSettled(ReviewCell.Rating) ? 1 : 0) +
		   Deck.Count(card => card.Quality == quality) +
		   (Match.Deck.Count > 0 && Match.Record.Quality == quality && !IsSettled(ReviewCell.Record) ? 1 : 0) +
		   SparkGroups.SelectMany(group => new MatchedSpark?[] { group.Blue, group.Pink, group.Unique }.Where(spark => spark != null).Cast<MatchedSpark>()
			   .Concat(group.Whites)).Count(spark => spark.Quality == quality) +
		   Skills.Count(skill => skill.Quality == quality && !skill.Settled);
}
