/*
 * Turns a screenshot-read veteran into a list of review issues. Each field the matcher did not
 * read with Confident quality, and that has not been settled, becomes a ReviewIssue; with
 * everything set, every field does. Each issue carries closures that write back into the captured
 * ScreenshotReview: fixed Choices, a Search over catalog rows, an Enter that parses typed numbers,
 * a Confirm, and a Drop. The closures read the review's state when they run, not when the list was
 * built. The search helpers trim the query, return nothing for a blank one, and cap results at
 * SearchLimit.
 */
using TalriTec.Abstractions;
using TalriTec.Common.Models;

namespace TalriTec.Services.Veterans;

public static class ReviewIssues {
    /// <summary>
    /// Caps every closest-name and search result list; grade, skill-family and spark choices are
    /// not cut by it.
    /// </summary>
    private const int SearchLimit = 20;

    /// <summary>Everything still in doubt, as a separate issue apiece.</summary>
    public static IReadOnlyList<ReviewIssue> For(
        ScreenshotReview review,
        IReadOnlyList<UmaCharacterCardSummary> cards,
        IReadOnlyDictionary<int, UmaSkillSummary> skills,
        IReadOnlyList<UmaSupportCardSummary> supports,
        IReadOnlyList<UmaSpark> sparks,
        bool everything = false) {
        // The order of the Add calls below fixes the order of the returned list: card, rating,
        // stats, grades, skills, deck, record, sparks.
        var issues = new List<ReviewIssue>();
        AddCard(issues, review, cards, everything);
        AddRating(issues, review, everything);
        AddStats(issues, review, everything);
        AddGrades(issues, review, everything);
        AddSkills(issues, review, skills, everything);
        AddDeck(issues, review, supports, everything);
        AddRecord(issues, review, everything);
        AddSparks(issues, review, sparks, everything);
        return issues;
    }

    /// <summary>Certain needs nothing, and a settled value has been looked at. Everything raises every
    /// value, certain or not.</summary>
    private static bool Raise(MatchQuality quality, bool settled, bool everything)
        => everything || quality is not MatchQuality.Confident && !settled;

    private static void AddCard(List<ReviewIssue> issues, ScreenshotReview review,
        IReadOnlyList<UmaCharacterCardSummary> cards, bool everything) {
        var field = review.Match.CardId;
        // Raise is false only for a Confident read or a settled cell when everything is off. For
        // example, a Likely read that is not settled is raised, and the same read is skipped once
        // settled.
        if (!Raise(field.Quality, review.IsSettled(ReviewCell.Card), everything)) return;
        // Looks up the card the review currently holds, not the read one; no match, including
        // CardId 0, leaves Reading blank.
        var card = cards.FirstOrDefault(card => card.CardId == review.CardId);
        // Confirm is offered only once a card is chosen, so an empty value can't be confirmed; it
        // has to be dropped or picked instead.
        issues.Add(new ReviewIssue {
            Kind = ReviewIssueKind.Card,
            Label = "Uma",
            ReadText = field.ReadText,
            Reading = card?.Name ?? "",
            Quality = field.Quality,
            Source = field.Source,
            Choices = [.. Closest(cards, field.ReadText).Select(card => CardChoice(review, card))],
            Search = typed => Named(cards, typed).Select(card => CardChoice(review, card)).ToArray(),
            Confirm = review.CardId > 0 ? () => review.Settle(ReviewCell.Card) : null,
            Drop = () => {
                // Clearing alone would leave the cell unsettled and raise it again; settling marks
                // the empty card as looked at.
                review.SetCard(0);
                review.Settle(ReviewCell.Card);
            },
        });
    }

    /// <summary>
    /// Picking a card both sets and settles it in one step, so the choice also closes the issue.
    /// </summary>
    private static ReviewChoice CardChoice(ScreenshotReview review, UmaCharacterCardSummary card) => new(
        CardName(card),
        () => {
            review.SetCard(card.CardId);
            review.Settle(ReviewCell.Card);
        },
        new ReviewIcon(ReviewIconKind.Card, card.CardId));

