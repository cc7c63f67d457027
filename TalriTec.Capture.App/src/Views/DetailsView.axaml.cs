using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using Avalonia.Platform;
using TalriTec.Abstractions;
using TalriTec.Capture.Library;
using TalriTec.Common.Models;
using TalriTec.Services;
using TalriTec.Services.Cm;
using TalriTec.Services.Veterans;

namespace TalriTec.Capture.App.Views;

/// <summary>
/// The same read as the review popup, fit to stay beside the temporary trackers nursery
/// keeps on screen: a second copy of popup work would drift the first time either changed.
/// This pane carries the review's own show-one-at-a-time shape instead, only wider, with
/// the previous and next veteran on either side so the records read in run-out order.
/// </summary>
public sealed partial class DetailsView : UserControl
{
    private const double DeckTileWidth = 132, GradeTileWidth = 98;

    /// <summary>
    /// One card portrait, at the size the library serves its thumbs. The tile is all image
    /// above its controls row, so its height is what the deck strip hangs off.
    /// </summary>
    private const int CardWidth = 112, CardHeight = 149, LimitBreaks = 4;

    /// <summary>
    /// Tile width for a ranking badge, which keeps its 460x100 proportions: the popup's
    /// 114px height was sized for its own wide fields and would print two ranks huge in the
    /// left field this pane has. The tooltip carries the names the picture no longer does.
    /// </summary>
    private const int BadgeWidth = 154;

    /// <summary>Columns each spark kind wraps into; whites alone outnumber the two above them.</summary>
    private const int SparkColumns = 2;

    /// <summary>Stat sprite file for each blue spark key, in the order the stats are listed.</summary>
    private static readonly Dictionary<string, string> BlueSparkIcons = LegacySparks.BlueKeys
        .Select((key, index) => (key, CmFormatters.Stats[index].Icon))
        .ToDictionary(pair => pair.key, pair => pair.Icon);

    private static readonly Dictionary<string, Bitmap?> Sprites = new();

    private CaptureContext context;
    private readonly List<CapturedCareer> careers = [];
    private int position;

    /// <summary>Which spark pool tab is showing: the veteran first, then each legacy.</summary>
    private int sparkSlot;
    private List<SparkOwner> pool = [];

    /// <summary>
    /// Bumps on every draw. The sprites arrive asynchronously, and a veteran stepped past
    /// while one is still in flight would otherwise paint its icons into the next read.
    /// </summary>
    private int drawing;

    /// <summary>Fires when the user is done here and wants the library back.</summary>
    public event Action? Done;

    public DetailsView() => InitializeComponent();

    public void Attach(CaptureContext shared) => context = shared;

    /// <summary>Loads the veterans in run-out order and shows the one that was opened.</summary>
    public bool Load(IReadOnlyList<CapturedCareer> ordered, int index)
    {
        careers.Clear();
        careers.AddRange(ordered);
        if (careers.Count == 0) return false;
        position = Math.Clamp(index, 0, careers.Count - 1);
        Draw();
        return true;
    }

    public void Step(int offset)
    {
        var next = position + offset;
        if (careers.Count == 0 || next < 0 || next >= careers.Count) return;
        position = next;
        Draw();
    }

    private void Draw()
    {
        drawing++;
        var career = careers[position];
        var record = context.Library.Records.Find(career.VeteranId);

        PositionText.Text = $"{position + 1} of {careers.Count}";
        PrevButton.IsEnabled = position > 0;
        NextButton.IsEnabled = position < careers.Count - 1;

        CareerBody.Children.Clear();
        SparkTabs.Children.Clear();
        SparkBody.Children.Clear();
        SkillBody.Children.Clear();
        AptitudeBand.Children.Clear();
        PortraitImage.Source = null;
        RatingImage.Source = null;

        if (record is null)
        {
            NameText.Text = career.Key.Name;
            TitleText.Text = "";
            RatingText.Text = "";
            CapturedText.Text = "This career has no record behind it any more.";
            return;
        }

        DrawHeader(career, record);

        CareerBody.Children.Add(Section("Stats", StatRow(record.Stats)));
        CareerBody.Children.Add(Section("Race record", RecordRow(record.Record)));
        CareerBody.Children.Add(Section("Support deck", Deck(record.Deck)));

        DrawSparks(record);
        DrawSkills(record);
    }

