// A stand-in for the game: it cannot run here, so this draws the veteran details modal as the game
// shows it (header, rating, stats, aptitude grades, tabs, and the open tab's deck, skill list or
// spark list, paged as the game scrolls them), from a made-up roster, as a 1920x1080 frame.
using SixLabors.ImageSharp;
using SkiaSharp;
using TalriTec.Api.Services.Vision;
using Pixel = SixLabors.ImageSharp.PixelFormats.Rgba32;

namespace TalriTec.Stubs.Game;

public sealed class GameStandIn
{
    public const int Width = 1920, Height = 1080;
    public const double Scale = 1.5;
    private const string Fonts = "/usr/share/fonts/truetype/dejavu/";
    private const int SkillsPerPage = 14;
    private const double SkillFirstCentre = 376, PageStep = 280;
    private const double Viewport = ModalLayout.SparkViewportBottom - ModalLayout.SparkViewportTop;

    private static readonly SKColor Card = new(250, 250, 248), ListGround = new(234, 236, 240),
        Ink = new(30, 30, 40), Soft = new(90, 90, 100), White = SKColors.White;
    private static readonly SKTypeface Regular = SKTypeface.FromFile(Fonts + "DejaVuSans.ttf");
    private static readonly SKTypeface Bold = SKTypeface.FromFile(Fonts + "DejaVuSans-Bold.ttf");

    public GameStandIn(IReadOnlyList<StandInVeteran> roster) => Veterans = roster;

    public IReadOnlyList<StandInVeteran> Veterans { get; }

    /// <summary>The veteran whose modal is open.</summary>
    public int Current { get; private set; }

    /// <summary>The open tab: "CareerInfo", "Skills" or "Inspiration".</summary>
    public string Tab { get; private set; } = "CareerInfo";

    /// <summary>The open tab's scroll page.</summary>
    public int Page { get; private set; }

    /// <summary>Whether the details modal is open over the roster.</summary>
    public bool ModalOpen { get; set; } = true;

    /// <summary>Whether the operator holds the abort key down.</summary>
    public bool AbortKeyDown { get; set; }

    public StandInVeteran Veteran => Veterans[Current];

    /// <summary>Opens a tab at its first page.</summary>
    public void OpenTab(string tab)
    {
        Tab = tab;
        Page = 0;
    }

    /// <summary>Scrolls the open list one page on, staying on the last page.</summary>
    public void Scroll() => Page = Math.Min(Page + 1, PageCount - 1);

    /// <summary>Shows the next veteran on its Career Info tab, staying on the last one.</summary>
    public void NextVeteran()
    {
        Current = Math.Min(Current + 1, Veterans.Count - 1);
        OpenTab("CareerInfo");
    }

    public int PageCount => Tab switch
    {
        "Skills" => Math.Max(1, (Veteran.Skills.Count + SkillsPerPage - 1) / SkillsPerPage),
        "Inspiration" => (int)Math.Ceiling(Math.Max(0, SparkLayout().Height - Viewport) / PageStep) + 1,
        _ => 1,
    };

    /// <summary>The current frame, as a PNG.</summary>
    public byte[] Grab()
    {
        using var bitmap = new SKBitmap(Width, Height);
        using (var canvas = new SKCanvas(bitmap))
        {
            Backdrop(canvas);
            if (ModalOpen)
            {
                canvas.Translate((float)((Width - ModalAnchor.CardWidth * Scale) / 2), 8);
                canvas.Scale((float)Scale);
                Modal(canvas);
            }
        }
        using var data = bitmap.Encode(SKEncodedImageFormat.Png, 100);
        return data.ToArray();
    }

    // The roster screen behind the modal, dimmed while the modal is open.
    private void Backdrop(SKCanvas canvas)
    {
        canvas.Clear(new SKColor(58, 70, 92));
        for (var index = 0; index < Veterans.Count; index++)
        {
            Box(canvas, 80 + index * 240, 200, 200, 260, new SKColor(200, 206, 220));
            Text(canvas, Veterans[index].Name, 90 + index * 240, 490, 18, White);
        }
        if (ModalOpen) Box(canvas, 0, 0, Width, Height, new SKColor(0, 0, 0, 128));
    }

