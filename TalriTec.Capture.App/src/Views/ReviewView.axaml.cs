/*
 * Steps through captured careers one at a time and builds a card for each reading on the shown
 * career. LoadAsync fills the pending list and starts at the first career. ShowCareerAsync opens
 * that career in a background task and decodes its cut-outs there, and a load counter lets only
 * the newest load draw. Draw asks the resolver for issues and refills the list, whose item
 * template builds each card through Row. Choice, entry and verdict buttons change the issue and
 * then redraw. Saving writes the opened review back to the library, and moving on advances or
 * raises Done after the last career.
 */
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Interactivity;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using Avalonia.Threading;
using TalriTec.Capture.Library;
using TalriTec.Services.Veterans;

namespace TalriTec.Capture.App.Views;

/// <summary>
/// Walks captured careers one at a time and lays out each reading that needs a
/// person's answer: choices, a search, an entry box, and verdicts.
/// </summary>
public partial class ReviewView : UserControl
{
    /// <summary>
    /// At most this many choices are shown per row; any beyond the first twelve are not drawn.
    /// </summary>
    private const int MaxChoices = 12;
    /// <summary>
    /// Each keystroke in a search box shows at most eight matches.
    /// </summary>
    private const int MaxSearchResults = 8;

    /// <summary>
    /// Attach must set this before LoadAsync; the constructor leaves it unassigned.
    /// </summary>
    private CaptureContext context;
    private int position;
    /// <summary>
    /// Each ShowCareerAsync increments this, and a finishing load compares its own number to it to
    /// tell whether a newer load has started.
    /// </summary>
    private int loads;
    /// <summary>
    /// Mirrors EverythingBox and is passed to Resolver.Issues as its flag when Draw lists the rows.
    /// </summary>
    private bool everything;
    private CareerReview? opened;
    /// <summary>
    /// Decoded cut-outs for the shown career, keyed by source; null entries record crops that gave
    /// no image.
    /// </summary>
    private readonly Dictionary<ReadSource, Bitmap?> pixels = new();
    private readonly List<CapturedCareer> pending = new();

    public ReviewView()
    {
        InitializeComponent();

        // A null item yields an empty panel rather than a card.
        IssueList.ItemTemplate = new FuncDataTemplate<ReviewIssue>((issue, _) => issue is null ? new Panel() : Row(issue));
    }

    public event Action? Done;
    public event Action<string>? Logged;

    public void Attach(CaptureContext shared) => context = shared;

    /// <summary>Review one career, or every finished one awaiting review.</summary>
    public async Task<bool> LoadAsync(CapturedCareer? career)
    {
        pending.Clear();
        // With no career given, every captured row not yet settled is queued; otherwise only the
        // one given.
        pending.AddRange(career is null
            ? context.Library.Captured.Where(row => !row.IsSettled)
            : new[] { career });

        if (pending.Count == 0)
        {
            // Nothing is drawn, and the false result tells the caller there was nothing to review.
            return false;
        }

        position = 0;
        // Starts on only when a single, already settled career is passed; a null career or an
        // unsettled one gives false.
        everything = career?.IsSettled ?? false;
        EverythingBox.IsChecked = everything;
        await ShowCareerAsync();
        return true;
    }

    private async Task ShowCareerAsync()
    {
        UmaText.Text = "Opening...";
        CountsText.Text = "";
        IssueList.ItemsSource = null;
        pixels.Clear();

        // Captured before the await so the check below can spot a load that started while this one
        // ran.
        int load = ++loads;
        CapturedCareer career = pending[position];
        Dictionary<ReadSource, Bitmap?> prepared = new();
        // Opening, prewarming and decoding all run off the UI thread; prepared is only read after
        // the await returns.
        CareerReview? result = await Task.Run(async () =>
        {
            CareerReview? reviewed = await context.Library.OpenAsync(career);

            if (reviewed is null)
            {
                return null;
            }

            // Uses true, the value the checkbox can set, so cut-outs are decoded for the issues
            // listed with that flag.
            List<ReadSource> wanted = context.Resolver.Issues(reviewed.Review, true)
                .Select(issue => issue.Source)
                .OfType<ReadSource>()
                .Distinct()
                .ToList();

            // Called with the full list of wanted sources before any of them is cropped.
            reviewed.Shots.Prewarm(wanted);

            foreach (ReadSource source in wanted)
            {
                prepared[source] = Decode(reviewed.Shots.Crop(source));
            }

            return reviewed;
        });

        // A later load has begun since; it shows its own career.
        if (load != loads)
        {
            return;
        }

        // May be null when OpenAsync found nothing, which makes Draw show the missing-screenshots
        // message.
        opened = result;
        foreach ((ReadSource source, Bitmap? picture) in prepared)
        {
            pixels[source] = picture;
        }

        Draw();
    }

