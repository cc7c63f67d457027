/*
 * Converts a race plan (name, race-per-turn selections, a flag and an optional card ID) to and
 * from a URL-safe Base64 share code. Encode always writes format v4. Decode reads the first byte
 * and hands the bytes to the v4, v3 or legacy reader, and returns an empty plan for blank, badly
 * encoded, too short or unknown-version input. The two packed readers share ReadSelections, which
 * uses ReadBits, the mirror of WriteBits: both walk bits from the most significant end.
 * TruncateUtf8 keeps names within the byte limit without leaving a partial character.
 */
using System.Buffers.Binary;
using System.Text;

namespace TalriTec.Services;

/// <summary>
/// Race plan share code: packed selected race IDs per turn.
///
/// Turns run from 1 to 72.
///
/// Format v4 (little-endian):
///   0      version (4)
///   1      Trackblazer flag (bit 0)
///   2..5   selected Uma Card ID (0 = none)
///   6      name length in UTF-8 bytes (0..48)
///   name   UTF-8 bytes
///   pack   per selected turn: 13-bit race ID, 7-bit turn
/// </summary>
public static class RacePlanCodec
{
    /// <summary>
    /// Decode picks the reader from the first byte; any value other than these three yields an
    /// empty plan.
    /// </summary>
    private const byte Version = 4;
    private const byte VersionV3 = 3;
    private const byte LegacyVersion = 1;

    private const int MaxNameBytes = 48;
    private const int TurnCount = 72;
    /// <summary>
    /// One byte for the version, one for the flag, four for the card ID and one for the name
    /// length: 1 + 1 + 4 + 1 = 7.
    /// </summary>
    private const int HeaderLength = 7;
    /// <summary>
    /// A 13-bit race ID plus a 7-bit turn gives a 20-bit entry, so race IDs can run from 1 to 8191.
    /// Seven bits hold turns up to 127, which covers all 72.
    /// </summary>
    private const int RaceIdBits = 13;
    private const int TurnBits = 7;
    private const int EntryBits = RaceIdBits + TurnBits;
    private const int MaxRaceId = (1 << RaceIdBits) - 1;

    /// <summary>
    /// Legacy codes have a fixed size: 50 header and name bytes, then 72 two-byte race IDs, for 194
    /// bytes in all.
    /// </summary>
    private const int LegacyGridStart = 50;
    private const int LegacyByteLength = LegacyGridStart + TurnCount * 2;

    private static readonly Encoding Utf8 = new UTF8Encoding(encoderShouldEmitUTF8Identifier: false);

    /// <summary>
    /// Only selections with a turn from 1 to 72 and a race ID from 1 to MaxRaceId are written.
    /// Others are dropped without error, and duplicates are kept.
    /// </summary>
    public static string Encode(string name, IEnumerable<(long RaceId, int Turn)> selections,
        bool trackblazer = true, int? umaCardId = null)
    {
        var nameBytes = TruncateUtf8(name ?? "", MaxNameBytes);
        var selected = selections
            .Where(selection => selection.Turn is >= 1 and <= TurnCount &&
                                selection.RaceId is >= 1 and <= MaxRaceId)
            .ToList();
        // Entries are packed without byte alignment and the total is rounded up to whole bytes.
        // For example, 3 selections take 60 bits, and (60 + 7) / 8 gives 8 bytes.
        var packedBits = selected.Count * EntryBits;
        var packedLength = (packedBits + 7) / 8;
        var payload = new byte[HeaderLength + nameBytes.Length + packedLength];

        payload[0] = Version;
        payload[1] = trackblazer ? (byte)1 : (byte)0;
        // A null or negative card ID is written as 0, which the v4 reader turns back into null.
        BinaryPrimitives.WriteUInt32LittleEndian(payload.AsSpan(2), (uint)Math.Max(0, umaCardId ?? 0));
        payload[6] = (byte)nameBytes.Length;
        nameBytes.CopyTo(payload.AsSpan(HeaderLength));

        // The new array starts zeroed, so WriteBits only has to set the one bits.
        var target = payload.AsSpan(HeaderLength + nameBytes.Length);
        var bitPosition = 0;
        foreach (var (raceId, turn) in selected)
        {
            // The race ID fills the high bits and the turn the low 7 bits. For example, race 100
            // on turn 5 packs as 100 << 7 | 5 = 12805.
            var value = (raceId << TurnBits) | (uint)turn;
            WriteBits(target, bitPosition, value, EntryBits);
            bitPosition += EntryBits;
        }

        return ToBase64Url(payload);
    }

    public static RacePlan Decode(string code)
    {
        if (string.IsNullOrWhiteSpace(code)) return new RacePlan("", []);
        byte[] buffer;
        try { buffer = FromBase64Url(code); }
        catch (FormatException) { return new RacePlan("", []); }

        if (buffer.Length < 2) return new RacePlan("", []);
        return buffer[0] switch
        {
            Version => DecodePackedV4(buffer),
            VersionV3 => DecodePackedV3(buffer),
            LegacyVersion => DecodeLegacy(buffer),
            _ => new RacePlan("", [])
        };
    }

