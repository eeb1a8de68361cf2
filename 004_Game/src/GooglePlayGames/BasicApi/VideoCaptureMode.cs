namespace GooglePlayGames.BasicApi
{
    /// <summary>
    /// Capture modes for a video file
    /// </summary>
    public enum VideoCaptureMode
    {
        /// <summary>
        /// Video captured and saved to local device file.
        /// </summary>
        File = 0,

        /// <summary>
        /// Video streamed directly.
        /// </summary>
        Stream = 1,

        /// <summary>
        /// Unknown for testing only.
        /// </summary>
        Unknown = -1
    }
}
