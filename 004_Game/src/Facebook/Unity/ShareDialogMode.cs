namespace Facebook.Unity
{
    /// <summary>
    /// Mode for ShareDialogs.
    /// </summary>
    public enum ShareDialogMode
    {
        /// <summary>
        /// Automatically choose the best option.
        /// </summary>
        AUTOMATIC,

        /// <summary>
        /// Use the native app.
        /// </summary>
        NATIVE,

        /// <summary>
        /// Use the web dialog.
        /// </summary>
        WEB,

        /// <summary>
        /// Use the feed dialog.
        /// </summary>
        FEED
    }
}
