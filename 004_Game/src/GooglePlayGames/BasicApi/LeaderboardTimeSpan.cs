namespace GooglePlayGames.BasicApi
{
    /// <summary>
    /// Timespan for the leaderbaord.
    /// </summary>
    public enum LeaderboardTimeSpan
    {
        /// <summary>
        /// 24 hour timespan.
        /// </summary>
        Daily = 1,

        /// <summary>
        /// Week long timespan.
        /// </summary>
        Weekly = 2,

        /// <summary>
        /// All time timespan.
        /// </summary>
        AllTime = 3
    }
}
