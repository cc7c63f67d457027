namespace TalriTec.Services.Veterans;

/// <summary>
/// A capture bundle was written in a shape this site does not read.
/// </summary>
/// <remarks>
/// A bundle once carried veterans to hand over; it carries screenshots now, and a stale zip from either era reads
/// as nothing, or worse, as the wrong thing.
/// </remarks>
public sealed class VeteranBundleVersionException(string message) : Exception(message);
