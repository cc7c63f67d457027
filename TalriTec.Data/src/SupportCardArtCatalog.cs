/*
 * Records which support card ids have art files by scanning the images folder once, in the
 * constructor. After that, each Has call is a set lookup and the disk is not read again. Each
 * subfolder of support-cards whose name parses as an int is one card id, and other folders are
 * skipped.
 */
namespace TalriTec.Data;

public sealed class SupportCardArtCatalog
{
    private readonly HashSet<int> cardsWithArt = [];
    private readonly HashSet<int> cardsWithMid = [];
    private readonly HashSet<int> cardsWithArtMid = [];

    public SupportCardArtCatalog(string imagesDirectory)
    {
        Scan(Path.Combine(imagesDirectory, "support-cards"));
    }

    public bool HasArt(int supportId) => cardsWithArt.Contains(supportId);
    public bool HasMid(int supportId) => cardsWithMid.Contains(supportId);
    public bool HasArtMid(int supportId) => cardsWithArtMid.Contains(supportId);

    /// <summary>
    /// This counts only cards with art.webp, so a card with only mid.webp is not included.
    /// </summary>
    public int Count => cardsWithArt.Count;

    private void Scan(string root)
    {
        // A missing folder leaves all three sets empty, so every Has method returns false.
        if (!Directory.Exists(root))
        {
            return;
        }

        foreach (var directory in Directory.EnumerateDirectories(root))
        {
            if (!int.TryParse(Path.GetFileName(directory), out var supportId))
            {
                continue;
            }

            Add(cardsWithArt, directory, "art.webp", supportId);
            Add(cardsWithMid, directory, "mid.webp", supportId);
            Add(cardsWithArtMid, directory, "art-mid.webp", supportId);
        }
    }

    private static void Add(HashSet<int> set, string directory, string fileName, int supportId)
    {
        if (File.Exists(Path.Combine(directory, fileName)))
        {
            set.Add(supportId);
        }
    }
}
