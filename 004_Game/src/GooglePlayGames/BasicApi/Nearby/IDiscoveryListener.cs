namespace GooglePlayGames.BasicApi.Nearby
{
    /// <summary>
    /// Listener to be notified about discovery events. A discovery event is
    ///  defined by peers that are advertising in their current local vicinity.
    /// </summary>
    public interface IDiscoveryListener
    {
        /// <summary>
        /// Called when an advertising peer is found on the network.
        /// </summary>
        /// <param name="discoveredEndpoint">
        /// The details of the peer that was discovered.
        /// </param>
        void OnEndpointFound(EndpointDetails discoveredEndpoint);

        /// <summary>
        /// Called when an advertising peer is lost on the network.
        /// </summary>
        /// <param name="lostEndpointId">
        /// The remote endpoint's identifier.
        /// </param>
        void OnEndpointLost(string lostEndpointId);
    }
}
