namespace GooglePlayGames.BasicApi
{
    /// <summary>
    /// The OverlayState for a capture.
    /// </summary>
    public enum VideoCaptureOverlayState
    {
        /// <summary>
        /// Unknown State
        /// </summary>
        Unknown = -1,

        /// <summary>
        /// User has shown the overlay and can now start/stop options.
        /// </summary>
        Shown = 1,

        /// <summary>
        /// The user has started the capture either before or since showing the overlay.
        /// </summary>
        Started = 2,

        /// <summary>
        /// The user has stopped the capture.
        /// </summary>
        Stopped = 3,

        /// <summary>
        /// The user has cancelled updates. Overlay may not be shown again if cancelled.
        /// </summary>
        Dismissed = 4,
    }
}
