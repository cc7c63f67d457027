using TalriTec.Common.Models;

namespace TalriTec.Abstractions;

/// <summary>Reads game screenshots.</summary>
public interface IScreenshotReader
{
    /// <summary>
    /// Whether the reader is ready to use.
    /// </summary>
    bool IsConfigured { get; }

    /// <summary>Reads the uploaded screenshots.</summary>
    Task<IReadOnlyList<ScreenshotReading>> ReadAsync(IReadOnlyList<ScreenshotUpload> uploads, CancellationToken token);
}
