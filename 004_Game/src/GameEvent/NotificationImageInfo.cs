namespace GameEvent
{
    /// <summary>
    /// Notification image information
    /// </summary>
    public class NotificationImageInfo
    {
        // Local static file name
        private string fileName;

        // Notification image url
        private string url;

        /// <summary>
        /// Initializes a new instance of the <see cref="GameEvent.NotificationImageInfo"/> class.
        /// </summary>
        public NotificationImageInfo()
        {
        }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="GameEvent.NotificationImageInfo"/> class.
        /// </summary>
        /// <param name="newFileName">File name.</param>
        /// <param name="newUrl">Remote url.</param>
        public NotificationImageInfo(string newFileName, string newUrl)
        {
            this.fileName = newFileName;
            this.url = newUrl;
        }

        /// <summary>
        /// Gets local static file name.
        /// </summary>
        /// <value>Static file name.</value>
        public string FileName
        {
            get
            {
                return this.fileName;
            }
        }

        /// <summary>
        /// Gets notification image remote url.
        /// </summary>
        /// <value>Image remote url.</value>
        public string Url
        {
            get
            {
                return this.url;
            }
        }
    }
}
