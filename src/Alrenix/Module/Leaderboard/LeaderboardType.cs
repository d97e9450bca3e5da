namespace Alrenix.Module.Leaderboard
{
    /// <summary>
    /// What feeds a leaderboard: a stat's event, or a progress event.
    /// </summary>
    public enum LeaderboardType
    {
        Statistic,
        Progress
    }

    /// <summary>
    /// How a progress event is reported: its first value as it is, or as a share of its second.
    /// </summary>
    public enum LeaderboardValue
    {
        Amount,
        Percentage
    }
}
