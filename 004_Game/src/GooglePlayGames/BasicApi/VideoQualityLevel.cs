namespace GooglePlayGames.BasicApi
{
    /// <summary>
    /// Quality of the video file
    /// </summary>
    public enum VideoQualityLevel
    {
        /// <summary>
        /// Unknown for testing only.
        /// </summary>
        Unknown = -1,

        /// <summary>
        /// Standard definition.
        /// </summary>
        SD = 0,

        /// <summary>
        /// High definition.
        /// </summary>
        HD = 1,

        /// <summary>
        /// Extra high definition.
        /// </summary>
        XHD = 2,

        /// <summary>
        /// Full HD.
        /// </summary>
        FullHD = 3
    }
}
