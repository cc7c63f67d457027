/*
 * Packs the simulator settings into ten bytes: a version, the scenario, the facility level, the
 * shifted mood, a flags byte and five growth rates. It renders them as URL-safe Base64 with the
 * padding stripped. Decode reverses this, and returns the default config for blank, malformed or
 * short input.
 */
namespace TalriTec.Services.Training;

/// <summary>Opaque token the simulator's code field round-trips: scenario, facility level, mood, two flags and growth.</summary>
public static class CompareSimCodec
{
    private const byte Version = 1;
    private const int PayloadLength = 10;

    public static string Encode(TrainingSimConfig config)
    {
        // Mood moves from -2..2 to 0..4, so -1 is stored as 1. Bit 0 of the flags byte is Rainbow
        // and bit 1 is ShowOffTrainings. Growth rates are clamped to 0..255.
        var payload = new[]
        {
            Version,
            (byte)config.Scenario,
            (byte)Math.Clamp(config.FacilityLevel, 1, 5),
            (byte)Math.Clamp(config.MoodLevel + 2, 0, 4),
            (byte)((config.Rainbow ? 1 : 0) | (config.ShowOffTrainings ? 2 : 0)),
            ClampByte(config.Growth.Speed),
            ClampByte(config.Growth.Stamina),
            ClampByte(config.Growth.Power),
            ClampByte(config.Growth.Guts),
            ClampByte(config.Growth.Wit)
        };
        // Ten bytes encode to 16 Base64 characters ending in "=="; trimming the padding leaves 14.
        return Convert.ToBase64String(payload).TrimEnd('=').Replace('+', '-').Replace('/', '_');
    }

    public static TrainingSimConfig Decode(string code)
    {
        if (string.IsNullOrWhiteSpace(code))
            return TrainingSimConfig.Default;
        byte[] payload;
        try
        {
            var base64 = code.Replace('-', '+').Replace('_', '/');
            // Padding is restored from the length mod 4, so 14 characters (remainder 2) get "==".
            // A remainder of 1 gets nothing and fails to parse, which leads to the default below.
            payload = Convert.FromBase64String(base64 + (base64.Length % 4) switch { 2 => "==", 3 => "=", _ => "" });
        }
        catch (FormatException)
        {
            return TrainingSimConfig.Default;
        }
        // The version byte at index 0 is never read, and any bytes past the tenth are ignored.
        if (payload.Length < PayloadLength)
            return TrainingSimConfig.Default;
        var growth = new GrowthRates(payload[5], payload[6], payload[7], payload[8], payload[9]);
        // Facility and mood are clamped again on decode, so a mood byte of 7 becomes 5 and then 2.
        // The scenario byte is cast as it stands.
        return new TrainingSimConfig((TrainingScenario)payload[1], Math.Clamp((int)payload[2], 1, 5),
            Math.Clamp(payload[3] - 2, -2, 2), (payload[4] & 1) != 0, (payload[4] & 2) != 0, growth);
    }

    private static byte ClampByte(int value) => (byte)Math.Clamp(value, 0, 255);
}
