using System.Xml.Linq;

namespace TalriTec.Services.Seo;

/// <summary>Writes a sitemap.xml listing the given site paths under a base URL.</summary>
public sealed class SitemapBuilder
{
    private static readonly XNamespace Ns = "http://www.sitemaps.org/schemas/sitemap/0.9";

    public string Build(string baseUrl, IEnumerable<string> paths) =>
        new XDocument(new XElement(Ns + "urlset", paths.Select(path =>
            new XElement(Ns + "url", new XElement(Ns + "loc", baseUrl.TrimEnd('/') + "/" + path.TrimStart('/'))))))
            .ToString();
}