    private void DrawHeader(CapturedCareer career, Veteran record)
    {
        // The catalogue is what names a trained uma; until it has read, the name parsed
        // out of the veteran id is the same fallback the activity uses for its own line.
        context.Resolver.Cards.TryGetValue(record.CardId, out var card);
        NameText.Text = card?.Name is { Length: > 0 } name ? name : career.Key.Name;
        TitleText.Text = card?.Title ?? "";
        CapturedText.Text = $"Captured {career.CapturedAt.LocalDateTime:yyyy-MM-dd HH:mm}";

        if (record.CardId > 0)
            Fill(PortraitImage, context.Icons.LoadAsync(new ReviewIcon(ReviewIconKind.Card, record.CardId)));

        if (record.Rating > 0)
        {
            var rank = VeteranRanks.OfRating(record.Rating);
            RatingText.Text = $"{VeteranRanks.Labels[rank - 1]}   {record.Rating}";
            Fill(RatingImage, context.Icons.LoadAssetAsync(UmaIcons.RatingBadge(rank), BadgeWidth));
        }
        else
        {
            RatingText.Text = "No rating read";
        }

        AptitudeBand.Children.Add(GradeRow("Track", VeteranBuild.Surfaces, record.Build));
        AptitudeBand.Children.Add(GradeRow("Distance", VeteranBuild.Distances, record.Build));
        AptitudeBand.Children.Add(GradeRow("Style", VeteranBuild.Styles, record.Build));
    }

    private void DrawSparks(Veteran record)
    {
        pool = Pool(record);
        sparkSlot = Math.Clamp(sparkSlot, 0, pool.Count - 1);
        for (var slot = 0; slot < pool.Count; slot++)
            SparkTabs.Children.Add(SparkTab(pool[slot], slot));
        DrawSparkSlot();
    }

    /// <summary>The veteran's own book first, then each filled legacy slot after it.</summary>
    private List<SparkOwner> Pool(Veteran record)
    {
        var owners = new List<SparkOwner> { new("This uma", record, Self: true) };
        for (var slot = 0; slot < Veteran.ParentSlots; slot++)
        {
            var id = slot < record.ParentIds.Count ? record.ParentIds[slot] : "";
            var parent = string.IsNullOrEmpty(id) || id == record.Id ? null : context.Library.Records.Find(id);
            owners.Add(new($"Legacy {slot + 1}", parent));
        }
        return owners;
    }

    private Button SparkTab(SparkOwner owner, int slot)
    {
        var label = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 7 };
        if (owner.Record?.CardId is int cardId && cardId > 0)
        {
            var picture = new Image { Width = 22, Height = 22 };
            Fill(picture, context.Icons.LoadAsync(new ReviewIcon(ReviewIconKind.Card, cardId)));
            label.Children.Add(picture);
        }
        label.Children.Add(new TextBlock { Text = OwnerName(owner), VerticalAlignment = VerticalAlignment.Center });

