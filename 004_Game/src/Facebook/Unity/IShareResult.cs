namespace Facebook.Unity
{
    /// <summary>
    /// Share result.
    /// </summary>
    public interface IShareResult : IResult
    {
        /// <summary>
        /// Gets the post id.
        /// </summary>
        string PostId { get; }
    }
}
