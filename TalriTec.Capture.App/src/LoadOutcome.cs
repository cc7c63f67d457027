namespace TalriTec.Capture.App;

/// <summary>
/// Outcome of a load attempt. <see cref="Ready"/> tells whether loading
/// succeeded; <see cref="Message"/> describes the result.
/// </summary>
public sealed record LoadOutcome(bool Ready, string Message);
