namespace GooglePlayGames.BasicApi.Nearby
{
    /// <summary>
    /// Listener to be notified about new messages as well as peer disconnects.
    /// </summary>
    public interface IMessageListener
    {
        /// <summary>
        /// Called when a message is received from a remote endpoint.
        /// </summary>
        /// <param name="remoteEndpointId">
        /// The remote endpoint's identifier.
        /// </param>
        /// <param name="data">The message's contents.</param>
        /// <param name="isReliableMessage">
        /// If set to <c>true</c> then the endpoint is guaranteed to have received this message.
        /// </param>
        void OnMessageReceived(string remoteEndpointId, byte[] data, bool isReliableMessage);

        /// <summary>
        /// Called when a remote endpoint disconnected.
        /// </summary>
        /// <param name="remoteEndpointId">
        /// The remote endpoint's identifier.
        /// </param>
        void OnRemoteEndpointDisconnected(string remoteEndpointId);
    }
}
