/*
 * Groups one facility's comparison rows under a display title.
 */
namespace TalriTec.Services.Training;

public record TrainingFacilitySection(
    TrainingType Facility,
    string Title,
    IReadOnlyList<CompareStatRow> Rows);
