namespace TalriTec.Common.Models;

/// <summary>
/// One row of the owned-skill list: the matched skill <see cref="Text"/> (a member of
/// <c>UmaTable.SkillTable</c>) with its parsed <see cref="Rarity"/> and list
/// <see cref="Marker"/>—a Unique mark, ○ or ◎—for the list filters. The marker
/// is matched as a <b>colour pattern</b> (the card's own, or its gold/white star
/// variant's) with <see cref="MarkerConfidence"/> the floor of the best pattern's two
/// per-colour scores; <see cref="Confidence"/> is the best pattern's combined score;
/// <see cref="Region"/> is in <b>attachment</b>-relative pixels.
/// </summary>
public record ReadSkillRow(
    string Text,
    int Rarity,
    string? Marker,
    double MarkerConfidence,
    double Confidence,
    ReadRect? Region = null);
