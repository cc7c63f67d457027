namespace TalriTec.Services.Shared;

/// <summary>
/// Stable multi-key ordering shared by the browse services: each chained key only breaks ties left
/// by the previous one.
/// </summary>
public static class BrowseOrdering
{
    /// <summary>
    /// Starts a fresh ordering and discards any earlier sort. Both directions are stable, so equal
    /// keys keep their source order.
    /// </summary>
    public static IOrderedEnumerable<T> Order<T, TKey>(
        IEnumerable<T> source,
        Func<T, TKey> key,
        BrowseSortDirection direction) =>
        direction == BrowseSortDirection.Ascending
            ? source.OrderBy(key)
            : source.OrderByDescending(key);

    /// <summary>
    /// The first key passes a null ordering. Later keys pass the previous result so they only break
    /// ties.
    /// </summary>
    public static IOrderedEnumerable<T> Chain<T, TKey>(
        IEnumerable<T> source,
        IOrderedEnumerable<T>? ordered,
        Func<T, TKey> key,
        BrowseSortDirection direction) =>
        ordered is null
            ? Order(source, key, direction)
            : direction == BrowseSortDirection.Ascending
                ? ordered.ThenBy(key)
                : ordered.ThenByDescending(key);
}
