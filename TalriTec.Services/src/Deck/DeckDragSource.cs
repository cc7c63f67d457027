namespace TalriTec.Services.Deck;

/// <summary>
/// Identifies where an active drag started from.
/// </summary>
/// <param name="Origin">Where the drag started.</param>
/// <param name="SupportId">The id of the card being dragged.</param>
/// <param name="SlotIndex">The deck slot the drag started from, or -1.</param>
/// <param name="SourceIsSplit">Whether the drag started from the split deck.</param>
public record DeckDragSource(
    DeckDragOrigin Origin,
    int SupportId,
    int SlotIndex = -1,
    bool SourceIsSplit = false);
