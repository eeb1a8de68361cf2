using System.Collections.Generic;

namespace Facebook.Unity
{
    /// <summary>
    /// Facebook results are always propagated to the Unity layer asynchronously.
    /// This interface is passed back to the callback containing the necessary
    /// information including error, if any, and the raw result based on the
    /// API call being made.
    /// </summary>
    public interface IResult
    {
        /// <summary>
        /// Gets the error, if any, null otherwise.
        /// </summary>
        /// <value>The error.</value>
        string Error { get; }

        /// <summary>
        /// Gets the resulting dictionary after deserialization attempt.
        /// May be null in some cases.
        /// </summary>
        /// <value>The result dictionary.</value>
        IDictionary<string, object> ResultDictionary { get; }

        /// <summary>
        /// Gets the raw result that was returned from the API call, similar
        /// to what you would find with a direct web request, null otherwise.
        /// </summary>
        /// <value>The raw result.</value>
        string RawResult { get; }

        /// <summary>
        /// Gets a value indicating whether the operation was cancelled by the user.
        /// </summary>
        bool Cancelled { get; }
    }
}
