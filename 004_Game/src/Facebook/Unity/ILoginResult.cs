namespace Facebook.Unity
{
    /// <summary>
    /// The result of a login request.
    /// </summary>
    public interface ILoginResult : IResult
    {
        /// <summary>
        /// Gets the access token retrieved from the login.
        /// </summary>
        /// <value>The access token.</value>
        AccessToken AccessToken { get; }
    }
}
