/// <summary>
/// The record of a whole match: who was left standing.
/// </summary>
[System.Serializable]
public class GameStatistics
{
    /// <summary>
    /// playerStatistics_ has one entry per player slot; empty slots are null.
    /// </summary>
    public GameStatistics(PlayerStatistics[] playerStatistics_)
    {
        lastStandingPlayerIndex = -1;
    }

    /// <summary>
    /// The 1-based player index of the last player standing, or -1 when nobody was.
    /// </summary>
    public int lastStandingPlayerIndex { get; set; }
}
