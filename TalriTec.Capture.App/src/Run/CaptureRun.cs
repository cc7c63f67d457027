using SixLabors.ImageSharp;
using TalriTec.Capture.Library;
using TalriTec.Common.Models;
using TalriTec.Services.Veterans;

namespace TalriTec.Capture.Run;

/// <summary>Walks the game's veteran roster, or captures the veteran open, into the library.</summary>
public static class CaptureRun
{
    /// <summary>How a run ended: 0 when it finished, and what it did.</summary>
    public sealed record Outcome(int ExitCode, string Summary);

    private const string NoModal = "No veteran details on screen: open a veteran's details from the roster, then start.";
    private const int PageCap = 12;

    /// <summary>Plays the game window <see cref="GameWindows.Open"/> finds.</summary>
    public static Task<Outcome> RunAsync(CaptureConfig config, bool walk, CaptureLibrary library,
        IProgress<CaptureProgress> progress, ICareerGate? gate, CancellationToken token) =>
        RunAsync(config, walk, library, progress, gate, GameWindows.Open(), token);

    /// <summary>
    /// Captures the open veteran and, when walking, each next one, within the config's limits. A cancelled
    /// run, by the token or the abort key, comes back as an Outcome other than 0; a missing modal, an
    /// unknown abort key or a tab that does not open is an InvalidOperationException.
    /// </summary>
    public static async Task<Outcome> RunAsync(CaptureConfig config, bool walk, CaptureLibrary library,
        IProgress<CaptureProgress> progress, ICareerGate? gate, IGameWindow game, CancellationToken token)
    {
        var abortKey = CaptureConfig.VirtualKey(config.AbortKey);
        using var abort = CancellationTokenSource.CreateLinkedTokenSource(token);
        var polling = PollAsync(game, abortKey, abort);
        int captured = 0, skipped = 0, below = 0;
        string Summary(string why) => $"{captured} captured, {skipped} skipped, {below} below the rating floor; {why}.";
        try
        {
            token = abort.Token;
            CareerKey? last = null;
            while (true)
            {
                token.ThrowIfCancellationRequested();
                progress.Report(new CaptureProgress("Read", "Reading the open veteran.", captured));
                game.OpenTab("CareerInfo");
                var (info, reading) = (await ShotAsync(game, library, "CareerInfo", null, token))!.Value;
                var key = CareerKey.Of(reading);
                if (key == last)
                {
                    return new Outcome(0, Summary("reached the end of the roster"));
                }

                last = key;
                var name = $"{key.Name} {key.Rating}";
                if (walk && skipped < config.SkipCareers)
                {
                    skipped++;
                    progress.Report(new CaptureProgress("Skip", $"Skipped {name}.", captured));
                }
                else if (walk && config.StopOnKnownCareer && library.Find(key) is not null)
                {
                    return new Outcome(0, Summary($"{name} was captured before"));
                }
                else if (walk && key.Rating < config.MinRating)
                {
                    below++;
                    progress.Report(new CaptureProgress("Skip", $"{name} is below the rating floor.", captured));
                }
                else
                {
                    var folder = Path.Combine(library.Root,
                        $"{DateTime.Now:yyyyMMdd-HHmmss}-{string.Concat(key.Name.Split(Path.GetInvalidFileNameChars()))}-{key.Rating}");
                    progress.Report(new CaptureProgress("Capture", $"Capturing {name}.", captured));
                    var created = !Directory.Exists(folder);
                    List<CareerManifestShot> shots;
                    CapturedCareer career;
                    try
                    {
                        shots = await CaptureAsync(game, library, folder, info, reading, token);
                        progress.Report(new CaptureProgress("Store", $"Storing {name} ({shots.Count} shots).", captured));
                        career = await library.AddAsync(folder, new CareerManifest(ScreenshotContract.Version, shots), token);
                    }
                    catch when (created && Directory.Exists(folder))
                    {
                        // A capture that stops before it is stored leaves no folder behind.
                        Directory.Delete(folder, recursive: true);
                        throw;
                    }

                    captured++;
                    progress.Report(new CaptureProgress("Stored", $"Stored {name}.", captured));
                    var decision = gate is null ? CareerDecision.Continue
                        : await gate.ReviewAsync(new CareerSummary(captured - 1, key.Name, key.Rating, shots.Count, folder), token);
                    if (decision == CareerDecision.Recapture)
                    {
                        await library.ForgetAsync(career, true);
                        captured--;
                        progress.Report(new CaptureProgress("Recapture", $"Capturing {name} again.", captured));
                        last = null;
                        continue;
                    }

                    if (decision == CareerDecision.Abort)
                    {
                        return new Outcome(1, Summary($"the run was aborted after {name}"));
                    }

                    if (captured >= config.MaxCareers)
                    {
                        return new Outcome(0, Summary("reached the careers target"));
                    }
                }

                if (!walk)
                {
                    return new Outcome(0, Summary("captured the open uma"));
                }

                game.NextCareer();
            }
        }
        catch (OperationCanceledException)
        {
            return new Outcome(1, "Aborted: " + Summary("the run was aborted"));
        }
        finally
        {
            abort.Cancel();
            await polling;
        }
    }

