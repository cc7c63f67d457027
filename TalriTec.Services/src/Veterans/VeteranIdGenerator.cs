using System.Security.Cryptography;

namespace TalriTec.Services.Veterans;

/// <summary>
/// Veteran ids: 8 characters of crockford base32, randomly generated with
/// cryptographically secure entropy. Crockford's alphabet drops I, L, O and U
/// so the id can be read and said aloud without ambiguity.
/// </summary>
public static class VeteranIdGenerator
{
    private const string Alphabet = "0123456789ABCDEFGHJKMNPQRSTVWXYZ";

    public const int Length = 8;

    /// <summary>Generates a fresh id.</summary>
    public static string Next()
    {
        char[] chars = new char[Length];
        byte[] bytes = RandomNumberGenerator.GetBytes(Length);
        for (int i = 0; i < Length; i++)
        {
            // 256 byte values divide evenly by 32, so each character is uniform: 8 byte values map
            // to each symbol, giving 32^8 possible ids.
            chars[i] = Alphabet[bytes[i] % Alphabet.Length];
        }

        return new string(chars);
    }
}
