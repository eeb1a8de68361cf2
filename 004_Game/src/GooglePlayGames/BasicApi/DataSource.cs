namespace GooglePlayGames.BasicApi
{

  /// <summary>
  /// The Source of information when the user requests it.
  /// </summary>
    public enum DataSource
    {
        /// <summary>
        /// Read from cache. If none found, read from network.
        /// </summary>
        ReadCacheOrNetwork = 0,

        /// <summary>
        /// Always get from the network.
        /// </summary>
        ReadNetworkOnly = 1
    }
}
