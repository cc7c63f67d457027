/*
 * Drives CaptureRun.RunAsync against a GameStandIn built from Roster.Sample, with a CaptureLibrary
 * kept in a temp folder, and checks the stored careers, run summaries and exit codes. xUnit
 * creates a new instance for each test, so InitializeAsync builds fresh services and loads the
 * library, and DisposeAsync disposes them and deletes the folder. WalkAsync passes true and a
 * StandInGameWindow over the current game field. The open-uma test calls RunAsync with false and
 * no window, so the window then comes from the GameWindows.Setting environment variable. Tests
 * that assign a new game do so to start the next walk on a fresh roster.
 */
using Microsoft.Extensions.DependencyInjection;
using TalriTec.Capture.Library;
using TalriTec.Capture.Run;
using TalriTec.Stubs.Game;

namespace TalriTec.Tests.Run;

/// <summary>Capture runs over the game's stand-in, read through the real OCR model into a library in a temp folder.</summary>
public sealed class CaptureRunTests : IAsyncLifetime
{
    private readonly string root = Directory.CreateTempSubdirectory("capture-run-").FullName;
    /// <summary>
    /// Not readonly: tests assign a fresh GameStandIn between walks, and WalkAsync reads the field
    /// each time it is called.
    /// </summary>
    private GameStandIn game = new(Roster.Sample);
    private ServiceProvider services = null!;

    private CaptureLibrary Library => services.GetRequiredService<CaptureLibrary>();

    public async Task InitializeAsync()
    {
        // The library must be loaded before any run; Library resolves it from these services on
        // every access.
        services = CaptureServices.Build(new CaptureConfig { OutputDirectory = root });
        await Library.LoadAsync();
    }

    public async Task DisposeAsync()
    {
        await services.DisposeAsync();
        Directory.Delete(root, true);
    }

    /// <summary>
    /// With no progress given, a Progress with no handler is passed.
    /// </summary>
    private Task<CaptureRun.Outcome> WalkAsync(CaptureConfig config, ICareerGate? gate = null, CancellationToken token = default,
        IProgress<CaptureProgress>? progress = null) =>
        CaptureRun.RunAsync(config, true, Library, progress ?? new Progress<CaptureProgress>(), gate, new StandInGameWindow(game), token);

    private string[] Names => [.. Library.Captured.Select(career => career.Key.Name)];

    [Fact]
    public async Task WalkCapturesEachVeteranAsDrawn()
    {
        var outcome = await WalkAsync(new CaptureConfig());

        Assert.Equal(new CaptureRun.Outcome(0, "3 captured, 0 skipped, 0 below the rating floor; reached the end of the roster."), outcome);
        var resolver = services.GetRequiredService<CareerResolver>();
        // Skills are sorted, so their order doesn't matter; the deck keeps its order.
        string Text(string name, int rating, IEnumerable<string> skills, IEnumerable<object> deck) =>
            $"{name} {rating}: {string.Join(", ", skills.Order())}; {string.Join(" ", deck)}";
        var stored = Library.Captured.Select(career => Library.Records.Find(career.VeteranId)!).Select(record => Text(
            resolver.CardName(record.CardId), record.Rating, record.SkillIds.Select(id => resolver.Skills[id].Name),
            record.Deck.Select(card => (object)(card.SupportId, card.LimitBreak, card.Borrowed))));
        var drawn = Roster.Sample.Select(veteran => Text(veteran.Name, veteran.Rating, veteran.Skills.Select(skill => skill.Name),
            veteran.Deck.Select(card => (object)(card?.SupportId ?? 0, card?.LimitBreak ?? 0, card?.Borrowed ?? false))));
        // Each stored record matches its roster entry in name, rating, skills and deck. An unset
        // deck card reads as (0, 0, false).
        Assert.Equal(drawn, stored);
        Assert.All(Library.Captured, career => Assert.True(career.IsSettled));
        // A career folder holds four screenshots and readings.json.
        Assert.Equal(["00-CareerInfo.png", "01-Skills.png", "02-Inspiration.png", "03-Inspiration-1.png", "readings.json"],
            Directory.GetFiles(Path.Combine(root, Library.Captured[0].Folder)).Select(Path.GetFileName).Order());
    }

    [Fact]
    public async Task OneUmaCapturesTheOpenVeteranOfTheGameTheSettingNamesAndNeedsItsModal()
    {
        // The output folder changed after the library was opened: the career still goes beside its list.
        var config = new CaptureConfig { OutputDirectory = Path.Combine(root, "mycaps") };
        var progress = new Progress<CaptureProgress>();
        // With the setting cleared and no window passed, RunAsync throws "No game window".
        Environment.SetEnvironmentVariable(GameWindows.Setting, null);
        var missing = await Assert.ThrowsAsync<InvalidOperationException>(() =>
            CaptureRun.RunAsync(config, false, Library, progress, null, default));
        Environment.SetEnvironmentVariable(GameWindows.Setting, "standin");

        // With the setting named, the run captures the one veteran open on screen, Gale Sonata.
        var outcome = await CaptureRun.RunAsync(config, false, Library, progress, null, default);

        Environment.SetEnvironmentVariable(GameWindows.Setting, null);
        // With the modal closed, a walk throws "No veteran details on screen".
        game.ModalOpen = false;
        var closed = await Assert.ThrowsAsync<InvalidOperationException>(() => WalkAsync(config));
        Assert.StartsWith("No game window: ", missing.Message);
        Assert.StartsWith("No veteran details on screen: ", closed.Message);
        Assert.Equal((0, "1 captured, 0 skipped, 0 below the rating floor; captured the open uma."), (outcome.ExitCode, outcome.Summary));
        Assert.Equal(["Gale Sonata"], Names);
        // Root holds only the career's own folder and no mycaps folder.
        Assert.Equal([Library.Captured[0].Folder], Directory.GetDirectories(root).Select(Path.GetFileName));
    }