    private void Modal(SKCanvas canvas)
    {
        var veteran = Veteran;
        Box(canvas, 0, 0, ModalAnchor.CardWidth, ModalAnchor.CardHeight, Card);
        Box(canvas, 0, 0, ModalAnchor.CardWidth, ModalAnchor.HeaderHeight, Sk(ModalAnchor.Header));
        Box(canvas, 20, 24, 90, 92, new SKColor(222, 222, 226));
        Text(canvas, veteran.Title, 246, 38, 12, Soft);
        Text(canvas, veteran.Name, 246, 64, 20, Ink);
        Text(canvas, veteran.Rating.ToString(), 44, 143, 20, Ink, Bold);

        string[] stats = ["Speed", "Stamina", "Power", "Guts", "Wit"];
        for (var index = 0; index < 5; index++)
        {
            var cell = ModalLayout.StatCell(index);
            var value = veteran.Stats[index];
            Text(canvas, stats[index], cell.Left - 32, 166, 11, Soft);
            Box(canvas, cell.Left - 33, 174, 30, 22, new SKColor(150, 160, 175));
            Text(canvas, value >= 1000 ? "S" : value >= 800 ? "A" : value >= 600 ? "B" : "C", cell.Left - 24, 191, 14,
                White, Bold);
            Text(canvas, value.ToString(), cell.Left + 4, 192, 18, Ink);
        }

        var grade = 0;
        foreach (var (row, names) in ModalLayout.AptitudeNames)
        {
            var centre = ModalLayout.AptitudeRows[row];
            Text(canvas, row, 20, centre + 5, 13, Soft);
            for (var index = 0; index < names.Length; index++)
            {
                var badge = ModalLayout.GradeBadge(row, index);
                Box(canvas, badge.Right + 6 - 77, centre - 11, 77, 22, new SKColor(240, 240, 236));
                Text(canvas, names[index], badge.Right - 71, centre + 4, 11, Soft);
                var letter = veteran.Grades[grade++];
                var colour = GradeClassifier.Hues.TryGetValue(letter, out var hue)
                    ? SKColor.FromHsv((float)hue, 85, 85) : new SKColor(120, 120, 120);
                Text(canvas, letter, badge.Left + 1, centre + 6, 17, colour, Bold);
            }
        }

        for (var index = 0; index < TabClassifier.Names.Count; index++)
        {
            var header = TabClassifier.Header(index);
            var open = TabClassifier.Names[index] == Tab;
            Box(canvas, header.Left, header.Top, header.Width, header.Height,
                open ? Sk(ModalAnchor.Header) : new SKColor(228, 232, 224));
            Text(canvas, new[] { "Career Info", "Skills", "Inspiration" }[index], header.Left + 30, header.Top + 21, 13,
                open ? White : Soft);
        }

        switch (Tab)
        {
            case "CareerInfo":
                CareerInfo(canvas, veteran);
                break;
            case "Skills":
                Skills(canvas, veteran);
                break;
            case "Inspiration":
                Inspiration(canvas);
                break;
        }
    }

