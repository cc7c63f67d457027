using TalriTec.Common.Models;

namespace TalriTec.Services.Training;

public sealed class TrainingSimState
{
    public GrowthRates Growth { get; set; } = GrowthRates.Zero;
    public const int Capacity = 6;
    /// <summary>
    /// Mood is a plain level passed straight to the tile calculator; this state does not clamp it,
    /// so any range is enforced there.
    /// </summary>
    public int MoodLevel { get; set; } = 2;

    public List<RosterCard> Roster { get; } = [];
    public FacilityLevels Levels { get; } = new();

    public TrainingScenario Scenario { get; set; }

    public UmaCharacterCardSummary? SelectedUma { get; set; }

    /// <summary>
    /// Which facility the Urarawaka Happy Meek sits on, if any (only one at a
    /// time). Only meaningful in the URA scenario.
    /// </summary>
    public TrainingType? HappyMeekPlacement { get; set; }

    public bool HappyMeekAvailable => Scenario == TrainingScenario.Ura;

    public void PlaceHappyMeek(TrainingType? facility) => HappyMeekPlacement = facility;

    public bool AoharuAvailable => Scenario == TrainingScenario.Aoharu;

    /// <summary>
    /// Which Daytona Gear Megaphone the Uma carries, if any (only one grips her hand). MANT only.
    /// </summary>
    public MantMegaphone? MantMegaphone { get; set; }

    /// <summary>Which Daytona Gear Ankle Weights the Uma wears, if any (only one keeps it in place).</summary>
    public MantAnkleWeights? MantAnkleWeights { get; set; }

    public bool MantAvailable => Scenario == TrainingScenario.Mant;

    /// <summary>Worn Daytona Gear for a training, or none outside a MANT run.</summary>
    public MantTileState MantFor(TrainingType facility)
        => MantAvailable ? new MantTileState(MantMegaphone ?? default, MantAnkleWeights ?? default) : MantTileState.None;

    public bool GrandLiveAvailable => Scenario == TrainingScenario.GrandLive;

    /// <summary>
    /// The summed live bonus, or none outside a GLA run.
    /// </summary>
    public GrandLiveTileState GrandLiveTotals
        => GrandLiveAvailable ? GrandLiveSongs.Totals(ActiveSongIds) : GrandLiveTileState.None;

    /// <summary>
    /// The songs the player has marked as performed in this scenario.
    /// </summary>
    public HashSet<int> ActiveSongIds { get; } = [];

    public bool IsSongActive(int songId) => ActiveSongIds.Contains(songId);

    public void ToggleSong(int songId)
    {
        // HashSet.Add returns false when the id is already present, so a second toggle removes it;
        // one lookup decides both directions.
        if (!ActiveSongIds.Add(songId))
            ActiveSongIds.Remove(songId);
    }

    /// <summary>
    /// The NPC spirits a given facility holds, in placement order.
    /// </summary>
    public IEnumerable<AoharuNpc> AoharuNpcsOn(TrainingType facility) =>
        AoharuNpcs.Where(npc => npc.Facility == facility);

    public void AddAoharuNpc(TrainingType facility)
    {
        AoharuNpcs.Add(new AoharuNpc { Facility = facility });
    }

    /// <summary>
    /// The NPC is mutated in place, so it keeps its position in AoharuNpcs and therefore its
    /// placement order among spirits.
    /// </summary>
    public void MoveAoharuNpc(AoharuNpc npc, TrainingType facility)
    {
        npc.Facility = facility;
    }

    public void RemoveAoharuNpc(AoharuNpc npc)
    {
        AoharuNpcs.Remove(npc);
    }

    public bool IsFull => Roster.Count >= Capacity;

    /// <summary>
    /// True when any card or NPC has been placed on a facility.
    /// </summary>
    public bool AnyPlaced =>
        Roster.Any(card => card.Placement is not null)
        || HappyMeekPlacement is not null
        || AoharuNpcs.Count > 0;

    /// <summary>
    /// Clears every placement — roster cards back to the pool, Happy Meek and
    /// Aoharu spirits off their tiles — keeping the roster itself.
    /// </summary>
    public void ClearPlacements()
    {
        // Only the placement is cleared; limit break, bond and spirit settings on each roster card
        // stay as they were.
        foreach (var card in Roster)
            card.Placement = null;

        HappyMeekPlacement = null;
        // Aoharu NPCs exist only as placed spirits, so clearing placements removes them entirely
        // rather than unplacing them.
        AoharuNpcs.Clear();
    }

    public List<AoharuNpc> AoharuNpcs { get; } = new List<AoharuNpc>();

    public bool Contains(int supportId) => Roster.Any(card => card.Card.SupportId == supportId);

    public RosterCard? Find(int supportId) => Roster.FirstOrDefault(card => card.Card.SupportId == supportId);