    [Fact]
    public async Task LimitsChangeWhatAWalkCaptures()
    {
        // SkipCareers 1 passes over Gale Sonata, and MaxCareers 1 stops after Ember Crown.
        var first = await WalkAsync(new CaptureConfig { SkipCareers = 1, MaxCareers = 1 });
        Assert.Equal(["Ember Crown"], Names);

        game = new GameStandIn(Roster.Sample);
        // MinRating 10000 leaves Ember Crown, at 9875, below the floor. Its earlier capture from
        // the first walk stays in the library.
        var second = await WalkAsync(new CaptureConfig { MinRating = 10000 });
        Assert.Equal(["Ember Crown", "Gale Sonata", "Tidal Verse"], Names);

        game = new GameStandIn(Roster.Sample);
        // The first veteran, Gale Sonata 12480, is already in the library, so the run stops at
        // once with 0 captured.
        var third = await WalkAsync(new CaptureConfig { StopOnKnownCareer = true });

        Assert.Equal("1 captured, 1 skipped, 0 below the rating floor; reached the careers target.", first.Summary);
        Assert.Equal("2 captured, 0 skipped, 1 below the rating floor; reached the end of the roster.", second.Summary);
        Assert.Equal(new CaptureRun.Outcome(0, "0 captured, 0 skipped, 0 below the rating floor; Gale Sonata 12480 was captured before."), third);
        // Three walks leave exactly three careers, with no duplicates.
        Assert.Equal(3, Library.Captured.Count);
    }

    [Fact]
    public async Task GateContinuesRecapturesAndAborts()
    {
        // Decisions are used in order. Recapture makes the gate see Gale Sonata again at index 0,
        // Continue accepts it, and Abort ends the run at Ember Crown.
        var decisions = new Queue<CareerDecision>([CareerDecision.Recapture, CareerDecision.Continue, CareerDecision.Abort]);
        var seen = new List<CareerSummary>();

        var outcome = await WalkAsync(new CaptureConfig { ConfirmEachCareer = true }, new Gate((summary, _) =>
        {
            seen.Add(summary);
            return Task.FromResult(decisions.Dequeue());
        }));

        // An abort from the gate gives exit code 1, yet Ember Crown, already captured before
        // review, still counts.
        Assert.Equal(new CaptureRun.Outcome(1, "2 captured, 0 skipped, 0 below the rating floor; the run was aborted after Ember Crown 9875."), outcome);
        Assert.Equal([(0, "Gale Sonata", 12480, 4), (0, "Gale Sonata", 12480, 4), (1, "Ember Crown", 9875, 3)],
            seen.Select(summary => (summary.Index, summary.Name, summary.Rating, summary.Shots)));
        Assert.Equal(["Gale Sonata", "Ember Crown"], Names);
    }

    [Fact]
    public async Task AbortAndTheAbortKeyStopAWalk()
    {
        // Stopped between its frames and its storing, a capture takes its folder away.
        using var midway = new CancellationTokenSource();
        var inCapture = await WalkAsync(new CaptureConfig(), null, midway.Token, new Reports(report =>
        {
            // Cancelling when the Store stage is reported stops the run between the frames and the
            // storing.
            if (report.Stage == "Store") midway.Cancel();
        }));
        Assert.Equal(1, inCapture.ExitCode);
        // The aborted capture leaves no folder behind.
        Assert.Empty(Directory.GetDirectories(root));

        using var abort = new CancellationTokenSource();
        // The gate cancels the run's token and then waits on it, so the cancellation arrives
        // inside the review, after one career is captured.
        var aborted = await WalkAsync(new CaptureConfig { ConfirmEachCareer = true }, new Gate(async (_, token) =>
        {
            abort.Cancel();
            await Task.Delay(Timeout.Infinite, token);
            return CareerDecision.Continue;
        }), abort.Token);
        // With the abort key held, the walk ends as Aborted before capturing anything.
        game.AbortKeyDown = true;
        var keyed = await WalkAsync(new CaptureConfig());

        Assert.Equal(new CaptureRun.Outcome(1, "Aborted: 1 captured, 0 skipped, 0 below the rating floor; the run was aborted."), aborted);
        Assert.Equal(new CaptureRun.Outcome(1, "Aborted: 0 captured, 0 skipped, 0 below the rating floor; the run was aborted."), keyed);
        // Across all three runs, only Gale Sonata was stored.
        Assert.Equal(["Gale Sonata"], Names);
    }

    /// <summary>
    /// Calls the action directly for each report. Progress&lt;T&gt; posts its handler through the
    /// synchronization context or the thread pool, which would let the cancel at Store arrive late.
    /// </summary>
    private sealed class Reports(Action<CaptureProgress> report) : IProgress<CaptureProgress>
    {
        public void Report(CaptureProgress value) => report(value);
    }

    /// <summary>
    /// Adapts a delegate to ICareerGate so each test can script its decisions.
    /// </summary>
    private sealed class Gate(Func<CareerSummary, CancellationToken, Task<CareerDecision>> decide) : ICareerGate
    {
        public Task<CareerDecision> ReviewAsync(CareerSummary summary, CancellationToken token) => decide(summary, token);
    }
}
