using GooglePlayGames.BasicApi.Multiplayer;

namespace GooglePlayGames.BasicApi
{
    /// <summary>
    /// Delegate used when an invitation is received.
    /// </summary>
    /// <param name="invitation"> The invitation received.</param>
    /// <param name="shouldAutoAccept">
    /// Whether the invitation has been automatically accepted.
    /// </param>
    public delegate void InvitationReceivedDelegate(
        Invitation invitation,
        bool shouldAutoAccept);
}
