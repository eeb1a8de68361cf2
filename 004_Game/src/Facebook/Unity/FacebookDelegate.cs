namespace Facebook.Unity
{
    /// <summary>
    /// A general delegate for use with providing callbacks to API calls.
    /// If result.Error is not null, then the call was not successful.
    /// Result is also not guaranteed to be non-null so take care.
    /// </summary>
    public delegate void FacebookDelegate<T>(T result) where T : IResult;
}