    /// <summary>The same uma is a different uma per region, so the line says which it is.</summary>
    private static string CardName(UmaCharacterCardSummary card) {
        // A card named A, titled B and not global reads "A (B) (JP only)"; an empty title adds
        // nothing.
        var title = card.Title.Length > 0 ? $" ({card.Title})" : "";
        return $"{card.Name}{title}{Region(card.IsGlobal)}";
    }

    private static void AddRating(List<ReviewIssue> issues, ScreenshotReview review, bool everything) {
        var field = review.Match.Rating;
        // Rating follows the card's pattern, but is fixed by typing rather than choosing.
        if (!Raise(field.Quality, review.IsSettled(ReviewCell.Rating), everything)) return;
        issues.Add(new ReviewIssue {
            Kind = ReviewIssueKind.Rating,
            Label = "Rating",
            ReadText = field.ReadText,
            Reading = Text(review.Rating),
            Quality = field.Quality,
            Source = field.Source,
            Enter = typed => Number(typed, value => review.SetRating(value)),
            Confirm = review.Rating > 0 ? () => review.Settle(ReviewCell.Rating) : null,
            Drop = () => {
                // Zero stands for no rating; Text shows it blank and Confirm is withheld for it.
                review.SetRating(0);
                review.Settle(ReviewCell.Rating);
            },
        });
    }

    /// <summary>Each stat is its own cell with its own certainty. Wit is keyed Wisdom.</summary>
    private static void AddStats(List<ReviewIssue> issues, ScreenshotReview review, bool everything) {
        // Stat issues have no ReadText, and Confirm is always offered, even for a zero stat.
        foreach (var cell in review.Match.StatCells) {
            if (!Raise(cell.Quality, review.IsSettled(ReviewCell.Stat(cell.Name)), everything)) continue;
            // Only the label turns Wisdom into Wit; SetStat and Settle still use the cell's own
            // name.
            issues.Add(new ReviewIssue {
                Kind = ReviewIssueKind.Stat,
                Label = cell.Name == "Wisdom" ? "Wit" : cell.Name,
                Reading = Text(review.StatOf(cell.Name)),
                Quality = cell.Quality,
                Source = cell.Source,
                Enter = typed => Number(typed, value => review.SetStat(cell.Name, value)),
                Confirm = () => review.Settle(ReviewCell.Stat(cell.Name)),
            });
        }
    }

    private static void AddGrades(List<ReviewIssue> issues, ScreenshotReview review, bool everything) {
        // Grades are a closed list, so every grade in VeteranBuild.Grades is offered and there is
        // no search.
        foreach (var cell in review.Match.GradeCells) {
            if (!Raise(cell.Quality, review.IsSettled(ReviewCell.Grade(cell.Name)), everything)) continue;
            issues.Add(new ReviewIssue {
                Kind = ReviewIssueKind.Grade,
                Label = cell.Name,
                ReadText = cell.Grade,
                Reading = review.Build.GradeOf(cell.Name),
                Quality = cell.Quality,
                Source = cell.Source,
                Choices = [.. VeteranBuild.Grades.Select(grade => GradeChoice(review, cell.Name, grade))],
                Confirm = () => review.Settle(ReviewCell.Grade(cell.Name)),
            });
        }
    }

    private static ReviewChoice GradeChoice(ScreenshotReview review, string name, string grade) => new(
        grade,
        () => {
            // As with cards, choosing settles at once.
            review.SetGrade(name, grade);
            review.Settle(ReviewCell.Grade(name));
        });

