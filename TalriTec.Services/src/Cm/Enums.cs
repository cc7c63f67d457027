/*
 * Status values for an autosave cycle and for the timing of a meet.
 */
namespace TalriTec.Services.Cm;

public enum CmAutosaveStatus
{
    Idle,
    Pending,
    Saving,
    Saved,
    Failed,
}

public enum CmMeetStatus
{
    Live,
    Upcoming,
    Finished,
    Undated,
}
