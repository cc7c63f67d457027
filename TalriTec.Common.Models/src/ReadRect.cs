namespace TalriTec.Common.Models;

/// <summary>
/// An axis-aligned capture-relative rectangle where a value was read from. In
/// <b>attachment-relative</b> pixels, matching the layout JSON points: this is the read
/// path's stated exception, since a value's host may scroll (the skill list), so its raw
/// rect would be meaningless stored.
/// </summary>
public record ReadRect(double X, double Y, double Width, double Height);
