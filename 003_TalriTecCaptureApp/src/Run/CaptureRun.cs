using TalriTec.Capture.Library;

namespace TalriTec.Capture.Run;

/// <summary>Walks the game's veteran roster, or captures the veteran open, into the library.</summary>
public static class CaptureRun
{
    /// <summary>How a run ended: 0 when it finished, and what it did.</summary>
    public sealed record Outcome(int ExitCode, string Summary);

    public static Task<Outcome> RunAsync(CaptureConfig config, bool walk, CaptureLibrary library,
        IProgress<CaptureProgress> progress, ICareerGate? gate, CancellationToken token) =>
        throw new InvalidOperationException("The capture run is not built yet.");
}

/// <summary>One step of a run, for the status line and the log.</summary>
public sealed record CaptureProgress(string Stage, string Message, int? Captured = null);

/// <summary>Asked after each career of a walk whether to go on.</summary>
public interface ICareerGate
{
    Task<CareerDecision> ReviewAsync(CareerSummary summary, CancellationToken token);
}

public enum CareerDecision
{
    Continue,
    Recapture,
    Abort,
}

/// <summary>A career just captured: its 0-based place in the run, name, rating, frame count and folder.</summary>
public sealed record CareerSummary(int Index, string Name, int Rating, int Shots, string Directory);
