/*
 * Keeps a fixed table of Grand Live songs, each with an id, a second number, a title, a
 * description, a concert bonus, per-training gains and a friendship effect percent. Totals looks
 * up each active id through Find and sums only the gains and friendship percent, so the
 * description texts play no part in that math. Unknown ids are ignored, and a result with no
 * effect becomes GrandLiveTileState.None.
 */
namespace TalriTec.Services.Training;

public static class GrandLiveSongs
{
    /// <summary>
    /// All-zero gains that start the sum in Totals and that Totals compares against to detect that
    /// nothing was added.
    /// </summary>
    public static readonly TrainingGains NoGain = new(0, 0, 0, 0, 0, 0);
    private static readonly GrandLiveConcertBonus SpecialtyPriority = new("Specialty Priority +5", "Specialty +5");
    private static readonly GrandLiveConcertBonus ChainEventFrequency = new("Support Chain Event Frequency Lvl +1", "Chain Event +1");
    private static readonly GrandLiveConcertBonus Friendship5 = new("Friendship Training Effectiveness +5%", "Friendship +5%");
    private static readonly GrandLiveConcertBonus Friendship10 = new("Friendship Training Effectiveness +10%", "Friendship +10%");

    /// <summary>
    /// Songs whose description is a flat stat bonus carry NoGain, so only the Training Gain songs
    /// feed the gains sum. The last argument is 5 or 10 exactly where the concert bonus is
    /// Friendship5 or Friendship10, and 0 otherwise. Ids run from 1 to 24 with no repeats.
    /// </summary>
    public static IReadOnlyList<GrandLiveSong> All { get; } =
    [
        new GrandLiveSong(1, 1006, "Make Debut!", "All Performance Points +10", SpecialtyPriority, NoGain, 0),
        new GrandLiveSong(2, 1032, "Run for Our Dream!", "Training Skill Pt Gain +2", SpecialtyPriority, SkillPoints(2), 0),
        new GrandLiveSong(3, 1040, "Here Comes Our Time", "Power +22", Friendship5, NoGain, 5),
        new GrandLiveSong(4, 1044, "Full Speed Ahead! Umadol Power☆", "Speed +22", Friendship5, NoGain, 5),
        new GrandLiveSong(5, 1003, "Run n' Run!", "Skill Pts +22", Friendship5, NoGain, 5),
        new GrandLiveSong(6, 1012, "Grow Up and Shine!", "Training Skill Pt Gain +3", ChainEventFrequency, SkillPoints(3), 0),
        new GrandLiveSong(7, 1043, "Sunbeam Cheer", "Training Wit Gain +2", ChainEventFrequency, Stat(TrainingType.Wit, 2), 0),
        new GrandLiveSong(8, 1042, "Go This Way", "Training Power Gain +1", ChainEventFrequency, Stat(TrainingType.Power, 1), 0),
        new GrandLiveSong(9, 1038, "Believe in Miracles!", "Training Wit Gain +1", SpecialtyPriority, Stat(TrainingType.Wit, 1), 0),
        new GrandLiveSong(10, 1045, "Seven Colors Scenery", "Training Power Gain +2", SpecialtyPriority, Stat(TrainingType.Power, 2), 0),
        new GrandLiveSong(11, 1046, "Getaway! Fallin' Love", "Training Guts Gain +1", ChainEventFrequency, Stat(TrainingType.Guts, 1), 0),
        new GrandLiveSong(12, 1047, "Ring Ring Diary", "Training Stamina Gain +1", ChainEventFrequency, Stat(TrainingType.Stamina, 1), 0),
        new GrandLiveSong(13, 1023, "Our Blue Bird Days", "Training Speed Gain +2", SpecialtyPriority, Stat(TrainingType.Speed, 2), 0),
        new GrandLiveSong(14, 1021, "The World's at Our Whim", "Stamina +22", Friendship5, NoGain, 5),
        new GrandLiveSong(15, 1011, "Hey, Guess What!", "Training Guts Gain +2", SpecialtyPriority, Stat(TrainingType.Guts, 2), 0),
        new GrandLiveSong(16, 1014, "Sky-Blue Spring", "Guts +22", Friendship5, NoGain, 5),
        new GrandLiveSong(17, 1041, "Dream Sky", "Wit +22", Friendship5, NoGain, 5),
        new GrandLiveSong(18, 1039, "Present March♪", "Power +22", Friendship5, NoGain, 5),
        new GrandLiveSong(19, 1034, "Hoppity Sunny Days♪", "Training Stamina Gain +2", SpecialtyPriority, Stat(TrainingType.Stamina, 2), 0),
        new GrandLiveSong(20, 1020, "Fanfare for the Future!", "Guts +26", Friendship10, NoGain, 10),
        new GrandLiveSong(21, 1024, "Precious Treasure Box", "Speed +26", Friendship10, NoGain, 10),
        new GrandLiveSong(22, 1036, "Girls' Legend U", "All Attributes +10", Friendship10, NoGain, 10),
        new GrandLiveSong(23, 1057, "Zero Is Where the Center Stands!", "Training Speed Gain +1", ChainEventFrequency, Stat(TrainingType.Speed, 1), 0),
        new GrandLiveSong(24, 1029, "Girls' Legend U (finale)", "All Attributes +10", Friendship10, NoGain, 10)
    ];

    /// <summary>
    /// Scans All in order and returns null when no song has the id.
    /// </summary>
    public static GrandLiveSong? Find(int songId) =>
        All.FirstOrDefault(song => song.Id == songId);

    /// <summary>
    /// An id repeated in the input is counted once per occurrence. Example: ids 7 and 23 give gains
    /// of 1 in the first slot and 2 in the fifth, with friendship 0. Ids 3 and 20 give NoGain with
    /// friendship 15, which still yields a real state.
    /// </summary>
    public static GrandLiveTileState Totals(IEnumerable<int> activeSongIds)
    {
        var gains = NoGain;
        var friendship = 0;

        foreach (var songId in activeSongIds)
        {
            var song = Find(songId);
            if (song is null)
                continue;

            gains += song.TrainingGain;
            friendship += song.FriendshipEffectPercent;
        }

        // The shared None is returned only when nothing was added, including for an empty or
        // all-unknown list of ids.
        return gains == NoGain && friendship == 0 ? GrandLiveTileState.None : new GrandLiveTileState(gains, friendship);
    }

    /// <summary>
    /// Skill points occupy the sixth slot of TrainingGains.
    /// </summary>
    private static TrainingGains SkillPoints(int value) => new(0, 0, 0, 0, 0, value);

    /// <summary>
    /// The default arm covers Wit and any other TrainingType, and all of them land in the fifth
    /// slot.
    /// </summary>
    private static TrainingGains Stat(TrainingType stat, int value) => stat switch
    {
        TrainingType.Speed => new TrainingGains(value, 0, 0, 0, 0, 0),
        TrainingType.Stamina => new TrainingGains(0, value, 0, 0, 0, 0),
        TrainingType.Power => new TrainingGains(0, 0, value, 0, 0, 0),
        TrainingType.Guts => new TrainingGains(0, 0, 0, value, 0, 0),
        _ => new TrainingGains(0, 0, 0, 0, value, 0)
    };
}