    private static void AddSkills(List<ReviewIssue> issues, ScreenshotReview review,
        IReadOnlyDictionary<int, UmaSkillSummary> skills, bool everything) {
        // Skills keep their own Settled flag rather than a review cell.
        foreach (var skill in review.Skills) {
            if (!Raise(skill.Quality, skill.Settled, everything)) continue;
            // An unknown ChosenId, such as 0, gives null here and blanks both Reading and Choices.
            var resolved = skills.GetValueOrDefault(skill.ChosenId);
            // Choices are the resolved skill's family at the read rarity, ordered by Id. With
            // nothing resolved the list is empty and the user must search.
            issues.Add(new ReviewIssue {
                Kind = ReviewIssueKind.Skill,
                Label = "Skill",
                ReadText = skill.Read.ReadText,
                Reading = resolved?.Name ?? "",
                Quality = skill.Quality,
                Choices = resolved is null ? [] : [
                    .. ScreenshotMatcher.Family(resolved, skill.Read.Rarity, skills)
                        .OrderBy(variant => variant.Id)
                        .Select(variant => SkillChoice(skill, variant)),
                ],
                Source = skill.Read.Source,
                Search = typed => Named(skills.Values, typed).Select(row => SkillChoice(skill, row)).ToArray(),
                Confirm = skill.ChosenId > 0 ? skill.Confirm : null,
                Drop = () => {
                    // Confirming after the drop marks the removed skill as reviewed so it is not
                    // raised again.
                    skill.Drop();
                    skill.Confirm();
                },
            });
        }
    }

    /// <summary>A variant carries its own icon.</summary>
    private static ReviewChoice SkillChoice(ReviewSkill skill, UmaSkillSummary variant) => new(
        variant.Name,
        () => skill.Choose(variant.Id),
        new ReviewIcon(ReviewIconKind.Skill, variant.IconId));

    private static void AddDeck(List<ReviewIssue> issues, ScreenshotReview review,
        IReadOnlyList<UmaSupportCardSummary> supports, bool everything) {
        // There is no settled flag per slot, so a slot is raised whenever its quality is not
        // Confident, unless everything is set.
        foreach (var slot in review.Deck) {
            if (!Raise(slot.Quality, false, everything)) continue;
            var support = supports.FirstOrDefault(support => support.SupportId == slot.SupportId);
            // Slots are zero-based, so slot 0 shows as "Deck slot 1". Confirm is offered only for
            // a resolved slot.
            issues.Add(new ReviewIssue {
                Kind = ReviewIssueKind.DeckSlot,
                Label = $"Deck slot {slot.Slot + 1}",
                ReadText = slot.ReadText,
                Reading = support is null ? "" : SupportName(support),
                Quality = slot.Quality,
                Source = slot.Source,
                Search = typed => Named(supports, typed).Select(row => DeckChoice(review, slot, row)).ToArray(),
                Confirm = slot.Resolved ? review.ConfirmDeck : null,
                Drop = () => SetSlot(review, slot.Slot, 0, 0, false),
            });
        }
    }

    /// <summary>
    /// Only the support changes; the slot's read limit break and borrowed flag are carried over.
    /// </summary>
    private static ReviewChoice DeckChoice(ScreenshotReview review, MatchedDeckCard slot, UmaSupportCardSummary support) => new(
        SupportName(support),
        () => SetSlot(review, slot.Slot, support.SupportId, slot.LimitBreak, slot.Borrowed),
        new ReviewIcon(ReviewIconKind.Support, support.SupportId));

    private static string SupportName(UmaSupportCardSummary support) {
        var title = support.Title.Length > 0 ? $" {support.Title}" : "";
        // A rarity-3 card of type T for character C with title X, JP only, reads "SSR T C X (JP
        // only)".
        return $"{Rarity(support.Rarity)} {support.Type} {support.CharName}{title}{Region(support.IsGlobal)}";
    }

    /// <summary>
    /// Any value but 1 or 2, including 0, shows as SSR.
    /// </summary>
    private static string Rarity(int rarity) => rarity switch {
        1 => "R",
        2 => "SR",
        _ => "SSR",
    };

    private static string Region(bool isGlobal) => isGlobal ? "" : " (JP only)";