        var tab = new Button { Content = label, Tag = slot, Padding = new Thickness(12, 5) };
        if (slot == sparkSlot) tab.Classes.Add("accent");
        tab.Click += OnSparkTab;
        return tab;
    }

    private void DrawSparkSlot()
    {
        SparkBody.Children.Clear();
        var owner = pool[sparkSlot];
        if (owner.Record is null)
        {
            SparkBody.Children.Add(Section(owner.Role, Muted("This legacy slot is empty.")));
            return;
        }

        var sparks = owner.Record.Sparks;
        if (!sparks.IsSet)
        {
            SparkBody.Children.Add(Section(OwnerName(owner), Muted("No sparks recorded.")));
            return;
        }

        // Two columns keep the 3* veteran blue from standing a long way off its three whites.
        var chips = new UniformGrid { Columns = SparkColumns };
        if (sparks.Blue.IsSet)
            chips.Children.Add(SparkChip(StatSprite(sparks.Blue.Key), sparks.Blue.Key, sparks.Blue.Stars, "blue"));
        if (sparks.Pink.IsSet)
            chips.Children.Add(SparkChip(StyleSprite(sparks.Pink.Key), sparks.Pink.Key, sparks.Pink.Stars, "pink"));
        foreach (var white in sparks.Whites)
            chips.Children.Add(WhiteChip(white));

        SparkBody.Children.Add(Section($"{OwnerName(owner)} ({sparks.Whites.Count} whites)", chips));
    }

    private Border WhiteChip(LegacyWhiteSpark white)
    {
        context.Resolver.Sparks.TryGetValue(white.GroupId, out var spark);
        context.Resolver.Skills.TryGetValue(spark?.SkillId ?? 0, out var skill);

        Control? icon = null;
        if (skill is not null)
        {
            var picture = new Image { Width = 22, Height = 22 };
            Fill(picture, context.Icons.LoadAsync(new ReviewIcon(ReviewIconKind.Skill, skill.IconId)));
            icon = picture;
        }
        return SparkChip(icon, Inheritance.NameOf(white.GroupId, context.Resolver.Sparks), white.Stars, "white");
    }

    /// <summary>
    /// Names the tab after its owner, since a row of "This uma / Legacy 1-2" tells the user
    /// nothing once the tabs start changing the whole body under their feet.
    /// </summary>
    private string OwnerName(SparkOwner owner)
    {
        if (owner.Record is null || owner.Self) return owner.Role;
        var name = Lineage.Label(owner.Record, context.Resolver.Cards);
        return name.Length > 0 ? name : owner.Role;
    }

    private void DrawSkills(Veteran record)
    {
        if (record.SkillIds.Count == 0)
        {
            SkillBody.Children.Add(Section("Skills", Muted("No skills recorded.")));
            return;
        }
        // The read keeps learn order, which says when a skill came rather than what it is;
        // nothing here carries a result worth ordering by, so they read by id.
        var grid = new WrapPanel();
        foreach (var id in record.SkillIds.OrderBy(id => id))
            grid.Children.Add(SkillTile(id));
        SkillBody.Children.Add(Section($"Skills ({record.SkillIds.Count})", grid));
    }

    /// <summary>An aptitude group's row of tiles, each name with its grade icon opposite.</summary>
    private static StackPanel GradeRow(string group, IReadOnlyList<string> names, VeteranBuild build)
    {
        var row = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 2 };
        row.Children.Add(new TextBlock
        {
            Text = group,
            Classes = { "muted" },
            Width = 62,
            FontSize = 12,
            VerticalAlignment = VerticalAlignment.Center,
        });
        foreach (var name in names) row.Children.Add(GradeTile(name, build.GradeOf(name)));
        return row;
    }

    private static Border GradeTile(string name, string grade)
    {
        var grid = new Grid { ColumnDefinitions = new("*,Auto") };
        grid.Children.Add(new TextBlock
        {
            Text = name,
            FontSize = 12,
            FontWeight = FontWeight.SemiBold,
            VerticalAlignment = VerticalAlignment.Center,
            TextTrimming = TextTrimming.CharacterEllipsis,
        });

        Control icon = Grade(grade) is { } sprite
            ? new Image { Source = sprite, Width = 22, Height = 26 }
            : new TextBlock
            {
                Text = "?",
                Classes = { "muted" },
                Width = 22,
                FontSize = 12,
                TextAlignment = TextAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center,
            };
        Grid.SetColumn(icon, 1);
        grid.Children.Add(icon);
        return Tile(grid, width: GradeTileWidth);
    }

    /// <summary>
    /// The five trainee stats with their rank badge under each, the same layout the review
    /// popup proved reads well in its left field.
    /// </summary>
    private Grid StatRow(VeteranStats stats)
    {
        var row = Columns(5);
        var columns = VeteranStatsView.Columns(stats);
        for (var index = 0; index < columns.Count; index++)
        {
            var column = columns[index];
            var stack = new StackPanel { Spacing = 4 };
            stack.Children.Add(Legend(column.Label, Sprite("stats", column.Icon)));

            stack.Children.Add(new TextBlock
            {
                Text = column.IsSet ? $"{column.Value}" : "-",
                FontSize = 22,
                FontWeight = FontWeight.SemiBold,
                HorizontalAlignment = HorizontalAlignment.Center,
            });
            if (column.IsSet)
            {
                var badge = new Image { Height = 22, HorizontalAlignment = HorizontalAlignment.Center };
                Fill(badge, context.Icons.LoadAssetAsync(UmaIcons.StatRank(column.Rank)));
                stack.Children.Add(badge);
            }

            var tile = Tile(stack);
            Grid.SetColumn(tile, index);
            row.Children.Add(tile);
        }
        return row;
    }

    private static Grid RecordRow(VeteranRaceRecord record)
    {
        var row = Columns(3);
        var columns = new (string Label, int Count)[]
        {
            ("Races", record.Starts), ("Wins", record.Wins), ("Unique G1 wins", record.UniqueG1Wins),
        };
        for (var index = 0; index < columns.Length; index++)
        {
            var stack = new StackPanel { Spacing = 4 };
            stack.Children.Add(new TextBlock
            {
                Text = columns[index].Label, Classes = { "muted" }, FontSize = 12,
                HorizontalAlignment = HorizontalAlignment.Center,
            });
            stack.Children.Add(new TextBlock
            {
                Text = $"{columns[index].Count}", FontSize = 22, FontWeight = FontWeight.SemiBold,
                HorizontalAlignment = HorizontalAlignment.Center,
            });
            var tile = Tile(stack);
            Grid.SetColumn(tile, index);
            row.Children.Add(tile);
        }
        return row;
    }

    private Control Deck(IReadOnlyList<VeteranDeckCard> deck)
    {
        if (deck.All(slot => !slot.IsSet)) return Muted("No deck read.");

        // Five across only ever fits while the strip takes the pane's full width, which it
        // did not until the timeline and the tab column stopped claiming it; the wrap is
        // what lets it stay five even back in the narrower layout the temporary trackers
        // window still runs.
        var wrap = new WrapPanel();
        foreach (var slot in deck) wrap.Children.Add(DeckTile(slot));
        return wrap;
    }

    private Border DeckTile(VeteranDeckCard slot)
    {
        var stack = new StackPanel { Spacing = 5 };
        if (!slot.IsSet)
        {
            // The slot's own frame, so an empty deck position reads as a position.
            stack.Children.Add(new Border { Classes = { "slot" }, Width = CardWidth, Height = CardHeight });
            stack.Children.Add(new TextBlock
            {
                Text = "Empty", Classes = { "muted" }, FontSize = 12,
                HorizontalAlignment = HorizontalAlignment.Center,
            });
            return Tile(stack, width: DeckTileWidth);
        }

        var picture = new Image
        {
            Width = CardWidth, Height = CardHeight,
            HorizontalAlignment = HorizontalAlignment.Center,
        };
        FillCard(picture, slot.SupportId);
        stack.Children.Add(picture);
        stack.Children.Add(Pips(slot.LimitBreak));

        context.Resolver.Supports.TryGetValue(slot.SupportId, out var card);
        stack.Children.Add(new TextBlock
        {
            Text = card?.Title ?? $"Card {slot.SupportId}",
            FontSize = 12,
            FontWeight = FontWeight.SemiBold,
            TextAlignment = TextAlignment.Center,
            TextWrapping = TextWrapping.Wrap,
            MaxLines = 2,
            TextTrimming = TextTrimming.CharacterEllipsis,
        });
        stack.Children.Add(new TextBlock
        {
            Text = slot.Borrowed ? $"{card?.CharName}, borrowed" : card?.CharName ?? "",
            Classes = { "muted" },
            FontSize = 11,
            TextAlignment = TextAlignment.Center,
            TextWrapping = TextWrapping.Wrap,
            MaxLines = 2,
            TextTrimming = TextTrimming.CharacterEllipsis,
        });
        return Tile(stack, width: DeckTileWidth);
    }

    /// <summary>One pip per LB rank above base, filling left to right as the LB rises.</summary>
    private static StackPanel Pips(int limitBreak)
    {
        var row = new StackPanel
        {
            Orientation = Orientation.Horizontal, Spacing = 2, HorizontalAlignment = HorizontalAlignment.Center,
        };
        for (var rank = 1; rank <= LimitBreaks; rank++)
            row.Children.Add(new Image
            {
                Source = Sprite("deck", UmaIcons.LimitBreakPip(rank <= limitBreak)),
                Width = 13, Height = 16,
            });
        return row;
    }

    private static Border SparkChip(Control? icon, string name, int stars, string tone)
    {
        var row = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 6 };
        if (icon is not null) row.Children.Add(icon);
        row.Children.Add(new TextBlock
        {
            Text = name,
            FontSize = 13,
            FontWeight = FontWeight.SemiBold,
            VerticalAlignment = VerticalAlignment.Center,
            TextTrimming = TextTrimming.CharacterEllipsis,
        });
        row.Children.Add(new TextBlock
        {
            Text = new string('★', Math.Max(stars, 1)),
            FontSize = 13,
            VerticalAlignment = VerticalAlignment.Center,
        });

        return new Border
        {
            Classes = { "spark", tone },
            Child = row,
        };
    }

    private Border SkillTile(int skillId)
    {
        context.Resolver.Skills.TryGetValue(skillId, out var skill);
        var row = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 8 };
        var icon = new Image { Width = 30, Height = 30 };
        Fill(icon, context.Icons.LoadAsync(new ReviewIcon(ReviewIconKind.Skill, skill?.IconId ?? skillId)));
        row.Children.Add(icon);
        row.Children.Add(new TextBlock
        {
            Text = skill?.Name ?? $"Skill {skillId}", FontSize = 13,
            Width = 158, TextWrapping = TextWrapping.Wrap, MaxLines = 2,
            TextTrimming = TextTrimming.CharacterEllipsis, VerticalAlignment = VerticalAlignment.Center,
        });
        return Tile(row);
    }

    private static StackPanel Legend(string label, Bitmap? icon)
    {
        var row = new StackPanel
        {
            Orientation = Orientation.Horizontal, Spacing = 5, HorizontalAlignment = HorizontalAlignment.Center,
        };
        if (icon is not null)
            row.Children.Add(new Image { Source = icon, Width = 18, Height = 18 });
        row.Children.Add(new TextBlock
        {
            Text = label, Classes = { "muted" }, FontSize = 12, VerticalAlignment = VerticalAlignment.Center,
        });
        return row;
    }

    private static Border Section(string heading, Control body)
    {
        var stack = new StackPanel { Spacing = 10 };
        stack.Children.Add(new TextBlock { Text = heading, Classes = { "muted" }, FontSize = 13, FontWeight = FontWeight.SemiBold });
        stack.Children.Add(body);
        return Card(stack);
    }

    private static Border Card(Control body) => new() { Classes = { "card" }, Child = body };

    private static Border Tile(Control body, double width = double.NaN) => new()
    {
        Classes = { "tile" },
        Width = width,
        Child = body,
    };

    private static Grid Columns(int count) => new()
    {
        ColumnDefinitions = new(string.Join(',', Enumerable.Repeat("*", count))),
    };

    private static TextBlock Muted(string text) => new() { Classes = { "muted" }, Text = text };

    /// <summary>A grade's rank sprite, none when the letter is one the sprites do not carry.</summary>
    private static Bitmap? Grade(string grade) =>
        string.IsNullOrWhiteSpace(grade) ? null : Sprite("aptitudes", UmaIcons.Grade(grade));

    /// <summary>One of the five stat blue sparks; none for a key the game has no sparks for.</summary>
    private static Image? StatSprite(string key)
        => BlueSparkIcons.TryGetValue(key, out var icon) ? Chip(Sprite("stats", icon)) : null;

    /// <summary>
    /// The trainee's running style, which the game keeps in a pink spark slot of its own.
    /// </summary>
    private static Image? StyleSprite(string key)
        => VeteranBuild.Styles.Contains(key) ? Chip(Sprite("runstyle", $"runstyle_{key.ToLowerInvariant()}.png")) : null;

    private static Image? Chip(Bitmap? sprite) =>
        sprite is null ? null : new Image { Source = sprite, Width = 20, Height = 20 };

    /// <summary>A sprite read from the bundled assets, or none when the build lacks it.</summary>
    private static Bitmap? Sprite(string folder, string file)
    {
        var name = Path.GetFileName(file);
        var key = $"{folder}/{name}";
        if (Sprites.TryGetValue(key, out var cached)) return cached;
        try
        {
            using var asset = AssetLoader.Open(new Uri($"avares://TalriTec.Capture.App/Assets/{key}"));
            return Sprites[key] = new Bitmap(asset);
        }
        catch (Exception exception) when (exception is FileNotFoundException or ArgumentException)
        {
            return Sprites[key] = null;
        }
    }

    /// <summary>
    /// Paints the bitmap once it has loaded, unless the user has paged on since, so the
    /// icon of a record already left behind is never painted into the current read.
    /// </summary>
    private void Fill(Image target, Task<Bitmap?> loading)
    {
        var started = drawing;
        Paint(target, loading, () => started == drawing);
    }

    private static async void Paint(Image target, Task<Bitmap?> loading, Func<bool> current)
    {
        var bitmap = await loading;
        if (current()) target.Source = bitmap;
    }

    /// <summary>
    /// The card's thumbnail from the library, sized to the tile; the deck read's own picture
    /// is the fallback for the cards the library does not have.
    /// </summary>
    private void FillCard(Image target, int supportId) => Fill(target, CardAsync(supportId));

    private async Task<Bitmap?> CardAsync(int supportId)
    {
        var card = await context.Icons.LoadAssetAsync($"api/v1/images/support-cards/{supportId}/thumb.webp", CardWidth);
        return card ?? await context.Icons.LoadAsync(new ReviewIcon(ReviewIconKind.Support, supportId));
    }

    private void OnSparkTab(object? sender, RoutedEventArgs args)
    {
        if (sender is Button { Tag: int slot } && slot != sparkSlot)
        {
            sparkSlot = slot;
            for (var index = 0; index < SparkTabs.Children.Count; index++)
                SparkTabs.Children[index].Classes.Set("accent", index == sparkSlot);
            DrawSparkSlot();
        }
    }

    private void OnPrev(object? sender, RoutedEventArgs args) => Step(-1);
    private void OnNext(object? sender, RoutedEventArgs args) => Step(1);
    private void OnDone(object? sender, RoutedEventArgs args) => Done?.Invoke();

    /// <summary>A veteran's spark book, or an empty slot with no one behind it.</summary>
    private sealed record SparkOwner(string Role, Veteran? Record, bool Self = false);
}
