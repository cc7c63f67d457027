/*
 * Registers API options, the image and epithet providers, both catalogs and the sitemap builder as
 * singletons, and returns the same collection so calls can be chained.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using TalriTec.Abstractions;
using TalriTec.Services.Seo;
using TalriTec.Services.Veterans;

namespace TalriTec.Services;

/// <summary>
/// Registers the shared services of this library as singletons.
/// </summary>
public static class UmaServiceCollectionExtensions
{
    public static IServiceCollection AddUmaServices(this IServiceCollection services, IConfiguration configuration)
    {
        // The base URL is read once when services are registered and is empty when the
        // "Api:BaseUrl" key is missing.
        services.AddSingleton(new ApiOptions
        {
            BaseUrl = configuration["Api:BaseUrl"] ?? string.Empty
        });
        services.AddSingleton<IImageProvider, ImageProvider>();
        services.AddSingleton<IEpithetProvider, InProcessEpithetProvider>();
        services.AddSingleton<SupportTileCatalog>();
        services.AddSingleton<TrackCourseCatalog>();
        services.AddSingleton<SitemapBuilder>();
        return services;
    }
}
