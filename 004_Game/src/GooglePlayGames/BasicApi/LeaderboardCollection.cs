namespace GooglePlayGames.BasicApi
{
    /// <summary>
    /// Collection of the leaderboard.
    /// </summary>
    public enum LeaderboardCollection
    {
        /// <summary>
        /// The public collection, listing every player.
        /// </summary>
        Public = 1,

        /// <summary>
        /// The social collection, listing the authenticated player and their friends.
        /// </summary>
        Social = 2
    }
}
