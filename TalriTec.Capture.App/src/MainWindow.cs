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
        this.InitializeComponent();
        this.Title = "TeioStep Capture";

        var configPath = System.IO.Path.Combine(System.AppContext.BaseDirectory, "capture.json");
        this.context = new CaptureContext(CaptureConfig.Load(configPath), configPath);
        CaptureTheme.Apply(this.context.Config.Theme);

        this.Run.Attach(this.context);
        this.Library.Attach(this.context);
        this.Details.Attach(this.context);
        this.Review.Attach(this.context);
        this.Settings.Attach(this.context);

        this.Run.RunningChanged += this.OnRunningChanged;
        this.Library.CareerOpened += this.OnCareerOpened;
        this.Library.CareerViewed += this.OnCareerViewed;
        this.Library.Logged += message => this.Run.Append(message);
        this.Details.Done += this.OnDetailsDone;
        this.Review.Done += this.OnReviewDone;
        this.Review.Logged += message => this.Run.Append(message);
        this.Settings.Logged += message => this.Run.Append(message);
        this.wired = true;
    }

    protected override async void OnOpened(EventArgs e)
    {
        base.OnOpened(e);

        this.Run.Append("Loading the dataset...");
        LoadOutcome outcome = await this.context.ReadyAsync();
        this.Run.Append(outcome.Ready ? "Dataset loaded." : outcome.Message);
    }

    protected override void OnClosed(EventArgs e)
    {
        base.OnClosed(e);
        this.context.DisposeAsync().AsTask().GetAwaiter().GetResult();
    }

    // The settings stay put while a capture runs.
    private async void OnRunningChanged(bool running)
    {
        this.SettingsTab.IsEnabled = !running;

        if (!running)
        {
            this.Library.Invalidate();

            if (ReferenceEquals(this.Tabs.SelectedItem, this.LibraryTab))
            {
                await this.Library.ShowAsync();
            }
        }
    }

    // Opening a queued career loads it for review and goes straight to that page.
    private async void OnCareerOpened(CapturedCareer career)
    {
        if (await this.Review.LoadAsync(career))
        {
            this.ReviewTab.IsEnabled = true;
            this.Tabs.SelectedItem = this.ReviewTab;
        }
        else
        {
            this.Run.Append("Nothing left to check.");
        }
    }

    // One of the library's own careers, opened to look at - not a queued one to fill in.
    private void OnCareerViewed(IReadOnlyList<CapturedCareer> shown, int index)
    {
        if (this.Details.Load(shown, index))
        {
            this.DetailsTab.IsEnabled = true;
            this.Tabs.SelectedItem = this.DetailsTab;
        }
    }

    private void OnDetailsDone()
    {
        this.DetailsTab.IsEnabled = false;
        this.Tabs.SelectedItem = this.LibraryTab;
    }

    private async void OnReviewDone()
    {
        this.ReviewTab.IsEnabled = false;
        this.Tabs.SelectedItem = this.LibraryTab;

        await this.Library.ReloadAsync();
    }

    // Escape finishes checking.
    protected override void OnKeyDown(KeyEventArgs args)
    {
        // Keys typed into a text box stay with it.
        if (this.FocusManager?.GetFocusedElement() is TextBox)
        {
            base.OnKeyDown(args);
            return;
        }

        if (args.Key == Key.Escape && ReferenceEquals(this.Tabs.SelectedItem, this.ReviewTab))
        {
            args.Handled = true;
            this.OnReviewDone();
            return;
        }

        // On the uma page the arrows step and Escape leaves.
        if (ReferenceEquals(this.Tabs.SelectedItem, this.DetailsTab))
        {
            switch (args.Key)
            {
                case Key.Escape:
                    args.Handled = true;
                    this.OnDetailsDone();
                    return;

                case Key.Left:
                    args.Handled = true;
                    this.Details.Step(-1);
                    return;

                case Key.Right:
                    args.Handled = true;
                    this.Details.Step(1);
                    return;
            }
        }

        base.OnKeyDown(args);
    }

    private async void OnTabChanged(object? sender, SelectionChangedEventArgs args)
    {
        if (this.wired && ReferenceEquals(this.Tabs.SelectedItem, this.LibraryTab))
        {
            await this.Library.ShowAsync();
        }
    }
}
