namespace TalriTec.Common.Models;

/// <summary>
/// The icon-matched grade for one aptitude family (Turf front/pace/mile/…), from the
/// aptitude area of the Inheritance tab. <see cref="OcrGrade"/> is the (less accurate)
/// letter-OCR alternative, kept so the UI can show both for side-by-side judgement.
/// </summary>
public record ReadGrade(string Name, string Grade, string OcrGrade, double Confidence, ReadRect? Region = null)
{
    /// <summary>True when the icon grade and the letter-OCR grade agree.</summary>
    public bool Agrees => Grade == OcrGrade;
}
