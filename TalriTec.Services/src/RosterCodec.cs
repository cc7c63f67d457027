/*
 * Packs a roster name and its support card entries into a URL-safe Base64 code and unpacks it
 * again. The bytes are a version byte, a name-length byte, the name, a 16-bit entry count, then 5
 * bytes per entry: a 32-bit support ID and a limit-break byte clamped to 0 to 4. Decode returns
 * null for blank, badly encoded or wrong-version input.
 */
using System.Buffers.Binary;
using System.Text;
using TalriTec.Abstractions;

namespace TalriTec.Services;

/// <summary>Shareable roster code: name plus support card IDs only. No trainer data.</summary>
public static class RosterCodec
{
    private const byte Version = 1;
    private const int MaxNameBytes = 255;
    private const int EntryBytes = 5;

    public static string Encode(string name, IReadOnlyList<RosterEntry> entries)
    {
        var nameBytes = Encoding.UTF8.GetBytes(name ?? string.Empty);
        if (nameBytes.Length > MaxNameBytes)
            nameBytes = nameBytes[..MaxNameBytes];

        // The size is one version byte, one length byte, the name, two count bytes and five bytes
        // per entry. For example, a 4-byte name with 3 entries needs 1 + 1 + 4 + 2 + 15 = 23
        // bytes.
        var buffer = new byte[1 + 1 + nameBytes.Length + 2 + entries.Count * EntryBytes];
        buffer[0] = Version;
        buffer[1] = (byte)nameBytes.Length;
        nameBytes.CopyTo(buffer, 2);
        var offset = 2 + nameBytes.Length;

        BinaryPrimitives.WriteUInt16LittleEndian(buffer.AsSpan(offset), (ushort)entries.Count);
        offset += 2;
        foreach (var entry in entries)
        {
            BinaryPrimitives.WriteInt32LittleEndian(buffer.AsSpan(offset), entry.SupportId);
            buffer[offset + 4] = (byte)Math.Clamp(entry.LimitBreak, 0, 4);
            offset += EntryBytes;
        }
        return ToBase64Url(buffer);
    }

    public static SharedRoster? Decode(string code)
    {
        if (string.IsNullOrWhiteSpace(code)) return null;
        byte[] buffer;
        try { buffer = FromBase64Url(code.Trim()); }
        catch (FormatException) { return null; }

        if (buffer.Length < 2 || buffer[0] != Version) return null;

        var nameLength = buffer[1];
        var offset = 2 + nameLength;
        // Checks that both the name and the two count bytes fit before reading either.
        if (offset + 2 > buffer.Length) return null;
        var name = Encoding.UTF8.GetString(buffer, 2, nameLength);

        var count = BinaryPrimitives.ReadUInt16LittleEndian(buffer.AsSpan(offset));
        offset += 2;

        var entries = new List<RosterEntry>(count);
        // The loop stops at the stored count or when the bytes run out, whichever comes first, so
        // a cut-short code returns fewer entries instead of failing.
        for (var i = 0; i < count && offset + EntryBytes <= buffer.Length; i++, offset += EntryBytes)
        {
            var supportId = BinaryPrimitives.ReadInt32LittleEndian(buffer.AsSpan(offset));
            var limitBreak = Math.Clamp((int)buffer[offset + 4], 0, 4);
            entries.Add(new RosterEntry(supportId, limitBreak));
        }
        return new SharedRoster(name, entries);
    }

    private static string ToBase64Url(byte[] buffer)
        => Convert.ToBase64String(buffer).TrimEnd('=').Replace('+', '-').Replace('/', '_');

    private static byte[] FromBase64Url(string code)
    {
        var text = code.Replace('-', '+').Replace('_', '/');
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
