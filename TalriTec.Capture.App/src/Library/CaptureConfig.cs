using System.Text.Json;
using System.Text.Json.Serialization;
using TalriTec.Common;

namespace TalriTec.Capture.Library;

/// <summary>The capture settings, kept as capture.json beside the program.</summary>
public sealed class CaptureConfig
{
    private static readonly JsonSerializerOptions Written = new(UmaJson.Options) { WriteIndented = true };

    /// <summary>System, Dark or Light.</summary>
    public string Theme { get; set; } = "System";

    /// <summary>The root of the career folders, the career index and the records; relative to the program.</summary>
    public string OutputDirectory { get; set; } = "captures";

    /// <summary>The key that stops a run, by the name the Settings tab gives it.</summary>
    public string AbortKey { get; set; } = "F12";

    public int? MaxCareers { get; set; }
    public int? MinRating { get; set; }
    public int SkipCareers { get; set; }
    public bool ConfirmEachCareer { get; set; }
    public bool StopOnKnownCareer { get; set; }

    /// <summary>The output folder as a full path; not a setting, so not written.</summary>
    [JsonIgnore]
    public string OutputPath => Path.GetFullPath(OutputDirectory.Length > 0 ? OutputDirectory : ".", AppContext.BaseDirectory);

    /// <summary>The settings in the file, or the defaults when there is none.</summary>
    public static CaptureConfig Load(string path) =>
        File.Exists(path) ? JsonSerializer.Deserialize<CaptureConfig>(File.ReadAllText(path), UmaJson.Options) ?? new() : new();

    public void Save(string path) => File.WriteAllText(path, JsonSerializer.Serialize(this, Written));

    /// <summary>The Win32 virtual-key code of an abort key name.</summary>
    public static int VirtualKey(string name) => name switch
    {
        ['F', .. var digits] when int.TryParse(digits, out var f) && f is >= 1 and <= 12 => 0x70 + f - 1,
        [var letter] when letter is >= 'A' and <= 'Z' => letter,
        [var digit] when digit is >= '0' and <= '9' => digit,
        "Esc" => 0x1B,
        "End" => 0x23,
        "Home" => 0x24,
        "Enter" => 0x0D,
        "Space" => 0x20,
        "Backspace" => 0x08,
        "Tab" => 0x09,
        _ => throw new InvalidOperationException(
            $"\"{name}\" cannot be the abort key. Use a letter, digit, F-key, or Esc, End, Home, Enter, Space, Backspace, Tab."),
    };
}
