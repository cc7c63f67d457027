namespace TalriTec.Abstractions;

/// <summary>How a deck entry's support flexes.</summary>
public enum DeckSlotFlex
{
    None,
    /// <summary>
    /// Marks an entry whose support may flex within its type rather than being fixed.
    /// </summary>
    OfType,
}

/// <summary>Outcome of a write against <see cref="IDeckStorage"/>.</summary>
public enum DeckWriteResult
{
    /// <summary>Written.</summary>
    Written,
    /// <summary>Nothing to persist.</summary>
    NoOp,
    /// <summary>Refused.</summary>
    Refused,
}

/// <summary>Reads and writes the saved decks and the current deck.</summary>
public interface IDeckStorage
{
    /// <summary>The in-progress build, or an empty list if none.</summary>
    Task<IReadOnlyList<DeckSlotEntry>> GetCurrentAsync();

    /// <summary>
    /// The in-progress build is kept under a local-only key and is never synced.
    /// </summary>
    Task SaveCurrentAsync(IReadOnlyList<DeckSlotEntry> deck);

    /// <summary>Freeform card notes for the current build; <c>""</c> when none.</summary>
    Task<string> GetCurrentNotesAsync();

    Task SaveCurrentNotesAsync(string notes);

    Task<IReadOnlyList<SavedDeck>> ListAsync();

    /// <summary>Saves a named deck with optional notes.</summary>
    Task<DeckWriteResult> SaveAsync(string name, IReadOnlyList<DeckSlotEntry> deck, string? notes = null);

    /// <summary>
    /// Returns a DeckWriteResult, so callers can tell a deletion that changed nothing from one that
    /// was refused.
    /// </summary>
    Task<DeckWriteResult> DeleteAsync(string name);
}
