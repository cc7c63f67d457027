namespace TalriTec.Services.Veterans;

using TalriTec.Common.Models;

/// <summary>
/// One shot a capture job took: the file it went to, the tab it was taken on, and
/// what the classifier read off it. <see cref="Reading"/> may be <see langword="null"/>.
/// </summary>
public record CareerManifestShot(string File, string Tab, ScreenshotReading? Reading);
