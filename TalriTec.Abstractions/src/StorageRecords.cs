namespace TalriTec.Abstractions;

/// <summary>A named race plan and its share code.</summary>
public record SavedRacePlan(string Name, string Code);

/// <summary>The Aim-for-Stars snapshot: the card ids scouted so far.</summary>
public record StarEventProgress(IReadOnlyList<int> Scouted);

/// <summary>A saved support roster: the owned supports with their limit breaks.</summary>
public record StoredRoster(string Id, string Name, IReadOnlyList<DeckCardEntry> Entries);

/// <summary>The old single support roster.</summary>
public record LegacyRosterData(IReadOnlyList<DeckCardEntry> Entries);

/// <summary>A saved uma roster: owned character cards with their stars.</summary>
public record StoredUmaRoster(string Id, string Name, IReadOnlyDictionary<int, int> Stars);

/// <summary>The old single uma roster.</summary>
public record LegacyUmaRosterData(IReadOnlyDictionary<int, int> Stars);
