using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Platform.Storage;
using Avalonia.VisualTree;
using TalriTec.Capture.Library;
using TalriTec.Services.Veterans;

namespace TalriTec.Capture.App.Views;

/// <summary>
/// The careers already captured, each beside the icon of its uma, selected
/// and exported and removed as a whole. A selection names a career, not a
/// row, so filtering a row away keeps its tick.
/// </summary>
public partial class LibraryView : UserControl
{
    private CaptureContext? context;
    private readonly List<LibraryRow> rows = new();
    private readonly HashSet<string> picked = new();
    private bool stale = true;
    private bool armed;
    private bool syncing;

    public LibraryView() => InitializeComponent();

    /// <summary>Asked to open the career behind a row in the resolve view.</summary>
    public event Action<CapturedCareer>? CareerOpened;

    /// <summary>
    /// Asked to show one career and the ones listed around it, without
    /// reading anything new. The first argument is the list shown, the
    /// second the index of the one asked for.
    /// </summary>
    public event Action<IReadOnlyList<CapturedCareer>, int>? CareerViewed;

    /// <summary>A line for the shared log.</summary>
    public event Action<string>? Logged;

    public void Invalidate() => stale = true;

    /// <summary>Shares the loaded library and services with this view.</summary>
    public void Attach(CaptureContext shared) => context = shared;

    /// <summary>
    /// The careers, newest first. Loaded the first time and after
    /// <see cref="Invalidate"/>; otherwise what is shown stays.
    /// </summary>
    public async Task ShowAsync()
    {
        if (!stale) return;

        SummaryText.Text = "Loading...";
        var outcome = await context!.ReadyAsync();
        if (!outcome.Ready)
        {
            SummaryText.Text = "Nothing loaded.";
            Logged?.Invoke(outcome.Message);
            return;
        }

        stale = false;
        Draw();
    }

    /// <summary>Ignore what is on screen and read the folder again.</summary>
    public async Task ReloadAsync()
    {
        stale = true;
        await ShowAsync();
    }

    private void Draw()
    {
        var query = (SearchBox.Text ?? "").Trim();
        var library = context!.Library;

        picked.IntersectWith(library.Captured.Select(career => career.VeteranId));
        // Rebound so the rows under them are remade with the filter applied; let go of before the
        // rows change, as the list cannot see a change made under it.
        CareerList.ItemsSource = null;
        rows.Clear();
        rows.AddRange(library.Captured
            .Where(career => query.Length == 0 || UmaName(career).Contains(query, StringComparison.OrdinalIgnoreCase))
            .OrderByDescending(career => career.CapturedAt)
            .Select(Row));

        CareerList.ItemsSource = rows;

        EmptyText.IsVisible = rows.Count == 0;
        EmptyText.Text = library.Captured.Count == 0
            ? "Nothing captured yet."
            : "No captured career matches that.";

        var doubtful = library.Captured.Count(career => !career.IsSettled);
        SummaryText.Text = $"{library.Captured.Count} captured, {doubtful} to check";
        ResolveButton.IsEnabled = doubtful > 0;

        ShowSelection();
        LoadIcons();
    }

    /// <summary>
    /// The uma icons, loaded after the list is drawn and only for the rows
    /// that lack one, so the list is already here while they arrive.
    /// </summary>
    private async void LoadIcons()
    {
        foreach (var row in rows.ToList())
        {
            if (row.CardId > 0 && row.Icon == null)
            {
                row.Icon = await context!.Icons.LoadAsync(new ReviewIcon(ReviewIconKind.Card, row.CardId));
            }
        }
    }

    private LibraryRow Row(CapturedCareer career)
    {
        var veteran = context!.Library.Records.Find(career.VeteranId);
        var name = UmaName(career);

        return new LibraryRow(
            career,
            veteran?.CardId ?? 0,
            name.Length > 0 ? name : "Uma not identified",
            Detail(career, veteran?.Rating ?? 0))
        { IsPicked = picked.Contains(career.VeteranId) };
    }

    private string UmaName(CapturedCareer career)
    {
        var veteran = context!.Library.Records.Find(career.VeteranId);
        var card = veteran == null ? "" : context!.Resolver.CardName(veteran.CardId);
        return card.Length > 0 ? card : career.Key.Name;
    }

    private static string Detail(CapturedCareer career, int rating)
    {
        var state = career.IsSettled ? "read cleanly" : $"{career.Doubtful} to check, {career.Unread} not read";
        return $"Rating {rating}, {state}, captured {career.CapturedAt.LocalDateTime:yyyy-MM-dd HH:mm}";
    }

    /// <summary>The ticked careers, in the order they sit.</summary>
    private IReadOnlyList<CapturedCareer> Selected()
    {
        return context!.Library.Captured.Where(career => picked.Contains(career.VeteranId)).ToList();
    }

