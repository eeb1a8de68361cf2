using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.Multiplayer;
namespace GooglePlayGames.BasicApi.Multiplayer
{
    /// <summary>
    /// Delegate used when a match become available.
    /// </summary>
    /// <param name="match">The match just received.</param>
    /// <param name="shouldAutoLaunch">
    /// Whether the match should be automatically launched.
    /// </param>
    public delegate void MatchDelegate(
        TurnBasedMatch match,
        bool shouldAutoLaunch);
}