    /// <summary>The whole deck, with this slot changed; the other slots keep their resolved values.</summary>
    private static void SetSlot(ScreenshotReview review, int slot, int supportId, int limitBreak, bool borrowed) {
        // Slot numbers must be unique, or ToDictionary throws.
        var bySlot = review.Deck.ToDictionary(card => card.Slot);
        // Rebuilds all DeckSlots entries from index 0. A missing or unresolved slot becomes an
        // empty card, so setting one slot also clears every other slot that was not resolved.
        review.SetDeck([.. Enumerable.Range(0, Veteran.DeckSlots).Select(index => {
            if (index == slot) return new VeteranDeckCard(supportId, limitBreak, borrowed);
            return bySlot.TryGetValue(index, out var row) && row.Resolved
                ? new VeteranDeckCard(row.SupportId, row.LimitBreak, row.Borrowed)
                : new VeteranDeckCard(0, 0, false);
        })]);
    }

    /// <summary>Only once the deck is already read.</summary>
    private static void AddRecord(List<ReviewIssue> issues, ScreenshotReview review, bool everything) {
        // With no deck read the record is never raised, not even with everything set.
        if (review.Match.Deck.Count == 0 || !Raise(review.Match.Record.Quality, review.IsSettled(ReviewCell.Record), everything)) return;
        // Entered as two numbers, for example "12/5" or "12, 5", which become 12 run and 5 won.
        issues.Add(new ReviewIssue {
            Kind = ReviewIssueKind.RaceOutcome,
            Label = "Races run and won",
            ReadText = review.Match.Record.ReadText,
            Reading = $"{review.Record.Starts} run, {review.Record.Wins} won",
            Quality = review.Match.Record.Quality,
            Source = review.Match.Record.Source,
            Enter = typed => Pair(typed, (starts, wins) => review.SetRecord(starts, wins)),
            Confirm = () => review.Settle(ReviewCell.Record),
        });
    }

    /// <summary>Every spark left uncertain, on either block: blue, pink and unique first, then the
    /// whites.</summary>
    private static void AddSparks(List<ReviewIssue> issues, ScreenshotReview review, IReadOnlyList<UmaSpark> sparks, bool everything) {
        foreach (var group in review.SparkGroups) {
            // Settled is passed as false, so a spark is raised on quality alone.
            var block = group.Trainee ? "Trainee" : "Parent";
            foreach (var spark in Sparks(group).Where(spark => Raise(spark.Quality, false, everything))) {
                issues.Add(SparkIssue(review, sparks, spark, block));
            }
        }
    }

    /// <summary>
    /// OfType drops the absent blue, pink or unique spark; the whites always follow.
    /// </summary>
    private static IEnumerable<MatchedSpark> Sparks(MatchedSparkGroup group)
        => new MatchedSpark?[] { group.Blue, group.Pink, group.Unique }.OfType<MatchedSpark>().Concat(group.Whites);

    /// <summary>Stat and aptitude sparks pick from their closed key lists, every spark picks its star
    /// count, and any other spark is found by name.</summary>
    private static ReviewIssue SparkIssue(ScreenshotReview review, IReadOnlyList<UmaSpark> sparks, MatchedSpark spark, string block) {
        // Only Stat and Aptitude map to key lists; any other kind gets none and is searched by
        // name instead.
        IReadOnlyList<string> keys = spark.Kind switch {
            "Stat" => LegacySparks.BlueKeys,
            "Aptitude" => LegacySparks.PinkKeys,
            _ => [],
        };
        // Star choices 1 to MaxStars are always offered, after any keys. Search exists only when
        // there are no keys. Confirm needs a resolved spark with at least one star.
        return new ReviewIssue {
            Kind = ReviewIssueKind.Spark,
            Label = $"{block} {spark.Kind.ToLowerInvariant()} spark",
            ReadText = spark.ReadText,
            Reading = spark.Name.Length > 0 ? $"{spark.Name} {spark.Stars}*" : "",
            Quality = spark.Quality,
            Source = spark.Source,
            Choices = [
                .. keys.Select(key => new ReviewChoice(key, () => review.FixSparkKey(spark, key))),
                .. Enumerable.Range(1, LegacySparks.MaxStars).Select(stars => new ReviewChoice($"{stars}*", () => review.FixSparkStars(spark, stars))),
            ],
            Search = keys.Count > 0 ? null : typed => Named(sparks, typed).Select(entry => new ReviewChoice(
                entry.Name,
                () => review.FixSparkName(spark, entry))).ToArray(),
            Confirm = spark is { Resolved: true, Stars: > 0 } ? () => review.ConfirmSpark(spark) : null,
            Drop = () => review.DropSpark(spark),
        };
    }