    /// <summary>
    /// What the check boxes amount to, and what may be done with them. The
    /// header box looks at the careers the filter is showing rather than
    /// every pick.
    /// </summary>
    private void ShowSelection()
    {
        var count = picked.Count;
        SelectionText.Text = count > 0 ? $"{count} selected" : "";
        DeleteButton.IsEnabled = count > 0;
        ExportButton.IsEnabled = count > 0;
        DeleteButton.Content = armed ? $"Delete {count} and their screenshots" : "Delete selected";

        syncing = true;
        SelectAllBox.IsChecked = rows.Count > 0 && rows.TrueForAll(row => row.IsPicked);
        syncing = false;
    }

    private void OnPickChanged(object? sender, RoutedEventArgs e)
    {
        if (syncing || sender is not CheckBox box || box.DataContext is not LibraryRow row)
        {
            return;
        }

        var pick = box.IsChecked == true;
        if (pick == picked.Contains(row.Career.VeteranId))
        {
            return;
        }

        row.IsPicked = pick;
        if (pick)
        {
            picked.Add(row.Career.VeteranId);
        }
        else
        {
            picked.Remove(row.Career.VeteranId);
        }

        armed = false;
        ShowSelection();
    }

    private void OnSelectAllChanged(object? sender, RoutedEventArgs e)
    {
        if (syncing)
        {
            return;
        }

        var pick = SelectAllBox.IsChecked == true;
        syncing = true;
        foreach (var row in rows)
        {
            row.IsPicked = pick;
            if (pick)
            {
                picked.Add(row.Career.VeteranId);
            }
            else
            {
                picked.Remove(row.Career.VeteranId);
            }
        }
        syncing = false;

        armed = false;
        ShowSelection();
    }

    private void OnSearchChanged(object? sender, TextChangedEventArgs e)
    {
        if (!stale)
        {
            Draw();
        }
    }

    private void OnOpenCareer(object? sender, RoutedEventArgs e)
    {
        if (sender is Button { DataContext: LibraryRow row })
        {
            CareerOpened?.Invoke(row.Career);
        }
    }

    private void OnViewCareer(object? sender, RoutedEventArgs e)
    {
        if (sender is Button { DataContext: LibraryRow row })
        {
            View(row);
        }
    }

    private void OnRowViewed(object? sender, Avalonia.Input.TappedEventArgs e)
    {
        if (sender is not Control { DataContext: LibraryRow row })
        {
            return;
        }

        // A double tap on one of the row's buttons belongs to the button.
        if (e.Source is not Avalonia.Visual source ||
            source.FindAncestorOfType<Button>(includeSelf: true) != null)
        {
            return;
        }

        View(row);
    }

    private void View(LibraryRow row)
    {
        var index = rows.IndexOf(row);
        CareerViewed?.Invoke(new List<CapturedCareer>(rows.Select(shown => shown.Career)), Math.Max(index, 0));
    }

    /// <summary>
    /// Asks the resolve view for every career still to check rather than one.
    /// </summary>
    private void OnResolveAll(object? sender, RoutedEventArgs e) => CareerOpened?.Invoke(null!);

    /// <summary>
    /// Reads every captured career again, showing how far it has got.
    /// </summary>
    private async void OnReread(object? sender, RoutedEventArgs e)
    {
        RereadButton.IsEnabled = false;
        SummaryText.Text = "Reading every career again...";
        var library = context!.Library;
        var progress = new Progress<int>(done =>
            SummaryText.Text = $"Reading every career again... {done} of {library.Captured.Count}");

        try
        {
            var changed = await Task.Run(() => library.RereadAsync(progress));
            Draw();
            SelectionText.Text = $"Read {changed} careers again";
        }
        finally
        {
            RereadButton.IsEnabled = true;
        }
    }

    private async void OnExport(object? sender, RoutedEventArgs e)
    {
        var top = TopLevel.GetTopLevel(this);
        if (top == null)
        {
            return;
        }

        var file = await top.StorageProvider.SaveFilePickerAsync(new FilePickerSaveOptions
        {
            Title = "Export captured careers",
            SuggestedFileName = $"veterans-{DateTime.Now:yyyyMMdd-HHmm}.zip",
            DefaultExtension = "zip",
            FileTypeChoices =
            [
                new FilePickerFileType("Zip archive") { Patterns = ["*.zip"] },
            ],
        });

        var path = file?.TryGetLocalPath();
        if (path == null)
        {
            return;
        }

        SummaryText.Text = "Exporting...";
        var careers = Selected();
        var library = context!.Library;

        DatasetStamp stamp = await context!.Resolver.StampAsync();

        var withScreenshots = await Task.Run(() => BundleWriter.WriteAsync(
            path, library, careers, stamp, CancellationToken.None));

        Draw();
        SelectionText.Text = withScreenshots == 0
            ? $"Exported {careers.Count}, all read cleanly"
            : $"Exported {careers.Count}, {withScreenshots} with screenshots";
    }

    private async void OnDelete(object? sender, RoutedEventArgs e)
    {
        // Two clicks, so a stray one deletes nothing.
        if (!armed)
        {
            armed = true;
            ShowSelection();
            return;
        }

        foreach (var career in Selected())
        {
            await context!.Library.ForgetAsync(career, true);
        }

        armed = false;
        Draw();
    }
}