    private void Draw()
    {
        // Position is zero-based, so position 0 with 3 pending reads "Career 1 of 3".
        PositionText.Text = $"Career {position + 1} of {pending.Count}";
        // Clearing first makes the assignment at the end rebuild every row from the current
        // issues.
        IssueList.ItemsSource = null;
        // Skip stays usable even for a missing career, so the user can always move past it.
        SkipButton.IsEnabled = true;

        if (opened is null)
        {
            UmaText.Text = "Screenshots missing";
            CountsText.Text = "The folder this career was captured into is gone, so there is nothing to show. Skip it, or capture the uma again.";
            SaveButton.IsEnabled = false;
            NextButton.IsEnabled = false;
            return;
        }

        SaveButton.IsEnabled = true;
        NextButton.IsEnabled = true;

        ScreenshotReview review = opened.Review;
        string name = context.Resolver.CardName(review.CardId);
        UmaText.Text = name.Length > 0 ? name : "Uma not identified";

        IReadOnlyList<ReviewIssue> issues = context.Resolver.Issues(review, everything);
        // For example, 2 to check and 1 unread gives "2 to check, 1 not read. Rating" followed by
        // the rating, while 0 and 0 gives the nothing-left text.
        CountsText.Text = review.CheckCount + review.UnreadCount == 0
            ? $"Nothing left to check. Rating {review.Rating}."
            : $"{review.CheckCount} to check, {review.UnreadCount} not read. Rating {review.Rating}.";
        IssueList.ItemsSource = issues;
    }

    private Border Row(ReviewIssue issue)
    {
        StackPanel body = new() { Spacing = 8 };
        body.Children.Add(Heading(issue));

        if (issue.Choices.Count > 0)
        {
            // Only the first MaxChoices choices become buttons.
            body.Children.Add(Choices(issue.Choices.Take(MaxChoices)));
        }
        if (issue.Search is not null)
        {
            body.Children.Add(SearchBox(issue));
        }
        if (issue.Enter is not null)
        {
            body.Children.Add(EntryBox(issue));
        }

        body.Children.Add(Verdicts(issue));

        // The cut-out sits beside the reading it came from.
        Grid layout = new() { ColumnDefinitions = new ColumnDefinitions("Auto,*") };
        // The cut-out gets no column set, so it lands in the Auto column; when there is none that
        // column takes no width.
        Border? cutOut = Pixels(issue);
        if (cutOut is not null)
        {
            layout.Children.Add(cutOut);
        }
        Grid.SetColumn(body, 1);
        layout.Children.Add(body);

        return new Border { Classes = { "card" }, Padding = new Avalonia.Thickness(12), Child = layout };
    }

    private static StackPanel Heading(ReviewIssue issue)
    {
        StackPanel panel = new() { Spacing = 2 };

        panel.Children.Add(new TextBlock
        {
            Classes = { "title" },
            Text = issue.Quality == MatchQuality.Missing ? issue.Label + " (not read)" : issue.Label
        });

        // With ReadText "12" and an empty Reading, the line reads: read "12", standing as nothing.
        string heard = issue.ReadText.Length > 0 ? "read \"" + issue.ReadText + "\"" : "nothing read";
        string said = issue.Reading.Length > 0 ? "standing as \"" + issue.Reading + "\"" : "standing as nothing";
        panel.Children.Add(new TextBlock { Classes = { "muted" }, Text = heard + ", " + said });

        return panel;
    }

    /// <summary>The cut-out the reading came from, beside the thing it was read as.</summary>
    private Border? Pixels(ReviewIssue issue)
    {
        ReadSource? source = issue.Source;
        if (source is null)
        {
            return null;
        }

        if (!pixels.TryGetValue(source, out Bitmap? picture))
        {
            // Each crop is decoded once per career and kept; one missing from the
            // prepared set is decoded here on the UI thread.
            picture = Decode(opened?.Shots.Crop(source));
            // A null result is stored too, so a crop that gave nothing is not decoded again on
            // every Draw.
            pixels[source] = picture;
        }

        if (picture is null)
        {
            return null;
        }

        return new Border
        {
            Margin = new Avalonia.Thickness(0, 0, 12, 0),
            CornerRadius = new Avalonia.CornerRadius(6),
            ClipToBounds = true,
            MaxWidth = 320,
            VerticalAlignment = Avalonia.Layout.VerticalAlignment.Top,
            Child = new Image
            {
                Source = picture,
                Stretch = Stretch.None,
                HorizontalAlignment = Avalonia.Layout.HorizontalAlignment.Left
            }
        };
    }

    /// <summary>
    /// No bytes give no bitmap; the stream is disposed once the Bitmap has been built from it.
    /// </summary>
    private static Bitmap? Decode(byte[]? png)
    {
        if (png is null)
        {
            return null;
        }

        using MemoryStream stream = new(png);
        return new Bitmap(stream);
    }

    private WrapPanel Choices(IEnumerable<ReviewChoice> choices)
    {
        WrapPanel panel = new() { Orientation = Avalonia.Layout.Orientation.Horizontal };
        foreach (ReviewChoice choice in choices)
        {
            panel.Children.Add(ChoiceButton(choice));
        }
        return panel;
    }

