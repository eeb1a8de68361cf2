namespace GooglePlayGames.BasicApi
{
    /// <summary>
    /// The initial location on the leaderboard.
    /// </summary>
    public enum LeaderboardStart
    {
        /// <summary>
        /// Load from the top of the leaderbaord.
        /// </summary>
        TopScores = 1,

        /// <summary>
        /// Load from the authenticated player's position.
        /// </summary>
        PlayerCentered = 2
    }
}
