using System;
using System.Collections.Generic;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using TalriTec.Capture.Library;

namespace TalriTec.Capture.App;

/// <summary>
/// The main window: a tab strip with the run, the library, the uma details, the review, and settings.
/// </summary>
public partial class MainWindow : Window
{
    private readonly CaptureContext context;
    private bool wired;

    public MainWindow()
    {
        InitializeComponent();
        Title = "TeioStep Capture";

        var configPath = Path.Combine(AppContext.BaseDirectory, "capture.json");
        context = new CaptureContext(CaptureConfig.Load(configPath), configPath);
        CaptureTheme.Apply(context.Config.Theme);

        Run.Attach(context);
        Library.Attach(context);
        Details.Attach(context);
        Review.Attach(context);
        Settings.Attach(context);

        Run.RunningChanged += OnRunningChanged;
        Library.CareerOpened += OnCareerOpened;
        Library.CareerViewed += OnCareerViewed;
        Library.Logged += message => Run.Append(message);
        Details.Done += OnDetailsDone;
        Review.Done += OnReviewDone;
        Review.Logged += message => Run.Append(message);
        Settings.Logged += message => Run.Append(message);
        wired = true;
    }

    protected override async void OnOpened(EventArgs e)
    {
        base.OnOpened(e);

        Run.Append("Loading the dataset...");
        LoadOutcome outcome = await context.ReadyAsync();
        Run.Append(outcome.Ready ? "Dataset loaded." : outcome.Message);
    }

    protected override void OnClosed(EventArgs e)
    {
        base.OnClosed(e);
        context.DisposeAsync().AsTask().GetAwaiter().GetResult();
    }

    // The settings stay put while a capture runs.
    private async void OnRunningChanged(bool running)
    {
        SettingsTab.IsEnabled = !running;

        if (!running)
        {
            Library.Invalidate();

            if (ReferenceEquals(Tabs.SelectedItem, LibraryTab))
            {
                await Library.ShowAsync();
            }
        }
    }

    // Opening a queued career loads it for review and goes straight to that page.
    private async void OnCareerOpened(CapturedCareer career)
    {
        if (await Review.LoadAsync(career))
        {
            ReviewTab.IsEnabled = true;
            Tabs.SelectedItem = ReviewTab;
        }
        else
        {
            Run.Append("Nothing left to check.");
        }
    }

    // One of the library's own careers, opened to look at - not a queued one to fill in.
    private void OnCareerViewed(IReadOnlyList<CapturedCareer> shown, int index)
    {
        if (Details.Load(shown, index))
        {
            DetailsTab.IsEnabled = true;
            Tabs.SelectedItem = DetailsTab;
        }
    }

    private void OnDetailsDone()
    {
        DetailsTab.IsEnabled = false;
        Tabs.SelectedItem = LibraryTab;
    }

    private async void OnReviewDone()
    {
        ReviewTab.IsEnabled = false;
        Tabs.SelectedItem = LibraryTab;

        await Library.ReloadAsync();
    }

    // Escape finishes checking.
    protected override void OnKeyDown(KeyEventArgs args)
    {
        // Keys typed into a text box stay with it.
        if (FocusManager?.GetFocusedElement() is TextBox)
        {
            base.OnKeyDown(args);
            return;
        }

        if (args.Key == Key.Escape && ReferenceEquals(Tabs.SelectedItem, ReviewTab))
        {
            args.Handled = true;
            OnReviewDone();
            return;
        }

        // On the uma page the arrows step and Escape leaves.
        if (ReferenceEquals(Tabs.SelectedItem, DetailsTab))
        {
            switch (args.Key)
            {
                case Key.Escape:
                    args.Handled = true;
                    OnDetailsDone();
                    return;

                case Key.Left:
                    args.Handled = true;
                    Details.Step(-1);
                    return;

                case Key.Right:
                    args.Handled = true;
                    Details.Step(1);
                    return;
            }
        }

        base.OnKeyDown(args);
    }

    private async void OnTabChanged(object? sender, SelectionChangedEventArgs args)
    {
        if (wired && ReferenceEquals(Tabs.SelectedItem, LibraryTab))
        {
            await Library.ShowAsync();
        }
    }
}