    /// <summary>
    /// Every roster card placed on the given facility, in roster order.
    /// </summary>
    public IEnumerable<RosterCard> PlacedOn(TrainingType facility) =>
        Roster.Where(card => card.Placement == facility);

    public IReadOnlyCollection<int> SelectedSupportIds => Roster.Select(card => card.Card.SupportId).ToList();

    public IReadOnlyCollection<int> UsedCharIds => Roster.Select(card => card.Card.CharId).ToList();

    public void Add(UmaSupportCard card, int limitBreak = 4)
    {
        // A roster holds at most Capacity cards, no support id twice and no two cards of the same
        // character; a rejected add is silently ignored.
        if (IsFull || Contains(card.SupportId) || Roster.Any(existing => existing.Card.CharId == card.CharId))
            return;

        Roster.Add(new RosterCard { Card = card, LimitBreak = limitBreak });
    }

    public void Remove(int supportId) => Roster.RemoveAll(card => card.Card.SupportId == supportId);

    /// <summary>
    /// Passing null returns the card to the pool; an unknown support id is a no-op.
    /// </summary>
    public void Place(int supportId, TrainingType? facility)
    {
        var card = Find(supportId);
        if (card is not null)
            card.Placement = facility;
    }

    /// <summary>True when this card gives a rainbow bonus on the given facility — max bond on its own specialty.</summary>
    public static bool Rainbow(RosterCard card, TrainingType facility) =>
        card.MaxBond && FriendshipApplies(card.Card.Type, facility);

    /// <summary>
    /// Whether a card type's training bonuses carry when placed on a facility: a specialty's own type only applies on its
    /// matching facility, every other type applies anywhere. Unset specialties are treated as applying anywhere.
    /// </summary>
    private static bool FriendshipApplies(SupportCardType type, TrainingType facility) =>
        TrainingSpecialty.Facility(type) is { } specialty ? specialty == facility : true;

    /// <summary>
    /// The supports on a facility, in the shape the per-tile calculator wants.
    /// </summary>
    public IReadOnlyList<TileSupport> SupportsFor(TrainingType facility) =>
        PlacedOn(facility)
            .Select(card => new TileSupport(card.Card, card.LimitBreak, Rainbow(card, facility)))
            .ToList();

    /// <summary>
    /// Every spirit on a facility, across cards and NPCs — the input for
    /// Aoharu's burning gauge.
    /// </summary>
    public AoharuTileState AoharuFor(TrainingType facility)
    {
        if (!AoharuAvailable)
            return AoharuTileState.None;

        var cards = PlacedOn(facility).ToList();
        var npcs = AoharuNpcsOn(facility).ToList();

        // The first count uses >=, so a Burst or Extreme spirit is also counted as a Flame
        // one; e.g. one Flame card and one Extreme NPC give 2 there and 1 in the Extreme slot.
        return new AoharuTileState(
            cards.Count(card => card.Spirit >= AoharuSpirit.Flame)
                + npcs.Count(npc => npc.Spirit >= AoharuSpirit.Flame),
            0,
            cards.Count(card => card.Spirit == AoharuSpirit.Burst)
                + npcs.Count(npc => npc.Spirit == AoharuSpirit.Burst),
            cards.Count(card => card.Spirit == AoharuSpirit.Extreme)
                + npcs.Count(npc => npc.Spirit == AoharuSpirit.Extreme));
    }

    /// <summary>
    /// The NPC supports standing on a facility, or null when there are none.
    /// </summary>
    public IReadOnlyList<TrainingNpc>? NpcsFor(TrainingType facility)
    {
        var npcs = new List<TrainingNpc>();

        // A stored placement is ignored outside URA, so switching scenario hides Happy Meek
        // without clearing it.
        if (HappyMeekAvailable && HappyMeekPlacement == facility)
            npcs.Add(TrainingNpcs.HappyMeek);

        if (AoharuAvailable)
            npcs.AddRange(AoharuNpcsOn(facility).Select(_ => TrainingNpcs.Generic));

        // Null rather than an empty list signals "no NPCs" to the calculator.
        return npcs.Count > 0 ? npcs : null;
    }

    /// <summary>
    /// Each call rebuilds supports, NPCs and scenario state from the current placements, so results
    /// reflect edits without any cache.
    /// </summary>
    public TrainingBreakdown BreakdownFor(TrainingType facility) =>
        TrainingTileCalculator.ComputeBreakdown(
            Scenario, facility, Levels.For(facility), MoodLevel, Growth, SupportsFor(facility), NpcsFor(facility),
            AoharuFor(facility), MantFor(facility), GrandLiveTotals);

    public TrainingGains GainsFor(TrainingType facility) => BreakdownFor(facility).Total;
}
