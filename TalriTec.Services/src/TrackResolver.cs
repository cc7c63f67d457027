using TalriTec.Services.Cm;
using TalriTec.Services.Track;

namespace TalriTec.Services;

/// <summary>A resolved track for a CM: its key, course descriptor and facts.</summary>
public sealed record CmTrackInfo(string Key, TrackCourse Course, CmTrackFacts Facts);

/// <summary>One selectable track: the key plus its venue and label.</summary>
public sealed record CmTrackOption(string Key, string Venue, string Label);
