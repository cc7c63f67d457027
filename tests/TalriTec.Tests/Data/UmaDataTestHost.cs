using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using TalriTec.Abstractions;
using TalriTec.Data;

namespace TalriTec.Tests.Data;

/// <summary>Builds the data layer as a program would: logging, then AddUmaData over the given settings.</summary>
internal static class UmaDataTestHost
{
    public static ServiceProvider Build(params (string Key, string? Value)[] settings)
    {
        var configuration = new ConfigurationBuilder()
            .AddInMemoryCollection(settings.Select(setting => KeyValuePair.Create(setting.Key, setting.Value)))
            .Build();
        return new ServiceCollection().AddLogging().AddUmaData(configuration).BuildServiceProvider();
    }

    public static IUmaDataClient JsonClient() => Build(("GameData:Source", "json")).GetRequiredService<IUmaDataClient>();
}

/// <summary>Tests that change files beside the binaries, the environment or the current directory run alone.</summary>
[CollectionDefinition(Name, DisableParallelization = true)]
public sealed class ProcessStateCollection
{
    public const string Name = "Process state";
}