    private static RacePlan DecodePackedV4(byte[] buffer)
    {
        if (buffer.Length < HeaderLength) return new RacePlan("", []);
        var trackblazer = (buffer[1] & 1) != 0;
        var umaCardId = BinaryPrimitives.ReadUInt32LittleEndian(buffer.AsSpan(2));
        // The length byte is capped at 48. If it claims more, the leftover name bytes are read as
        // packed entries, where ReadSelections filters out invalid values.
        var nameLength = Math.Min(buffer[6], (byte)MaxNameBytes);
        if (buffer.Length < HeaderLength + nameLength) return new RacePlan("", []);
        var name = Utf8.GetString(buffer, HeaderLength, nameLength);
        return new RacePlan(name, ReadSelections(buffer.AsSpan(HeaderLength + nameLength)))
        {
            Trackblazer = trackblazer,
            UmaCardId = umaCardId == 0 ? null : (int)umaCardId
        };
    }

    /// <summary>
    /// Reads the v3 layout: version, name length, name, then packed entries. It has no flag or card
    /// ID, so those keep the RacePlan defaults.
    /// </summary>
    private static RacePlan DecodePackedV3(byte[] buffer)
    {
        var nameLength = Math.Min(buffer[1], (byte)MaxNameBytes);
        if (buffer.Length < 2 + nameLength) return new RacePlan("", []);
        var name = Utf8.GetString(buffer, 2, nameLength);
        return new RacePlan(name, ReadSelections(buffer.AsSpan(2 + nameLength)));
    }

    private static List<(long RaceId, int Turn)> ReadSelections(ReadOnlySpan<byte> packed)
    {
        // Trailing bits that do not make a whole 20-bit entry are treated as padding. For example,
        // 8 bytes give 64 bits, which is 3 entries plus 4 spare bits.
        var entryCount = packed.Length * 8 / EntryBits;
        var selections = new List<(long RaceId, int Turn)>();
        for (var index = 0; index < entryCount; index++)
        {
            var value = ReadBits(packed, index * EntryBits, EntryBits);
            var raceId = value >> TurnBits;
            var turn = (int)(value & ((1 << TurnBits) - 1));
            // Entries with race ID 0 or a turn outside 1 to 72 are skipped rather than failing the
            // decode.
            if (raceId != 0 && turn is >= 1 and <= TurnCount) selections.Add((raceId, turn));
        }
        return selections;
    }

    /// <summary>
    /// Reads the legacy layout: the name length is at byte 1 and the name at byte 2, then one
    /// 16-bit race ID per turn from byte 50. A zero ID means no race on that turn.
    /// </summary>
    private static RacePlan DecodeLegacy(byte[] buffer)
    {
        // Any length other than exactly 194 bytes is rejected.
        if (buffer.Length != LegacyByteLength) return new RacePlan("", []);
        var nameLength = Math.Min(buffer[1], (byte)MaxNameBytes);
        var name = Utf8.GetString(buffer, 2, nameLength);
        var selections = new List<(long RaceId, int Turn)>();
        for (var turn = 1; turn <= TurnCount; turn++)
        {
            var raceId = BinaryPrimitives.ReadUInt16LittleEndian(buffer.AsSpan(LegacyGridStart + (turn - 1) * 2));
            if (raceId != 0) selections.Add((raceId, turn));
        }
        return new RacePlan(name, selections);
    }

    /// <summary>
    /// Writes the low count bits of value starting at bitPosition, highest bit first. It only ORs
    /// in ones, so the target bits must start at zero.
    /// </summary>
    private static void WriteBits(Span<byte> target, int bitPosition, long value, int count)
    {
        for (var shift = count - 1; shift >= 0; shift--)
        {
            if (((value >> shift) & 1) != 0)
                target[bitPosition / 8] |= (byte)(0x80 >> (bitPosition % 8));
            bitPosition++;
        }
    }

    private static long ReadBits(ReadOnlySpan<byte> source, int bitPosition, int count)
    {
        long value = 0;
        for (var index = 0; index < count; index++)
        {
            value <<= 1;
            if ((source[bitPosition / 8] & (0x80 >> (bitPosition % 8))) != 0)
                value |= 1;
            bitPosition++;
        }
        return value;
    }

    /// <summary>
    /// If the bytes are too long, the cut point steps back past UTF-8 continuation bytes (10xxxxxx)
    /// so that a multi-byte character is dropped whole. For example, 47 ASCII bytes followed by a
    /// 3-byte character gives 50 bytes; byte 48 is a continuation byte, so the result is 47 bytes.
    /// </summary>
    private static byte[] TruncateUtf8(string text, int maxBytes)
    {
        var bytes = Utf8.GetBytes(text);
        if (bytes.Length <= maxBytes) return bytes;
        var index = maxBytes;
        while (index > 0 && (bytes[index] & 0xC0) == 0x80) index--;
        return bytes[..index];
    }

    /// <summary>
    /// Standard Base64 with the padding removed and '+' and '/' swapped for '-' and '_', so the
    /// code can go in a URL.
    /// </summary>
    private static string ToBase64Url(byte[] buffer)
        => Convert.ToBase64String(buffer).TrimEnd('=').Replace('+', '-').Replace('/', '_');

    private static byte[] FromBase64Url(string code)
    {
        var text = code.Replace('-', '+').Replace('_', '/');
        // Padding is restored from the length. A remainder of 1 cannot come from real Base64 and
        // throws, which Decode turns into an empty plan.
        text = (text.Length % 4) switch
        {
            2 => text + "==",
            3 => text + "=",
            0 => text,
            _ => throw new FormatException("Invalid Base64Url length.")
        };
        return Convert.FromBase64String(text);
    }
}
