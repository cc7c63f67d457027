// Registers the game data (the sample JSON set, or a database named by environment variables) and
// the services, then prints a few results.
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using TalriTec.Abstractions;
using TalriTec.Data;
using TalriTec.Services;
using TalriTec.Services.Deck;
using TalriTec.Services.Planner;
using TalriTec.Services.Track;
using TalriTec.Services.Training;

var configuration = new ConfigurationBuilder().AddInMemoryCollection(
    [KeyValuePair.Create("GameData:Source", (string?)"Json"), KeyValuePair.Create("Api:BaseUrl", (string?)"http://localhost:5080")])
    .AddEnvironmentVariables().Build();
var services = new ServiceCollection().AddLogging().AddUmaData(configuration).AddUmaServices(configuration).BuildServiceProvider();
var data = services.GetRequiredService<IUmaDataClient>();
var supports = await data.GetSupportsFullAsync();

// A deck of every sample support card, and its aggregated effects.
var deck = new DeckSlotEditor();
foreach (var card in supports)
    Console.WriteLine($"Add {card.CharName} {card.Title}: {deck.AddCard(card, 4)}");
var breakdown = DeckAggregator.Aggregate(deck.Slots, deck.LimitBreaks);
foreach (var type in breakdown.PerType)
    Console.WriteLine($"  {type.Type}: {string.Join(", ", type.Totals.Select(total => $"{total.Name} {total.Max}"))}");
var deckCode = DeckCodec.Encode(deck.CurrentEntries());
Console.WriteLine($"Deck code {deckCode}, share image {services.GetRequiredService<IImageProvider>().DeckShareImageUrl(deckCode)}");

// A race plan of the sample races, its share code and its decoding.
var races = await data.GetRacesAsync();
var code = RacePlanCodec.Encode("Spring plan", races.Select((race, i) => (race.Id, 10 + 12 * i)), trackblazer: true);
var plan = RacePlanCodec.Decode(code);
Console.WriteLine($"Race plan {code} -> \"{plan.Name}\": {string.Join(", ", plan.Selections.Select(pick => $"{races.Single(race => race.Id == pick.RaceId).Name} on {PlannerFormatters.TurnLabel(pick.Turn)}"))}");

// Where a skill can fire on a sample course.
var course = services.GetRequiredService<TrackCourseCatalog>().Resolve("10501")!;
var skill = await data.GetSkillAsync((await data.GetSkillsAsync()).First().Id);
var activation = SkillActivationSolver.Solve(skill, course.Course);
Console.WriteLine($"{skill.Name} on {course.Facts.Venue} {course.Facts.DistanceMeters}m: " +
    $"{string.Join(", ", activation.Stretches.Select(stretch => $"{stretch.Start:0}-{stretch.End:0} m"))}" +
    (activation.Others.Count > 0 ? $" when {string.Join(" and ", activation.Others)}" : ""));

// A training tile's gains with two supports on the speed facility.
var sim = new TrainingSimState();
foreach (var card in supports.Take(2))
{
    sim.Add(card);
    sim.Place(card.SupportId, TrainingType.Speed);
}
var gains = sim.BreakdownFor(TrainingType.Speed).Total;
Console.WriteLine($"Speed training: Spd +{gains.Speed}, Pow +{gains.Power}, SP +{gains.SkillPoints}");