    private static void CareerInfo(SKCanvas canvas, StandInVeteran veteran)
    {
        Text(canvas, "Support Deck", 20, 360, 11, Soft);
        for (var slot = 0; slot < 6; slot++)
        {
            var tile = ModalLayout.DeckTile(slot);
            if (veteran.Deck[slot] is not { } card)
            {
                Box(canvas, tile.Left, tile.Top, tile.Width, tile.Height, new SKColor(225, 225, 230));
                continue;
            }
            // The art is a blank placeholder tinted by the card: a ground, a disc and a bar.
            var seed = card.SupportId * 2654435761u;
            Box(canvas, tile.Left, tile.Top, tile.Width, tile.Height, SKColor.FromHsv(seed % 360, 45, 80));
            using (var disc = new SKPaint { Color = SKColor.FromHsv((seed >> 9) % 360, 70, 60), IsAntialias = true })
            {
                canvas.DrawCircle(tile.Left + 12 + (seed >> 5) % 38, tile.Top + 28, 14, disc);
            }
            Box(canvas, tile.Left, tile.Top + 8 + (seed >> 13) % 30, tile.Width, 7, SKColor.FromHsv((seed >> 17) % 360, 60, 95));

            var row = ModalLayout.DeckMarkY(card.Borrowed);
            Box(canvas, tile.Left, row - 9, tile.Width, tile.Bottom - row + 9, new SKColor(246, 246, 246));
            var level = ModalLayout.DeckLevel(slot, card.Borrowed);
            Box(canvas, level.Left, level.Top, level.Width, level.Height, new SKColor(232, 232, 238));
            Text(canvas, $"Lv{30 + 5 * card.LimitBreak}", level.Left + 3, level.Bottom - 4.5, 10, Ink);
            for (var index = 0; index < 4; index++)
            {
                Diamond(canvas, tile.Left + ModalLayout.DeckDiamondOffsets[index], row,
                    Sk(index < card.LimitBreak ? DeckTiles.LitDiamond : DeckTiles.UnlitDiamond));
            }
            if (card.Borrowed)
            {
                var band = ModalLayout.DeckFriendsBand(slot);
                Box(canvas, band.Left, band.Top, band.Width, band.Height, Sk(DeckTiles.FriendBand));
            }
        }
        Text(canvas, "Record", 20, 690, 13, Soft);
        Text(canvas, $"Races: {veteran.Races}  Wins: {veteran.Wins}", 130, 690, 15, Ink);
    }

    private void Skills(SKCanvas canvas, StandInVeteran veteran)
    {
        Box(canvas, 12, ModalLayout.SparkViewportTop, 450, Viewport, ListGround);
        var shown = veteran.Skills.Skip(Page * SkillsPerPage).Take(SkillsPerPage).ToList();
        for (var index = 0; index < shown.Count; index++)
        {
            var skill = shown[index];
            var box = ModalLayout.SkillText(index % 2, SkillFirstCentre + index / 2 * ModalLayout.SkillRowPitch);
            var centre = box.Top + 18;
            var hue = skill.Rarity switch { 2 => (42f, 75f), 5 => (292f, 23f), _ => (240f, 11f) };
            Box(canvas, box.Left - 26, centre - 18, box.Width + 32, 36, SKColor.FromHsv(hue.Item1, hue.Item2, 95));
            using (var icon = new SKPaint { Color = new SKColor(120, 150, 200), IsAntialias = true })
            {
                canvas.DrawCircle(box.Left - 13, centre, 9, icon);
            }
            Text(canvas, skill.Name, box.Left + 4, centre + 5, 13, Ink);
            if (skill.Marker.Length > 0)
            {
                Text(canvas, skill.Marker, box.Right - 18, centre + 6, 15,
                    SKColor.FromHsv((float)MarkerClassifier.Hues[skill.Marker], 85, 85), Bold);
            }
        }
    }

    // Lays the spark list out in content units from its top: each section's banner, then its
    // chips two to a row, then the History section with its lines.
    private (List<(double Centre, int Column, StandInSpark? Spark, string Text)> Items, double Height) SparkLayout()
    {
        var items = new List<(double, int, StandInSpark?, string)>();
        var y = 8d;
        foreach (var carrier in Veteran.Sparks.Append(new StandInCarrier("History", [])))
        {
            items.Add((y + 10, -1, null, carrier.Section));
            y += 30;
            for (var index = 0; index < carrier.Sparks.Count; index++)
            {
                items.Add((y + 10.5 + index / 2 * ModalLayout.SparkRowPitch, index % 2, carrier.Sparks[index], ""));
            }
            y += (carrier.Sparks.Count + 1) / 2 * ModalLayout.SparkRowPitch;
        }
        foreach (var line in Veteran.History)
        {
            items.Add((y + 10, -2, null, line));
            y += 24;
        }
        return (items, y + 8);
    }

