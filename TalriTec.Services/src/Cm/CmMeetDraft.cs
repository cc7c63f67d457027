/*
 * Immutable records for picking a meet and listing its revisions; the detail form also carries
 * that revision's full draft.
 */
using TalriTec.Common.Models;

namespace TalriTec.Services.Cm;

public sealed record CmMeetOption(int Id, string Label, CmZodiacSign Zodiac)
{
    public static CmMeetOption For(int id, string label, string title, CmZodiacSign zodiac)
    {
        // A blank or whitespace label drops the title, so id 7 gives "Meet 7", while label "Room"
        // with title "Intro" gives "Room · Intro".
        return new CmMeetOption(id, string.IsNullOrWhiteSpace(label) ? $"Meet {id}" : label + " · " + title, zodiac);
    }
}

public sealed record CmMeetRevisionInfo(int Id, string Summary, string ChangedByName, DateTimeOffset ChangedAt);

public sealed record CmMeetRevisionDetail(int Id, int MeetId, CmMeetDraft Draft, string Summary, string ChangedByName, DateTimeOffset ChangedAt);
