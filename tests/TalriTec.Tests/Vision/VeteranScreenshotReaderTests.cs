/*
 * Runs VeteranScreenshotReader and OnnxTextRecognizer on frames drawn by GameStandIn, and compares
 * what they read with the roster data used for the drawing. Each test builds a GameStandIn from
 * Roster.Sample, moves it to a veteran, tab or page, grabs a frame and loads it as an Rgba32
 * image. ModalImage.Locate finds the modal in a frame, and ModalLayout names the regions cropped
 * from it for the recognizer and TileHash. All tests share one recognizer through a static field.
 */
using Microsoft.Extensions.Options;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;
using SixLabors.ImageSharp.Processing;
using TalriTec.Api.Services.Vision;
using TalriTec.Common.Models;
using TalriTec.Stubs.Game;

namespace TalriTec.Tests.Vision;

/// <summary>Reads the stand-in's frames through the real recognition model.</summary>
public class VeteranScreenshotReaderTests
{
    /// <summary>
    /// Built once for all tests; the constructor needs the model file, as the missing-model test
    /// shows.
    /// </summary>
    private static readonly OnnxTextRecognizer Ocr = new(Options.Create(new OnnxOptions()));
    private readonly VeteranScreenshotReader reader = new(Ocr);

    /// <summary>
    /// Decodes the frame GameStandIn grabs into a pixel image; each caller disposes it with using.
    /// </summary>
    private static Image<Rgba32> Frame(GameStandIn game) => Image.Load<Rgba32>(game.Grab());

    [Fact]
    public async Task CareerInfoFrameGivesIdentityStatsGradesDeckAndRecord()
    {
        var game = new GameStandIn(Roster.Sample);
        // Moves to the next veteran before the frame is grabbed.
        game.NextVeteran();
        var veteran = game.Veteran;
        using var image = Frame(game);

        var reading = await reader.ReadAsync(image, default);

        Assert.Equal("CareerInfo", reading.Tab);
        Assert.Equal(veteran.Name, reading.Name.Text);
        // The drawn title has square brackets, which the reading leaves out.
        Assert.Equal(veteran.Title.Trim('[', ']'), reading.Title.Text);
        Assert.Equal(veteran.Rating.ToString(), reading.Rating.Text);
        Assert.Equal(veteran.Stats.Select(stat => stat.ToString()), reading.Stats.Select(stat => stat.Text));
        Assert.Equal(veteran.Grades, reading.Grades.Select(grade => grade.Grade));
        // Only filled slots are expected. The level text is "Lv" plus 30 + 5 × limit break, so
        // limit break 2 gives Lv40.
        var drawn = veteran.Deck.Select((card, slot) => (card, slot)).Where(pair => pair.card is not null)
            .Select(pair => (pair.slot, pair.card!.LimitBreak, pair.card.Borrowed, $"Lv{30 + 5 * pair.card.LimitBreak}"));
        Assert.Equal(drawn, reading.Deck.Select(tile => (tile.Slot, tile.LimitBreak, tile.Borrowed, tile.Level)));
        Assert.Equal(veteran.Races.ToString(), reading.Races.Text);
        Assert.Equal(veteran.Wins.ToString(), reading.Wins.Text);
    }

    [Fact]
    public async Task SkillsFrameGivesTheDrawnRows()
    {
        var game = new GameStandIn(Roster.Sample);
        game.OpenTab("Skills");
        using var image = Frame(game);

        var reading = await reader.ReadAsync(image, default);

        // Only the first 14 skills are expected, the rows drawn in the frame.
        Assert.Equal(game.Veteran.Skills.Take(14).Select(skill => (skill.Name, skill.Rarity, skill.Marker)),
            reading.Skills.Select(row => (row.Text, row.Rarity, row.Marker)));
    }

