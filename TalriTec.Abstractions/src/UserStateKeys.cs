/*
 * Holds the string keys for stored user state, split into a synced set and a local-only set.
 * IsSynced answers through an ordinal hash set built from the Synced list, so case must match
 * exactly.
 */
namespace TalriTec.Abstractions;

/// <summary>
/// Canonical names for every UserData entry TalriTec persists.
/// </summary>
public static class UserStateKeys
{
    // ---- synced-eligible ----
    public const string Decks = "uma.decks";
    public const string CareerRacePlans = "uma.raceplans.career";
    public const string TrackblazerRacePlans = "uma.raceplans.trackblazer";
    public const string SupportRosters = "uma.rosters.v2.supports";
    public const string SelectedSupportRoster = "uma.rosters.v2.supports.selected";
    public const string UmaRosters = "uma.rosters.v2.umas";
    public const string SelectedUmaRoster = "uma.rosters.v2.umas.selected";
    public const string Veterans = "uma.veterans";
    public const string LegacyVeterans = "uma.legacy.umas";

    // ---- local-only ----
    public const string CurrentDeck = "uma.deck.current";
    public const string CurrentDeckNotes = "uma.deck.current.notes";
    public const string CurrentCareerRacePlan = "uma.raceplan.current.career";
    public const string CurrentTrackblazerRacePlan = "uma.raceplan.current.trackblazer";
    public const string StarEventProgress = "uma.aim-for-stars";

    /// <summary>Set once the one-time browser-storage import has run.</summary>
    public const string BrowserImportMarker = "uma.imported-from-browser";

    /// <summary>Whether a key belongs to the synced set; everything else is always local.</summary>
    public static bool IsSynced(string key) => SyncedLookup.Contains(key);

    /// <summary>
    /// Only keys listed here count as synced. A constant declared above but left out of this list
    /// stays local-only.
    /// </summary>
    public static readonly IReadOnlyList<string> Synced =
    [
        Decks, CareerRacePlans, TrackblazerRacePlans,
        SupportRosters, SelectedSupportRoster, UmaRosters, SelectedUmaRoster,
        Veterans, LegacyVeterans
    ];

    /// <summary>
    /// Must stay declared after Synced: static initializers run in textual order, and Synced would
    /// otherwise still be null when this set is built.
    /// </summary>
    private static readonly HashSet<string> SyncedLookup = new(Synced, StringComparer.Ordinal);
}
