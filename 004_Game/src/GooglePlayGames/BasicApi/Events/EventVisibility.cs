namespace GooglePlayGames.BasicApi.Events
{
    /// <summary>
    /// Enum representing the visibility of an event.
    /// </summary>
    /// <remarks> Event visibility tells clients whether they are meant to display the event
    /// to their users or not. Hidden events are meant to remain hidden clients'
    /// event list unless the user specifically enables viewing them. Revealed
    /// events are meant to be displayed in their clients' event lists.
    /// </remarks>
    public enum EventVisibility
    {
        /// <summary>
        /// Event visibility: hidden
        /// </summary>
        Hidden = 1,

        /// <summary>
        /// Event visibility: revealed
        /// </summary>
        Revealed = 2
    }
}
