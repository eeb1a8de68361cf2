namespace Facebook.Unity
{
    /// <summary>
    /// Payment service result.
    /// </summary>
    public interface IPayResult : IResult
    {
        /// <summary>
        /// Error code, if error occurred.
        /// </summary>
        long ErrorCode { get; }
    }
}
