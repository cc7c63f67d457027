/*
 * Holds the site's name, home link and disclaimer as compile-time constants for shared use.
 */
namespace TalriTec.Common;

/// <summary>
/// Shared site branding.
/// </summary>
public static class SiteBrand
{
    public const string Name = "TeioStep";
    public const string Url = "https://fansite.example";
    public const string Disclaimer = "Fan project. Not affiliated with or endorsed by Cygames.";
}
