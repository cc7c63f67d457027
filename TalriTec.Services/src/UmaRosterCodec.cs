/*
 * Packs a roster name and its card entries into a compact little-endian byte layout and renders it
 * as URL-safe Base64 without padding, and Decode reverses this. The layout is a version byte, a
 * name-length byte, the UTF-8 name, a 16-bit entry count, then five bytes per entry holding a
 * 32-bit card id and a star byte. Stars are clamped to 1–5 both when writing and when reading.
 * Decode returns null instead of throwing on blank, malformed or wrong-version input, or when the
 * header is cut short.
 */
using System.Buffers.Binary;
using System.Text;
using TalriTec.Abstractions;

namespace TalriTec.Services;

/// <summary>
/// Shares a roster through a short text code.
/// </summary>
public static class UmaRosterCodec
{
    // Bumps the byte layout whenever the fields change.
    private const byte Version = 17;
    private const int MaxNameBytes = 255;

    private const int EntryBytes = sizeof(int) + sizeof(byte); // card id + relationship stars
    private const int MinStars = 1;
    private const int MaxStars = 5;

    public static string Encode(string name, IReadOnlyList<UmaRosterEntry> entries)
    {
        var nameBytes = Encoding.UTF8.GetBytes(name ?? string.Empty);
        if (nameBytes.Length > MaxNameBytes)
        {
            // The name length must fit the single length byte that follows the version.
            nameBytes = nameBytes[..MaxNameBytes];
        }

        // For example, the name "Ace" (3 bytes) with 2 entries needs 2 + 3 + 2 + 2×5 = 17 bytes.
        var buffer = new byte[2 + nameBytes.Length + sizeof(ushort) + (entries.Count * EntryBytes)];

        // [version][name length]
        buffer[0] = Version;
        buffer[1] = (byte)nameBytes.Length;
        nameBytes.CopyTo(buffer, 2);

        var offset = 2 + nameBytes.Length;
        BinaryPrimitives.WriteUInt16LittleEndian(buffer.AsSpan(offset), (ushort)entries.Count);
        offset += sizeof(ushort);

        foreach (var entry in entries)
        {
            BinaryPrimitives.WriteInt32LittleEndian(buffer.AsSpan(offset), entry.CardId);
            buffer[offset + sizeof(int)] = (byte)Math.Clamp(entry.Stars, MinStars, MaxStars);
            offset += EntryBytes;
        }

        return ToBase64Url(buffer);
    }

    public static SharedUmaRoster? Decode(string code)
    {
        if (string.IsNullOrWhiteSpace(code))
        {
            return null;
        }

        byte[] buffer;
        try
        {
            buffer = FromBase64Url(code.Trim());
        }
        catch (FormatException)
        {
            return null;
        }

        if (buffer.Length < 2 || buffer[0] != Version)
        {
            return null;
        }

        var nameLength = buffer[1];
        var offset = 2 + nameLength;
        // The name and the count field must both fit before either is read. A name-length byte
        // that claims more bytes than the code holds makes Decode return null.
        if (offset + sizeof(ushort) > buffer.Length)
        {
            return null;
        }

        var name = Encoding.UTF8.GetString(buffer, 2, nameLength);
        var count = BinaryPrimitives.ReadUInt16LittleEndian(buffer.AsSpan(offset));
        offset += sizeof(ushort);

        var entries = new List<UmaRosterEntry>(count);
        // Reading stops when the buffer runs out, so a code cut off inside the entries yields
        // fewer entries than its count field states, not null.
        for (var index = 0; index < count && offset + EntryBytes <= buffer.Length; index++, offset += EntryBytes)
        {
            var cardId = BinaryPrimitives.ReadInt32LittleEndian(buffer.AsSpan(offset));
            var stars = Math.Clamp((int)buffer[offset + sizeof(int)], MinStars, MaxStars);
            entries.Add(new UmaRosterEntry(cardId, stars));
        }

        return new SharedUmaRoster(name, entries);
    }

    /// <summary>URL-safe Base64 without the usual padding, so the code survives a paste into a link.</summary>
    private static string ToBase64Url(byte[] buffer) =>
        Convert.ToBase64String(buffer).TrimEnd('=').Replace('+', '-').Replace('/', '_');

    private static byte[] FromBase64Url(string code)
    {
        var base64 = code.Replace('-', '+').Replace('_', '/');
        // Stripped padding leaves a remainder of 0, 2 or 3. A remainder of 1 throws a
        // FormatException, which Decode turns into null.
        base64 = (base64.Length % 4) switch
        {
            2 => base64 + "==",
            3 => base64 + "=",
            0 => base64,
            _ => throw new FormatException("Invalid Base64Url length.")
        };

        return Convert.FromBase64String(base64);
    }
}
