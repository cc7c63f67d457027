/*
 * Runs a capture from the UI and also serves as the pause-and-review gate between careers. The
 * start buttons call StartAsync, which checks that the shared context is ready and then runs
 * CaptureRun.RunAsync on a thread-pool task. Progress updates come back to Report, which updates
 * the status texts and the log. The view passes itself as the gate only for a roster walk with
 * ConfirmEachCareer set. ReviewAsync holds the run on a TaskCompletionSource until a gate button
 * completes it. Attach must be called before any start button is used.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Threading;
using TalriTec.Capture.Library;
using TalriTec.Capture.Run;

namespace TalriTec.Capture.App.Views;

/// <summary>
/// The roster run, or one uma at a time, with its status, log, and the per-career review gate.
/// </summary>
public partial class RunView : UserControl, ICareerGate
{
    private readonly List<string> log = new();
    private CaptureContext? context;
    private CancellationTokenSource? runCancellation;
    private TaskCompletionSource<CareerDecision>? gateDecision;

    public RunView()
    {
        InitializeComponent();
    }

    /// <summary>True while a run is in flight.</summary>
    public event Action<bool>? RunningChanged;

    public void Attach(CaptureContext shared)
    {
        context = shared;
    }

    public void Append(string line)
    {
        log.Add(line);
        // The log keeps at most 500 lines: the 501st append drops the oldest line before the text
        // box is rebuilt.
        if (log.Count > 500)
        {
            log.RemoveAt(0);
        }

        LogBox.Text = string.Join(Environment.NewLine, log);
        // Moving the caret to the end keeps the newest line in view.
        LogBox.CaretIndex = LogBox.Text.Length;
    }

    /// <summary>
    /// A walk waits here between careers until the operator continues, re-captures, or aborts,
    /// or until the run is cancelled.
    /// </summary>
    public async Task<CareerDecision> ReviewAsync(CareerSummary summary, CancellationToken token)
    {
        TaskCompletionSource<CareerDecision> completion =
            new(TaskCreationOptions.RunContinuationsAsynchronously);
        await Dispatcher.UIThread.InvokeAsync(() =>
        {
            gateDecision = completion;
            GateText.Text = $"Career {summary.Index + 1} captured ({summary.Name} {summary.Rating}, {summary.Shots} shots). Check it in {summary.Directory}, then decide.";
            GatePanel.IsVisible = true;
        });
        // Cancelling the run's token fails the awaited task as cancelled, so a walk waiting at the
        // gate ends without an operator choice.
        await using CancellationTokenRegistration registration = token.Register(() => completion.TrySetCanceled(token));
        try
        {
            return await completion.Task;
        }
        finally
        {
            // Clearing gateDecision here means gate buttons clicked after a decision or a
            // cancellation do nothing.
            await Dispatcher.UIThread.InvokeAsync(() =>
            {
                gateDecision = null;
                GatePanel.IsVisible = false;
            });
        }
    }

    private void OnGateContinue(object? sender, RoutedEventArgs args)
    {
        // TrySetResult ignores a second click once the decision is already set.
        gateDecision?.TrySetResult(CareerDecision.Continue);
    }

    private void OnGateRecapture(object? sender, RoutedEventArgs args)
    {
        gateDecision?.TrySetResult(CareerDecision.Recapture);
    }

    private void OnGateAbort(object? sender, RoutedEventArgs args)
    {
        gateDecision?.TrySetResult(CareerDecision.Abort);
    }

    private async void OnStartWalk(object? sender, RoutedEventArgs args)
    {
        await StartAsync(walk: true);
    }

    private async void OnStartOne(object? sender, RoutedEventArgs args)
    {
        await StartAsync(walk: false);
    }

    private void OnAbort(object? sender, RoutedEventArgs args)
    {
        runCancellation?.Cancel();
    }

    private async Task StartAsync(bool walk)
    {
        // The null-forgiving operator relies on Attach having supplied the context.
        LoadOutcome ready = await context!.ReadyAsync();
        if (!ready.Ready)
        {
            StatusText.Text = "Stopped.";
            Append(ready.Message);
            return;
        }

        SetRunning(true);
        StatusText.Text = walk ? "Walking the roster." : "Capturing one uma.";
        CountText.Text = "";
        runCancellation = new CancellationTokenSource();
        Progress<CaptureProgress> progress = new(Report);
        CancellationToken token = runCancellation.Token;
        CaptureConfig config = context.Config;
        // A null gate means the run never pauses between careers.
        ICareerGate? gate = walk && config.ConfirmEachCareer ? this : null;
        try
        {
            CaptureLibrary library = context.Library;
            // Task.Run keeps the run off the UI thread, and the Progress created here posts Report
            // back to it.
            CaptureRun.Outcome outcome = await Task.Run(() => CaptureRun.RunAsync(config, walk, library, progress, gate, token));
            StatusText.Text = outcome.ExitCode == 0 ? "Done." : "Stopped.";
            Append(outcome.Summary);
        }
        catch (InvalidOperationException problem)
        {
            StatusText.Text = "Stopped.";
            Append(problem.Message);
        }
        finally
        {
            runCancellation.Dispose();
            // Clearing the source makes OnAbort a no-op once the run has finished.
            runCancellation = null;
            SetRunning(false);
        }
    }

    private void Report(CaptureProgress update)
    {
        DetailText.Text = update.Message;
        // Updates without a count leave the previous count text in place.
        if (update.Captured is int captured)
        {
            CountText.Text = $"{captured} captured";
        }

        Append($"[{update.Stage}] {update.Message}");
    }

    private void SetRunning(bool running)
    {
        StartWalkButton.IsEnabled = !running;
        StartOneButton.IsEnabled = !running;
        // While a run is in flight, only Abort is enabled, and listeners are told through
        // RunningChanged.
        AbortButton.IsEnabled = running;
        RunningChanged?.Invoke(running);
    }
}