    [Fact]
    public async Task InspirationPagesGiveSparkRowsAndTellTheLastPage()
    {
        var game = new GameStandIn(Roster.Sample);
        game.OpenTab("Inspiration");
        using var first = Frame(game);
        // Scrolls to the last inspiration page.
        game.Scroll();
        using var last = Frame(game);

        var top = await reader.ReadAsync(first, default);
        var bottom = await reader.ReadAsync(last, default);

        var trainee = game.Veteran.Sparks[0];
        // The top page starts with a Section row of 0 stars, followed by the trainee's sparks in
        // order.
        Assert.Equal([("Section", trainee.Section, 0), .. trainee.Sparks.Select(spark => (spark.Kind, spark.Text, spark.Stars))],
            top.Sparks.Take(7).Select(row => (row.Kind, row.Text, row.Stars)));
        // A row seen on both pages keeps its place in the list, whatever the scroll.
        Assert.InRange(bottom.Sparks.First(row => row.Text == "Stamina").ContentY
            - top.Sparks.First(row => row.Text == "Stamina").ContentY, -3, 3);
        // HasReachedHistoryAsync is false on the first page and true after the scroll.
        Assert.False(await reader.HasReachedHistoryAsync(ModalImage.Locate(first)!, default));
        Assert.True(await reader.HasReachedHistoryAsync(ModalImage.Locate(last)!, default));
    }

    [Fact]
    public async Task FrameWithoutModalIsNotFoundAndCutModalIsClipped()
    {
        var game = new GameStandIn(Roster.Sample) { ModalOpen = false };
        using var roster = Frame(game);
        game.ModalOpen = true;
        using var cut = Frame(game);
        // Cutting the frame to 900 rows leaves the modal partly outside it.
        cut.Mutate(context => context.Crop(new Rectangle(0, 0, cut.Width, 900)));

        // With no modal, the reader hands back the shared NotFound instance itself.
        Assert.Same(ScreenshotReading.NotFound, await reader.ReadAsync(roster, default));
        var reading = await reader.ReadAsync(cut, default);
        // A cut modal is still found, but the reading is flagged Clipped.
        Assert.True(reading.ModalFound);
        Assert.True(reading.Clipped);
    }

    [Fact]
    public async Task RecognizerKeepsOnlyWhitelistedCharacters()
    {
        using var image = Frame(new GameStandIn(Roster.Sample));
        using var record = ModalImage.Locate(image)!.Crop(ModalLayout.CareerRecord)!;

        // Upscales and keeps only digits from the career record region of the first veteran's
        // modal.
        Assert.Equal("249", await Ocr.ReadAsync(record, new TextRequest(Upscale: true, "0123456789"), default));
    }

    [Fact]
    public void MissingModelThrowsNamingThePath()
    {
        // A model path in the temp folder that is expected not to exist.
        var path = Path.Combine(Path.GetTempPath(), "no-such-model.onnx");

        var error = Assert.Throws<FileNotFoundException>(() =>
            new OnnxTextRecognizer(Options.Create(new OnnxOptions { ModelPath = path })));

        // The path is given both in FileName and in the message.
        Assert.Equal(path, error.FileName);
        Assert.Contains(path, error.Message);
    }

    [Fact]
    public void TileHashMatchesTheSameCardAndTellsOthersApart()
    {
        // Slot 1 holds the same card for the first two veterans, slot 0 another one.
        var game = new GameStandIn(Roster.Sample);
        using var first = Frame(game);
        game.NextVeteran();
        using var second = Frame(game);
        string Hash(Image<Rgba32> image, int slot)
        {
            using var art = ModalImage.Locate(image)!.Crop(ModalLayout.DeckHash(slot))!;
            return TileHash.Of(art);
        }

        // The same card art hashes to distance 0.
        Assert.Equal(0, TileHash.Distance(Hash(first, 1), Hash(second, 1)));
        // Different cards must be more than 10 apart.
        Assert.True(TileHash.Distance(Hash(first, 0), Hash(second, 1)) > 10);
        // Input that is not hex still yields a distance instead of throwing; the test expects 64.
        Assert.Equal(64, TileHash.Distance("not hex", Hash(first, 0)));
    }
}
