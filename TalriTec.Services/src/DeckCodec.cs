using System.Globalization;
using TalriTec.Abstractions;
using TalriTec.Common.Models;

namespace TalriTec.Services;

/// <summary>A decoded deck code: its slots in order.</summary>
public record DecodedDeck(IReadOnlyList<DeckSlotEntry> Slots);

/// <summary>
/// Deck share code, a URL-safe line of slots joined by '-'. A slot is an optional 'b' (borrow),
/// an optional 't' plus the flex type's number, then its options as "supportId" 'x' "limitBreak"
/// joined by '.'; for example "30028x4.20003x3-b10001x4-t2".
/// </summary>
public static class DeckCodec
{
    public static string Encode(IEnumerable<DeckSlotEntry> slots) =>
        string.Join("-", slots.Select(slot =>
            (slot.IsBorrow ? "b" : "")
            + (slot.Flex == DeckSlotFlex.OfType && slot.FlexType is { } type ? "t" + (int)type : "")
            + string.Join(".", slot.Options.Select(option => $"{option.SupportId}x{option.LimitBreak}"))));

    /// <summary>
    /// Every part is a slot in its position, an empty part an empty slot; unreadable options are
    /// skipped. A blank code gives no slots.
    /// </summary>
    public static DecodedDeck Decode(string? code)
    {
        var slots = new List<DeckSlotEntry>();
        if (string.IsNullOrWhiteSpace(code)) return new DecodedDeck(slots);
        foreach (var token in code.Trim().Split('-'))
        {
            var rest = token;
            var borrow = rest.StartsWith('b');
            if (borrow) rest = rest[1..];
            SupportCardType? flexType = null;
            if (rest.Length > 1 && rest[0] == 't' && char.IsAsciiDigit(rest[1]))
            {
                flexType = (SupportCardType)(rest[1] - '0');
                rest = rest[2..];
            }
            var options = new List<DeckCardEntry>();
            foreach (var option in rest.Split('.', StringSplitOptions.RemoveEmptyEntries))
            {
                var parts = option.Split('x');
                if (parts.Length == 2
                    && int.TryParse(parts[0], NumberStyles.None, CultureInfo.InvariantCulture, out var supportId)
                    && int.TryParse(parts[1], NumberStyles.None, CultureInfo.InvariantCulture, out var limitBreak))
                    options.Add(new DeckCardEntry(supportId, Math.Clamp(limitBreak, 0, 4)));
            }
            slots.Add(new DeckSlotEntry(options, borrow, flexType is null ? DeckSlotFlex.None : DeckSlotFlex.OfType, flexType));
        }
        return new DecodedDeck(slots);
    }
}
