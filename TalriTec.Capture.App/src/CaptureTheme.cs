using Avalonia;
using Avalonia.Styling;

namespace TalriTec.Capture.App;

/// <summary>Colour schemes the window can follow: the system scheme, or one forced light or dark.</summary>
public static class CaptureTheme
{
    public const string System = "System";
    public const string Dark = "Dark";
    public const string Light = "Light";

    public static IReadOnlyList<string> Modes { get; } = [System, Dark, Light];

    public static string Normalize(string? mode) =>
        Modes.FirstOrDefault(known => known.Equals(mode?.Trim(), StringComparison.OrdinalIgnoreCase)) ?? System;

    /// <summary>Switches the whole application. Controls bound to theme resources follow at once.</summary>
    public static void Apply(string? mode)
    {
        if (Application.Current is { } app)
        {
            app.RequestedThemeVariant = Variant(Normalize(mode));
        }
    }

    private static ThemeVariant Variant(string mode) => mode switch
    {
        Dark => ThemeVariant.Dark,
        Light => ThemeVariant.Light,
        _ => ThemeVariant.Default,
    };
}
