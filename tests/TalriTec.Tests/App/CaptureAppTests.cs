/*
 * Drives the capture program's main window on Avalonia's headless platform against careers stored
 * in a temp folder. Each test first seeds careers through the capture services: blank PNG frames
 * plus hand-built screenshot readings go through the library's add path. It then writes a config
 * pointing at the same folder and opens MainWindow, steering it with raised clicks, key presses
 * and typed text. UI tests run inside Ui on the one shared headless session. The helpers pump the
 * dispatcher with RunJobs and force layout before they read controls, so bindings and handlers
 * have caught up by the time each assertion runs. The export and replace tests use the services
 * alone, with no window.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Headless;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Styling;
using Avalonia.Threading;
using Avalonia.VisualTree;
using Microsoft.Extensions.DependencyInjection;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;
using TalriTec.Abstractions;
using TalriTec.Capture.App;
using TalriTec.Capture.Library;
using TalriTec.Common.Models;
using TalriTec.Services.Veterans;

namespace TalriTec.Tests.App;

/// <summary>The capture program's window, driven on Avalonia's headless platform over careers seeded in a temp folder.</summary>
public sealed class CaptureAppTests : IDisposable
{
    /// <summary>
    /// OpenAsync writes each test's config to this one file before creating the window. The
    /// settings test reads the window's saved settings back from here.
    /// </summary>
    private static readonly string ConfigPath = Path.Combine(AppContext.BaseDirectory, "capture.json");
    /// <summary>
    /// The single region given to every value, grade, skill row and spark that the seeds build.
    /// </summary>
    private static readonly ReadRect Box = new(0.1, 0.1, 0.4, 0.2);
    /// <summary>
    /// xUnit builds a new instance for each test, so each test gets its own folder, and Dispose
    /// removes it.
    /// </summary>
    private readonly string root = Directory.CreateTempSubdirectory("capture-").FullName;

    /// <summary>
    /// Runs once for the type, before any test builds an ImageCache or the capture services, so
    /// every window and service here sees this site variable.
    /// </summary>
    static CaptureAppTests() => Environment.SetEnvironmentVariable(ImageCache.SiteVariable, "http://localhost:9/");

    /// <summary>
    /// The delete is recursive, so career folders, frames and stored records all go with the
    /// folder.
    /// </summary>
    public void Dispose() => Directory.Delete(root, true);

    /// <summary>
    /// The theme named in the config is applied to the whole Application once the window has
    /// loaded.
    /// </summary>
    [Fact]
    public Task WindowLoadsTheDatasetAndFollowsTheTheme() => Ui(async () =>
    {
        // Returns only after the Run tab's log reports the dataset, so later assertions see a
        // loaded window.
        var window = await OpenAsync(new CaptureConfig { Theme = "Dark" });
        Assert.Contains("Dataset loaded.", window.Run.LogBox.Text);
        Assert.Equal(ThemeVariant.Dark, Application.Current!.RequestedThemeVariant);
        window.Close();
    });

    /// <summary>
    /// Ember is seeded after Gale, so it is listed first. Gale's readings are all clean and its row
    /// offers Edit. Ember's low rating leaves one value to check, so its row offers Check.
    /// </summary>
    [Fact]
    public Task LibraryListsNewestFirstSearchesAndSelects() => Ui(async () =>
    {
        await SeedAsync(Gale(), Ember());
        var window = await LibraryAsync();
        var library = window.Library;
        Assert.Equal("2 captured, 1 to check", library.SummaryText.Text);
        Assert.True(library.ResolveButton.IsEnabled);
        Assert.Equal(["Ember Crown", "Gale Sonata"], Rows(window).Select(row => row.Name));
        Assert.StartsWith("Rating 50, 1 to check, ", Rows(window)[0].Detail);
        Assert.StartsWith("Rating 12000, read cleanly, ", Rows(window)[1].Detail);
        Assert.Equal(["Check", "Edit"], Rows(window).Select(row => row.Action));

        // The filter matches "gale" against "Gale Sonata" regardless of case. Select-all then
        // picks only the visible row.
        Type(library.SearchBox, "gale");
        Assert.Equal(["Gale Sonata"], Rows(window).Select(row => row.Name));
        library.SelectAllBox.IsChecked = true;
        Assert.Equal("1 selected", library.SelectionText.Text);
        // Clearing the search keeps Gale picked, now the second row. The select-all box unticks
        // because Ember, visible again, is not picked.
        Type(library.SearchBox, "");
        Assert.True(Rows(window)[1].IsPicked);
        Assert.False(library.SelectAllBox.IsChecked);
        library.SelectAllBox.IsChecked = true;
        Assert.Equal("2 selected", library.SelectionText.Text);
        window.Close();
    });

    /// <summary>
    /// View on the first row opens the newest career, Ember, at "1 of 2".
    /// </summary>
    [Fact]
    public Task ViewOpensTheUmaTabArrowsStepAndEscapeLeaves() => Ui(async () =>
    {
        await SeedAsync(Gale(), Ember());
        var window = await LibraryAsync();
        Click(Buttons(window.Library.CareerList, "View")[0]);
        Assert.Same(window.DetailsTab, window.Tabs.SelectedItem);
        Assert.Equal(("Ember Crown", "1 of 2"), (window.Details.NameText.Text, window.Details.PositionText.Text));
        Press(window, Key.Right);
        Assert.Equal(("Gale Sonata", "2 of 2"), (window.Details.NameText.Text, window.Details.PositionText.Text));
        // If the arrows wrapped, Right then Left would come back to "2 of 2". Ending at "1 of 2"
        // shows that a Right on the last career stays put.
        Press(window, Key.Right);
        Press(window, Key.Left);
        Assert.Equal("1 of 2", window.Details.PositionText.Text);
        Press(window, Key.Escape);
        Assert.Same(window.LibraryTab, window.Tabs.SelectedItem);
        // Leaving with Escape also disables the Details tab, so it can't be reached without
        // choosing a career.
        Assert.False(window.DetailsTab.IsEnabled);
        window.Close();
    });

    [Fact]
    public Task UmaTabShowsTheStoredRecord() => Ui(async () =>
    {
        // The edit runs right after the add and swaps the stored record for a copy with a two-card
        // deck. The second card is marked borrowed.
        await SeedAsync((records, career) => records.UpdateAsync(records.Find(career.VeteranId)! with
        {
            Deck = [new VeteranDeckCard(30001, 2, false), new VeteranDeckCard(30002, 4, true)],
        }), Gale());
        var window = await LibraryAsync();
        Click(Buttons(window.Library.CareerList, "View")[0]);
        var details = window.Details;
        Assert.Equal(("[Wind Over Meadows]", "Gale Sonata"), (details.TitleText.Text, details.NameText.Text));
        Assert.EndsWith("12000", details.RatingText.Text);
        var career = Texts(details.CareerBody);
        Assert.Contains("1200", career);
        Assert.Contains("Race record", career);
        Assert.Contains("20", career);
        // Deck cards show by their support name in brackets. The borrowed one adds ", borrowed",
        // and the slots left over read "Empty".
        Assert.Contains("[Tailwind Promise]", career);
        Assert.Contains("Ember Crown, borrowed", career);
        Assert.Contains("Empty", career);
        Assert.Contains("Straightaway Adept", Texts(details.SkillBody));
        Assert.Contains("Speed", Texts(details.SparkBody));
        // Gale's Inspiration reading has two Section rows, Trainee and Legacy, but three tabs
        // show. The third stands for a legacy slot with nothing in it.
        Assert.Equal(3, details.SparkTabs.Children.Count);
        Click((Button)details.SparkTabs.Children[1]);
        Assert.Contains("Power", Texts(details.SparkBody));
        Click((Button)details.SparkTabs.Children[2]);
        Assert.Contains("This legacy slot is empty.", Texts(details.SparkBody));
        window.Close();
    });

    [Fact]
    public Task CheckAndResolveOpenTheReview() => Ui(async () =>
    {
        await SeedAsync(Gale(), Ember());
        var window = await LibraryAsync();
        // Ember's row offers Check, not Edit, so the first Edit button belongs to Gale.
        Click(Buttons(window.Library.CareerList, "Edit")[0]);
        await Until(() => window.Review.UmaText.Text == "Gale Sonata");
        Assert.Same(window.ReviewTab, window.Tabs.SelectedItem);
        // Opened with Edit on a settled career, the review starts with the everything box ticked.
        // Opened by Resolve, it starts unticked.
        Assert.True(window.Review.EverythingBox.IsChecked);
        Press(window, Key.Escape);
        Assert.Same(window.LibraryTab, window.Tabs.SelectedItem);

        // Resolve walks only the careers that still have something to check, so Ember is "Career 1
        // of 1".
        Click(window.Library.ResolveButton);
        await Until(() => window.Review.UmaText.Text == "Ember Crown");
        Assert.Equal("Career 1 of 1", window.Review.PositionText.Text);
        Assert.False(window.Review.EverythingBox.IsChecked);
        window.Close();
    });

    [Fact]
    public Task ReviewAnswersChangeTheReadingAndSave() => Ui(async () =>
    {
        await SeedAsync(Ember());
        var window = await LibraryAsync();
        Click(window.Library.ResolveButton);
        var review = window.Review;
        await Until(() => review.UmaText.Text == "Ember Crown");
        // Setting the rating below drops "to check" to 0 while "not read" stays 1. So the rating
        // of 50 is the value to check, and the unmatched skill is the one not read.
        Assert.Equal("1 to check, 1 not read. Rating 50.", review.CountsText.Text);
        // At least one issue shows an image with a source, the part of a seeded frame where the
        // value was read.
        Assert.Contains(Visuals<Avalonia.Controls.Image>(review.IssueList), image => image.Source is not null);

        var rating = Card(review, "Rating");
        // The rating card's first text box takes the new value, and Set applies it to the reading.
        Type(Visuals<TextBox>(rating)[0], "4321");
        Click(Buttons(rating, "Set")[0]);
        Assert.StartsWith("0 to check, 1 not read. Rating 4321.", review.CountsText.Text);

        var skill = Card(review, "Skill");
        var search = Visuals<TextBox>(skill)[0];
        // Typing into the skill card's search lists matching skills as buttons, and picking one
        // answers the unread skill.
        Type(search, "corner");
        Click(Buttons(skill, "Corner Recovery")[0]);
        Assert.Equal("Nothing left to check. Rating 4321.", review.CountsText.Text);

        Click(review.SaveButton);
        await Until(() => window.Run.LogBox.Text!.Contains("Saved Ember Crown."));
        // StoredAsync reads the stored careers and records through fresh services rather than the
        // window's library.
        var (careers, records) = await StoredAsync();
        Assert.True(careers.Single().IsSettled);
        Assert.Equal(4321, records.Single(record => record.Origin == VeteranOrigin.Career).Rating);
        Assert.Contains(200022, records.Single(record => record.Origin == VeteranOrigin.Career).SkillIds);
        window.Close();
    });

    [Fact]
    public Task ReviewSkipsMovesOnAndShowsMissingScreenshots() => Ui(async () =>
    {
        // The second career reuses Ember's readings under another name and title, so both need
        // checking.
        await SeedAsync(Ember(), Ember("Tidal Verse", "[Harbor Lights]"));
        // The second career's record stays stored, but its frames are gone.
        Directory.Delete(Path.Combine(root, "career-1"), true);
        var window = await LibraryAsync();
        Click(window.Library.ResolveButton);
        var review = window.Review;
        await Until(() => review.UmaText.Text == "Ember Crown");
        // The verdict buttons are counted first, so the count after "Leave it out" can show that
        // the skill's issue left the list.
        var verdicts = Buttons(review.IssueList, "Reads right").Count + Buttons(review.IssueList, "Leave it out").Count;
        Click(Buttons(Card(review, "Rating"), "Reads right")[0]);
        Assert.StartsWith("0 to check", review.CountsText.Text);
        Click(Buttons(Card(review, "Skill"), "Leave it out")[0]);
        Assert.True(Buttons(review.IssueList, "Reads right").Count + Buttons(review.IssueList, "Leave it out").Count < verdicts);

        // Next saves the current career, as the log checked below shows, and opens the next one.
        Click(review.NextButton);
        await Until(() => review.UmaText.Text == "Screenshots missing");
        Assert.Equal("Career 2 of 2", review.PositionText.Text);
        // With no frames to review, only Skip stays enabled.
        Assert.Equal((false, false, true), (review.SaveButton.IsEnabled, review.NextButton.IsEnabled, review.SkipButton.IsEnabled));
        Assert.Contains("Saved Ember Crown.", window.Run.LogBox.Text);

        Click(review.SkipButton);
        await Until(() => ReferenceEquals(window.Tabs.SelectedItem, window.LibraryTab));
        // The skipped career is not saved, so the library still counts one to check.
        await Until(() => window.Library.SummaryText.Text == "2 captured, 1 to check");
        window.Close();
    });

    [Fact]
    public Task AnIconThatCouldNotBeDecodedIsReadAgain() => Ui(async () =>
    {
        // The cache works over the test folder and is disposed when the test ends.
        using var cache = new ImageCache(root);
        var icons = new IconLoader(cache);
        var file = Path.Combine(root, "icon.png");
        await File.WriteAllBytesAsync(file, [1, 2, 3]);
        // Three bytes are not a PNG, so the load returns null rather than throwing.
        Assert.Null(await icons.LoadAssetAsync("icon.png"));
        await SaveFrameAsync(file);
        // Once a valid PNG replaces the file, the same asset name decodes, so the earlier null was
        // not kept for it.
        Assert.NotNull(await icons.LoadAssetAsync("icon.png"));
    });

    [Fact]
    public Task RereadReadsEveryCareerAgain() => Ui(async () =>
    {
        await SeedAsync(Gale(), Ember());
        var window = await LibraryAsync();
        Click(window.Library.RereadButton);
        // Waits until the library reports that both careers were read again.
        await Until(() => window.Library.SelectionText.Text == "Read 2 careers again");
        // The seeded frames are blank, so reading them again finds no details screen on any.
        Assert.Equal("2 captured, 2 to check", window.Library.SummaryText.Text);
        Assert.All(Rows(window), row => Assert.StartsWith("Rating 0, 0 to check, 2 not read, ", row.Detail));
        window.Close();
    });

    /// <summary>
    /// Filtered to Ember and all selected, the first click only changes the button's label, with
    /// the count. The store and the summary stay as they were.
    /// </summary>
    [Fact]
    public Task DeleteArmsOnTheFirstClickAndRemovesOnTheSecond() => Ui(async () =>
    {
        await SeedAsync(Gale(), Ember());
        var window = await LibraryAsync();
        var library = window.Library;
        Type(library.SearchBox, "ember");
        library.SelectAllBox.IsChecked = true;
        Click(library.DeleteButton);
        Assert.Equal("Delete 1 and their screenshots", library.DeleteButton.Content);
        Assert.Equal("2 captured, 1 to check", library.SummaryText.Text);
        // The second click deletes Ember's record and its folder, career-1, and keeps Gale's
        // folder, career-0.
        Click(library.DeleteButton);
        await Until(() => library.SummaryText.Text == "1 captured, 0 to check");
        // The search still reads "ember", so with Ember gone no row is visible.
        Assert.DoesNotContain(Visuals<ListBoxItem>(library.CareerList), item => item.IsVisible);
        Assert.False(Directory.Exists(Path.Combine(root, "career-1")));
        Assert.True(Directory.Exists(Path.Combine(root, "career-0")));
        var (_, records) = await StoredAsync();
        Assert.Single(records, record => record.Origin == VeteranOrigin.Career);
        window.Close();
    });

    [Fact]
    public async Task ExportWritesABundleTheSiteReadsBack()
    {
        var zip = Path.Combine(root, "veterans.zip");
        // The services are disposed when this block closes, before the bundle is opened for
        // reading.
        await using (var services = CaptureServices.Build(new CaptureConfig { OutputDirectory = root }))
        {
            var library = services.GetRequiredService<CaptureLibrary>();
            var resolver = services.GetRequiredService<CareerResolver>();
            await library.LoadAsync();
            var careers = new[] { await AddAsync(library, 0, Gale()), await AddAsync(library, 1, Ember()) };
            // The resolver's stamp goes into the bundle with both careers, and WriteAsync returns
            // 1 for these two.
            Assert.Equal(1, await BundleWriter.WriteAsync(zip, library, careers, await resolver.StampAsync(), default));
        }

        using var reader = VeteranBundleReader.Open(File.OpenRead(zip));
        var (settled, doubtful) = (reader.Bundle.Careers[0], reader.Bundle.Careers[1]);
        // The settled career is bundled with its record and no screenshots.
        Assert.Equal((12000, (string?)null), (settled.Record.Rating, settled.Shots));
        // The career to check carries both of its readings, and at least one readable frame.
        Assert.Equal(2, reader.ReadingsOf(doubtful).Count);
        Assert.NotNull(reader.FrameOf(doubtful, reader.FilesOf(doubtful)[0]));
        // Gale's Inspiration sparks include a Legacy section, and one lineage record is bundled.
        Assert.Single(reader.Bundle.Lineage);
    }

    [Fact]
    public async Task StoringTheSameCareerAgainReplacesIt()
    {
        await using var services = CaptureServices.Build(new CaptureConfig { OutputDirectory = root });
        var library = services.GetRequiredService<CaptureLibrary>();
        await library.LoadAsync();
        // Adding Gale again from a second folder counts as the same career, not as a new one.
        var first = await AddAsync(library, 0, Gale());
        var again = await AddAsync(library, 1, Gale());
        Assert.Equal(first.VeteranId, Assert.Single(library.Captured).VeteranId);
        // The stored career under the first one's key is now the second add's object, and the
        // first add's folder is gone.
        Assert.Same(again, library.Find(first.Key));
        Assert.False(Directory.Exists(Path.Combine(root, "career-0")));
        // The parent, of no known card, is filed anew; the replaced record's lineage record goes.
        var lineage = Assert.Single(library.Records.Umas, uma => uma.Origin == VeteranOrigin.Lineage);
        Assert.Equal(lineage.Id, library.Records.Find(first.VeteranId)!.ParentIds[0]);
    }

    /// <summary>
    /// The config starts with "Pause" as the abort key, which saving refuses.
    /// </summary>
    [Fact]
    public Task SettingsRefuseAKeyApplyTheThemeLiveAndSave() => Ui(async () =>
    {
        var window = await OpenAsync(new CaptureConfig { AbortKey = "Pause" });
        var settings = window.Settings;
        Click(settings.SaveButton);
        Assert.StartsWith("\"Pause\" cannot be the abort key.", settings.SavedText.Text);

        // Clicking the abort key button makes it wait for the next key press instead.
        Click(settings.AbortKeyButton);
        Assert.Equal("Press a key", settings.AbortKeyButton.Content);
        Press(settings, Key.PrintScreen);
        Assert.StartsWith("PrintScreen cannot be the abort key.", settings.SavedText.Text);
        // NumPad7 is accepted and shown as "7". PrintScreen, pressed before it, is refused and
        // leaves the button waiting.
        Press(settings, Key.NumPad7);
        Assert.Equal("7", settings.AbortKeyButton.Content);

        // Picking a theme applies it at once, before any save.
        settings.ThemeBox.SelectedItem = "Light";
        Assert.Equal(ThemeVariant.Light, Application.Current!.RequestedThemeVariant);
        settings.MaxCareersBox.Value = 5;
        // A minimum rating of 0 is saved as no minimum and comes back null.
        settings.MinRatingBox.Value = 0;
        Click(settings.SaveButton);
        Assert.Equal("Saved.", settings.SavedText.Text);
        Assert.EndsWith("Settings saved.", window.Run.LogBox.Text);
        var saved = CaptureConfig.Load(ConfigPath);
        Assert.Equal(("7", "Light", 5, (int?)null), (saved.AbortKey, saved.Theme, saved.MaxCareers, saved.MinRating));
        // VirtualKey turns the saved name back into the code 0x37.
        Assert.Equal(0x37, CaptureConfig.VirtualKey(saved.AbortKey));
        // The written JSON holds no "outputPath" key.
        Assert.DoesNotContain("outputPath", File.ReadAllText(ConfigPath));
        window.Close();
    });

    // Through the overload for a task with a result, which runs the dispatcher until the test's task ends.
    private static Task<bool> Ui(Func<Task> test) =>
        HeadlessApp.Session.Dispatch(async () => { await test(); return true; }, CancellationToken.None);

    /// <summary>
    /// Every window writes its careers to this test's folder, whatever config the test passes.
    /// </summary>
    private async Task<MainWindow> OpenAsync(CaptureConfig config)
    {
        config.OutputDirectory = root;
        config.Save(ConfigPath);
        var window = new MainWindow();
        window.Show();
        await Until(() => window.Run.LogBox.Text?.Contains("Dataset loaded.") == true);
        return window;
    }

    /// <summary>
    /// Opens with a default config, switches to the library tab and waits until its summary has
    /// been filled in.
    /// </summary>
    private async Task<MainWindow> LibraryAsync()
    {
        var window = await OpenAsync(new CaptureConfig());
        window.Tabs.SelectedItem = window.LibraryTab;
        await Until(() => window.Library.SummaryText.Text!.Contains("captured"));
        return window;
    }

    /// <summary>Stores careers through the library's add path, each in its own folder, the first captured first.</summary>
    private Task SeedAsync(params ScreenshotReading[][] careers) => SeedAsync(null, careers);

    /// <summary>
    /// Builds its own services over the test folder, apart from any window's, and disposes them
    /// when seeding ends. Careers are added in argument order, each into its own indexed folder.
    /// </summary>
    private async Task SeedAsync(Func<VeteranState, CapturedCareer, Task>? edit, params ScreenshotReading[][] careers)
    {
        await using var services = CaptureServices.Build(new CaptureConfig { OutputDirectory = root });
        var library = services.GetRequiredService<CaptureLibrary>();
        await library.LoadAsync();
        for (var index = 0; index < careers.Length; index++)
        {
            var career = await AddAsync(library, index, careers[index]);
            // The edit, when given, runs after each add with the stored records and that career.
            // With no edit the await finishes at once.
            await (edit?.Invoke(library.Records, career) ?? Task.CompletedTask);
            // The short pause spaces the adds in time. The library test expects the last one added
            // to be listed first.
            await Task.Delay(5);
        }
    }

    /// <summary>
    /// Writes one blank frame per reading and lists each in a manifest with its tab and reading. It
    /// then stores the folder through the library's add path and returns the stored career.
    /// </summary>
    private async Task<CapturedCareer> AddAsync(CaptureLibrary library, int index, ScreenshotReading[] shots)
    {
        var folder = Path.Combine(root, $"career-{index}");
        Directory.CreateDirectory(folder);
        List<CareerManifestShot> manifest = [];
        foreach (var shot in shots)
        {
            // File names take the shot's place and tab. Gale gives "00-CareerInfo.png" and
            // "01-Inspiration.png".
            var file = $"{manifest.Count:00}-{shot.Tab}.png";
            await SaveFrameAsync(Path.Combine(folder, file));
            manifest.Add(new CareerManifestShot(file, shot.Tab, shot));
        }

        return await library.AddAsync(folder, new CareerManifest(ScreenshotContract.Version, manifest), default);
    }

    /// <summary>A plain frame, a PNG of one colour.</summary>
    private static async Task SaveFrameAsync(string path)
    {
        // A valid 40 by 30 PNG of one colour, with nothing on it for a reread to find.
        using var frame = new Image<Rgba32>(40, 30, new Rgba32(200, 60, 60));
        await frame.SaveAsPngAsync(path);
    }

    /// <summary>What a new start of the program finds, once the records are written (400 ms after the last change, later on a cold start).</summary>
    private async Task<(IReadOnlyList<CapturedCareer>, IReadOnlyList<Veteran>)> StoredAsync()
    {
        // Waits out the delay before records are written, then loads everything through fresh
        // services, as a new start of the program would.
        await Task.Delay(1500);
        await using var services = CaptureServices.Build(new CaptureConfig { OutputDirectory = root });
        var library = services.GetRequiredService<CaptureLibrary>();
        await library.LoadAsync();
        return (library.Captured, library.Records.Umas);
    }

    /// <summary>A settled career: every value read cleanly, on the career info and inspiration tabs.</summary>
    private static ScreenshotReading[] Gale() =>
    [
        Reading("Gale Sonata", "[Wind Over Meadows]", "12000", "CareerInfo") with
        {
            Races = Value("20"),
            Wins = Value("8"),
        },
        Reading("Gale Sonata", "[Wind Over Meadows]", "12000", "Inspiration") with
        {
            Sparks =
            [
                Spark("Trainee", "Section", 0, 0, 0), Spark("Speed", "Stat", 3, 20, 0), Spark("Turf", "Aptitude", 2, 20, 1),
                Spark("Straightaway Adept", "White", 1, 40, 0), Spark("Legacy", "Section", 0, 60, 0),
                Spark("Power", "Stat", 2, 80, 0), Spark("Corner Recovery", "White", 2, 100, 0),
            ],
        },
    ];

    /// <summary>A career to check: a rating below any real one, and a skill that matches nothing.</summary>
    private static ScreenshotReading[] Ember(string name = "Ember Crown", string title = "[Crimson Pace]") =>
    [
        Reading(name, title, "50", "CareerInfo"),
        Reading(name, title, "50", "Skills") with { Skills = [new ReadSkillRow("Qwxzv Blorp", 1, "○", 0.9, 0.9, Box)] },
    ];

    /// <summary>
    /// The name, title and rating texts vary by career. Stats and grades are the same for every
    /// reading. Only a CareerInfo reading carries the Straightaway Adept skill row.
    /// </summary>
    private static ScreenshotReading Reading(string name, string title, string rating, string tab) => new(
        true, false, Value(name), Value(title), Value(rating),
        [Value("1200"), Value("800"), Value("900"), Value("500"), Value("600")],
        [.. VeteranBuild.Names.Select(grade => new ReadGrade(grade, "A", "A", 0.9, Box))],
        tab == "CareerInfo" ? [new ReadSkillRow("Straightaway Adept", 1, "○", 0.9, 0.9, Box)] : [],
        Box) { Tab = tab };

    /// <summary>
    /// Every seeded value has the same 0.95 and the shared Box, so values differ only in their
    /// text.
    /// </summary>
    private static ReadValue Value(string text) => new(text, 0.95, Box);

    /// <summary>
    /// ContentY places a spark row down the page, and column places it across. In Gale, Speed and
    /// Turf share y 20, in columns 0 and 1.
    /// </summary>
    private static ReadSparkRow Spark(string text, string kind, int stars, double y, int column) =>
        new(text, kind, stars, 0.9, 0.9, 0, column, Box) { ContentY = y };

    /// <summary>
    /// Polls up to 1000 times at 10 ms, running queued UI jobs after each wait. The final assertion
    /// fails the test if the condition never held.
    /// </summary>
    private static async Task Until(Func<bool> done)
    {
        for (var tries = 0; tries < 1000 && !done(); tries++)
        {
            await Task.Delay(10);
            Dispatcher.UIThread.RunJobs();
        }

        Assert.True(done());
    }

    /// <summary>
    /// Runs queued jobs first so a search or a delete has reached the list, then copies the bound
    /// rows.
    /// </summary>
    private static List<TalriTec.Capture.App.Views.LibraryRow> Rows(MainWindow window)
    {
        Dispatcher.UIThread.RunJobs();
        return [.. window.Library.CareerList.ItemsSource!.Cast<TalriTec.Capture.App.Views.LibraryRow>()];
    }

    /// <summary>The issue card in the review's list whose heading starts with this label.</summary>
    private static Control Card(TalriTec.Capture.App.Views.ReviewView review, string label) =>
        Visuals<Border>(review.IssueList).First(card => card.Classes.Contains("card")
            && Visuals<TextBlock>(card).First().Text!.StartsWith(label));

    /// <summary>
    /// Running jobs and laying out the window first brings newly added controls into the visual
    /// tree before it is searched.
    /// </summary>
    private static List<T> Visuals<T>(Visual root)
    {
        Dispatcher.UIThread.RunJobs();
        (TopLevel.GetTopLevel(root) as Window)?.UpdateLayout();
        return [.. root.GetVisualDescendants().OfType<T>()];
    }

    /// <summary>
    /// A label can be the button's string content, a TextBlock anywhere in its content's visual
    /// tree, or a TextBlock child of a panel content.
    /// </summary>
    private static List<Button> Buttons(Visual root, string label) =>
        [.. Visuals<Button>(root).Where(button => button.Content as string == label
            || (button.Content as Visual)?.GetVisualDescendants().OfType<TextBlock>().Any(text => text.Text == label) == true
            || (button.Content as Panel)?.Children.OfType<TextBlock>().Any(text => text.Text == label) == true)];

    /// <summary>
    /// The texts are joined with "|", so a Contains check finds text in any block.
    /// </summary>
    private static string Texts(Visual root) => string.Join("|", Visuals<TextBlock>(root).Select(text => text.Text));

    /// <summary>
    /// Running jobs after setting the text lets text-changed handlers, such as the library's
    /// filter, finish before the next step.
    /// </summary>
    private static void Type(TextBox box, string text)
    {
        box.Text = text;
        Dispatcher.UIThread.RunJobs();
    }

    /// <summary>
    /// Raises Click directly on the button, with no pointer input.
    /// </summary>
    private static void Click(Button button) => button.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));

    /// <summary>
    /// Raises KeyDown on the target, so handlers there and on its ancestors, such as the window,
    /// receive it.
    /// </summary>
    private static void Press(Interactive target, Key key) =>
        target.RaiseEvent(new KeyEventArgs { RoutedEvent = InputElement.KeyDownEvent, Key = key });
}

/// <summary>The capture program on the headless platform; one session runs every window test on its UI thread.</summary>
public static class HeadlessApp
{
    /// <summary>
    /// StartNew takes the app builder from this type's BuildAvaloniaApp, and every Ui call runs on
    /// this session's UI thread.
    /// </summary>
    public static readonly HeadlessUnitTestSession Session = HeadlessUnitTestSession.StartNew(typeof(HeadlessApp));

    /// <summary>
    /// Uses the real App with Skia rendering rather than headless drawing.
    /// </summary>
    public static AppBuilder BuildAvaloniaApp() => AppBuilder.Configure<TalriTec.Capture.App.App>()
        .UseSkia().UseHeadless(new AvaloniaHeadlessPlatformOptions { UseHeadlessDrawing = false });
}