    private void Inspiration(SKCanvas canvas)
    {
        var top = ModalLayout.SparkViewportTop;
        Box(canvas, 12, top, 450, Viewport, ListGround);
        var (items, height) = SparkLayout();
        var offset = Math.Min(Page * PageStep, Math.Max(0, height - Viewport));
        foreach (var (centre, column, spark, text) in items)
        {
            // The list scrolls by whole rows: only rows wholly in the viewport are drawn.
            var y = top + centre - offset;
            if (y - 12 < top || y + 22 > ModalLayout.SparkViewportBottom) continue;
            if (column == -1)
            {
                Box(canvas, 12, y - 9, 218, 18, Sk(SparkList.Banner));
                Text(canvas, text, 44, y + 4.5, 12, White);
            }
            else if (column == -2)
            {
                Text(canvas, text, 44, y + 4.5, 12, Soft);
            }
            else
            {
                var (left, right) = ModalLayout.SparkSpan(column);
                var white = spark!.Kind == "White";
                Box(canvas, left, y - 10.5, right - left, ModalLayout.SparkTileHeight, Sk(SparkList.Chips[spark.Kind]));
                if (white)
                {
                    using var rim = new SKPaint { Color = new SKColor(190, 190, 196), Style = SKPaintStyle.Stroke };
                    canvas.DrawRect((float)left, (float)(y - 10.5), (float)(right - left), (float)ModalLayout.SparkTileHeight, rim);
                }
                Text(canvas, spark.Text, left + 24, y + 4.5, 12, white ? Ink : White);
                for (var star = 0; star < 3; star++)
                {
                    Star(canvas, ModalLayout.SparkColumnMiddle(column) + ModalLayout.SparkStarOffsets[star],
                        y + ModalLayout.SparkStarDrop, star < spark.Stars ? Sk(SparkList.LitStar) : new SKColor(205, 205, 205));
                }
            }
        }
        if (height > Viewport)
        {
            Box(canvas, SparkScrollBar.X - 3, top, 6, Viewport, Sk(SparkScrollBar.Track));
            Box(canvas, SparkScrollBar.X - 3, top + offset * Viewport / height, 6, Viewport * Viewport / height,
                Sk(SparkScrollBar.Thumb));
        }
    }

    private static SKColor Sk(Pixel colour) => new(colour.R, colour.G, colour.B);

    private static void Box(SKCanvas canvas, double left, double top, double width, double height, SKColor colour)
    {
        using var paint = new SKPaint { Color = colour };
        canvas.DrawRect((float)left, (float)top, (float)width, (float)height, paint);
    }

    private static void Text(SKCanvas canvas, string text, double x, double baseline, float size, SKColor colour,
        SKTypeface? face = null)
    {
        using var font = new SKFont(face ?? Regular, size);
        using var paint = new SKPaint { Color = colour, IsAntialias = true };
        canvas.DrawText(text, (float)x, (float)baseline, font, paint);
    }

    private static void Diamond(SKCanvas canvas, double x, double y, SKColor colour)
    {
        using var path = new SKPath();
        path.MoveTo((float)x, (float)y - 2.8f);
        path.LineTo((float)x + 2.8f, (float)y);
        path.LineTo((float)x, (float)y + 2.8f);
        path.LineTo((float)x - 2.8f, (float)y);
        path.Close();
        using var paint = new SKPaint { Color = colour, IsAntialias = true };
        canvas.DrawPath(path, paint);
    }

    private static void Star(SKCanvas canvas, double x, double y, SKColor colour)
    {
        using var path = new SKPath();
        for (var point = 0; point < 10; point++)
        {
            var radius = point % 2 == 0 ? 5.5 : 2.4;
            var angle = Math.PI * point / 5 - Math.PI / 2;
            var (px, py) = ((float)(x + radius * Math.Cos(angle)), (float)(y + radius * Math.Sin(angle)));
            if (point == 0) path.MoveTo(px, py); else path.LineTo(px, py);
        }
        path.Close();
        using var paint = new SKPaint { Color = colour, IsAntialias = true };
        canvas.DrawPath(path, paint);
    }
}