    /// <summary>
    /// A choice as a button, with its icon beside the name when it has one.
    /// </summary>
    private Button ChoiceButton(ReviewChoice choice)
    {
        Button button = new() { Margin = new Avalonia.Thickness(0, 0, 8, 8) };

        if (choice.Icon is { } icon)
        {
            // Ready is asked for the icon first; when it gives null, Fill loads it later.
            Image iconView = new()
            {
                Width = 24,
                Height = 24,
                Margin = new Avalonia.Thickness(0, 0, 8, 0),
                VerticalAlignment = Avalonia.Layout.VerticalAlignment.Center,
                Source = context.Icons.Ready(icon)
            };

            StackPanel body = new() { Orientation = Avalonia.Layout.Orientation.Horizontal };
            body.Children.Add(iconView);
            body.Children.Add(new TextBlock { Text = choice.Label, VerticalAlignment = Avalonia.Layout.VerticalAlignment.Center });
            button.Content = body;

            // Nothing was cached when this was drawn, so it is read now and dropped in.
            if (iconView.Source is null)
            {
                Fill(iconView, icon);
            }
        }
        else
        {
            button.Content = choice.Label;
        }

        // The click changes the issue, then Draw rebuilds every row, replacing this button.
        button.Click += (_, _) =>
        {
            choice.Apply();
            Draw();
        };
        return button;
    }

    /// <summary>
    /// Runs without being awaited; the image gets its source whenever the load finishes.
    /// </summary>
    private async void Fill(Image image, ReviewIcon icon)
    {
        image.Source = await context.Icons.LoadAsync(icon);
    }

    private StackPanel SearchBox(ReviewIssue issue)
    {
        WrapPanel results = new() { Orientation = Avalonia.Layout.Orientation.Horizontal };
        TextBox box = new() { PlaceholderText = "Search by name" };

        // Each change clears the old results and runs the search again; Row adds this box only
        // when Search is set.
        box.TextChanged += (_, _) =>
        {
            results.Children.Clear();
            // A null text is searched as an empty string.
            foreach (ReviewChoice choice in issue.Search!(box.Text ?? "").Take(MaxSearchResults))
            {
                results.Children.Add(ChoiceButton(choice));
            }
        };

        StackPanel panel = new() { Spacing = 8 };
        panel.Children.Add(box);
        panel.Children.Add(results);
        return panel;
    }

    private StackPanel EntryBox(ReviewIssue issue)
    {
        TextBox box = new()
        {
            PlaceholderText = issue.Kind == ReviewIssueKind.RaceOutcome ? "run, won" : "number",
            Text = issue.Reading,
            MaxWidth = 200,
            HorizontalAlignment = Avalonia.Layout.HorizontalAlignment.Left
        };

        Button set = new() { Content = "Set" };
        set.Click += (_, _) =>
        {
            // Row adds this box only when Enter is set; null text is passed as an empty string.
            issue.Enter!(box.Text ?? "");
            Draw();
        };

        StackPanel panel = new() { Orientation = Avalonia.Layout.Orientation.Horizontal, Spacing = 8 };
        panel.Children.Add(box);
        panel.Children.Add(set);
        return panel;
    }

    private StackPanel Verdicts(ReviewIssue issue)
    {
        StackPanel panel = new() { Orientation = Avalonia.Layout.Orientation.Horizontal, Spacing = 8 };

        // Each verdict button appears only when its delegate is set, so the panel can be empty.
        if (issue.Confirm is not null)
        {
            Button ok = new() { Content = "Reads right" };
            ok.Click += (_, _) => { issue.Confirm(); Draw(); };
            panel.Children.Add(ok);
        }

        if (issue.Drop is not null)
        {
            Button drop = new() { Content = "Leave it out" };
            drop.Classes.Add("danger");
            drop.Click += (_, _) => { issue.Drop(); Draw(); };
            panel.Children.Add(drop);
        }

        return panel;
    }

    private void OnEverythingChanged(object? sender, RoutedEventArgs args)
    {
        // A null, indeterminate check counts as off.
        everything = EverythingBox.IsChecked == true;

        // Before a career has opened, only the flag is stored; the next Draw uses it.
        if (opened is not null)
        {
            Draw();
        }
    }

    private async void OnSave(object? sender, RoutedEventArgs args) => await SaveAsync();

    /// <summary>
    /// Saving first means the edits are written before the next career replaces opened.
    /// </summary>
    private async void OnSaveAndNext(object? sender, RoutedEventArgs args)
    {
        await SaveAsync();
        await MoveAsync();
    }

    /// <summary>
    /// Moves on without calling ReviseAsync, so changes to this career are not written.
    /// </summary>
    private async void OnSkip(object? sender, RoutedEventArgs args) => await MoveAsync();

    private void OnDone(object? sender, RoutedEventArgs args) => Done?.Invoke();

    private async Task SaveAsync()
    {
        if (opened is not null)
        {
            await context.Library.ReviseAsync(opened);
            // The name logged is whatever UmaText shows at the time of saving.
            Logged?.Invoke("Saved " + UmaText.Text + ".");
            Draw();
        }
    }

    private async Task MoveAsync()
    {
        // On the last career, Done is raised and the position stays where it is.
        if (position + 1 >= pending.Count)
        {
            Done?.Invoke();
            return;
        }

        position++;
        await ShowCareerAsync();
    }
}