    // Saves the Career Info frame read already, then each page of the Skills and Inspiration lists until
    // the frame stops changing, as NN-Tab[-page].png.
    private static async Task<List<CareerManifestShot>> CaptureAsync(IGameWindow game, CaptureLibrary library,
        string folder, byte[] info, ScreenshotReading reading, CancellationToken token)
    {
        Directory.CreateDirectory(folder);
        List<CareerManifestShot> shots = [];
        async Task SaveAsync(string tab, int page, byte[] png, ScreenshotReading read)
        {
            var file = $"{shots.Count:00}-{tab}{(page > 0 ? $"-{page}" : "")}.png";
            await File.WriteAllBytesAsync(Path.Combine(folder, file), png, token);
            shots.Add(new CareerManifestShot(file, tab, read));
        }

        await SaveAsync("CareerInfo", 0, info, reading);
        foreach (var tab in new[] { "Skills", "Inspiration" })
        {
            game.OpenTab(tab);
            byte[]? previous = null;
            for (var page = 0; page < PageCap; page++)
            {
                token.ThrowIfCancellationRequested();
                if (page > 0)
                {
                    game.Scroll();
                }

                if (await ShotAsync(game, library, tab, previous, token) is not (var png, var read))
                {
                    break;
                }

                await SaveAsync(tab, page, png, read);
                previous = png;
            }
        }

        return shots;
    }

    // A frame of the open tab and its reading; null when it is the previous frame again, the list at its end.
    private static async Task<(byte[] Png, ScreenshotReading Reading)?> ShotAsync(IGameWindow game, CaptureLibrary library,
        string tab, byte[]? previous, CancellationToken token)
    {
        using var image = game.Grab();
        using var stream = new MemoryStream();
        await image.SaveAsPngAsync(stream, token);
        var png = stream.ToArray();
        if (previous is not null && png.AsSpan().SequenceEqual(previous))
        {
            return null;
        }

        var reading = await library.ReadAsync(image, token);
        if (!reading.ModalFound)
        {
            throw new InvalidOperationException(NoModal);
        }

        return reading.Tab == tab ? (png, reading)
            : throw new InvalidOperationException($"The veteran details did not show the {tab} tab.");
    }

    // Polls the abort key about every 50 ms until the run ends, cancelling the run when it is down.
    private static async Task PollAsync(IGameWindow game, int key, CancellationTokenSource abort)
    {
        try
        {
            while (!game.IsKeyDown(key))
            {
                await Task.Delay(50, abort.Token);
            }

            abort.Cancel();
        }
        catch (OperationCanceledException)
        {
        }
    }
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