    /// <summary>
    /// Matches both ways: a name inside the read text, or the read text inside a name. Extra
    /// characters read around a name still find it. Global cards sort first, then shorter names.
    /// </summary>
    private static IEnumerable<UmaCharacterCardSummary> Closest(IReadOnlyList<UmaCharacterCardSummary> cards, string readText) {
        var query = readText.Trim();
        return query.Length == 0 ? [] : cards
            .Where(card => card.Name.Contains(query, StringComparison.OrdinalIgnoreCase) || query.Contains(card.Name, StringComparison.OrdinalIgnoreCase))
            .OrderByDescending(card => card.IsGlobal).ThenBy(card => card.Name.Length).Take(SearchLimit);
    }

    /// <summary>
    /// Searches the full display line, so a title or "(JP only)" can be typed too.
    /// </summary>
    private static IEnumerable<UmaCharacterCardSummary> Named(IEnumerable<UmaCharacterCardSummary> cards, string typed) {
        var query = typed.Trim();
        return query.Length == 0 ? [] : cards
            .Where(card => CardName(card).Contains(query, StringComparison.OrdinalIgnoreCase))
            .OrderByDescending(card => card.IsGlobal).ThenBy(card => card.Name.Length).Take(SearchLimit);
    }

    private static IEnumerable<UmaSkillSummary> Named(IEnumerable<UmaSkillSummary> skills, string typed)
        => Matching(skills, typed, skill => skill.Name);

    /// <summary>
    /// Global first, then higher rarity, then shorter character name.
    /// </summary>
    private static IEnumerable<UmaSupportCardSummary> Named(IEnumerable<UmaSupportCardSummary> supports, string typed) {
        var query = typed.Trim();
        return query.Length == 0 ? [] : supports
            .Where(support => SupportName(support).Contains(query, StringComparison.OrdinalIgnoreCase))
            .OrderByDescending(support => support.IsGlobal).ThenByDescending(support => support.Rarity).ThenBy(support => support.CharName.Length).Take(SearchLimit);
    }

    private static IEnumerable<UmaSpark> Named(IEnumerable<UmaSpark> sparks, string typed)
        => Matching(sparks, typed, spark => spark.Name);

    /// <summary>
    /// Shared by skills and sparks; the shortest matching name comes first.
    /// </summary>
    private static IEnumerable<T> Matching<T>(IEnumerable<T> rows, string typed, Func<T, string> name) {
        var query = typed.Trim();
        return query.Length == 0 ? [] : rows
            .Where(row => name(row).Contains(query, StringComparison.OrdinalIgnoreCase))
            .OrderBy(row => name(row).Length).Take(SearchLimit);
    }

    /// <summary>
    /// Zero or less shows blank, in line with zero meaning no value.
    /// </summary>
    private static string Text(int value) => value > 0 ? value.ToString() : "";

    private static void Number(string typed, Action<int> set) {
        // Text that is not a number, or a negative number, is ignored without changing anything; 0
        // is accepted.
        if (int.TryParse(typed.Trim(), out var value) && value >= 0) set(value);
    }

    private static void Pair(string typed, Action<int, int> set) {
        // Splits on slash, comma or space and drops empties, so "12 / 5" gives two parts. Anything
        // other than exactly two integers is ignored.
        var parts = typed.Split(['/', ',', ' '], StringSplitOptions.TrimEntries | StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length == 2 && int.TryParse(parts[0], out var first) && int.TryParse(parts[1], out var second)) set(first, second);
    }
}
