namespace Facebook.Unity
{
    /// <summary>
    /// Result type for group creation.
    /// </summary>
    public interface IGroupCreateResult : IResult
    {
        /// <summary>
        /// Gets the new group's ID.
        /// </summary>
        string GroupId { get; }
    }
}
