using System.Collections.Generic;

namespace Facebook.Unity
{
    /// <summary>
    /// Result of an App Request.
    /// </summary>
    public interface IAppRequestResult : IResult
    {
        /// <summary>
        /// Gets the request identifier.
        /// </summary>
        /// <value>The request identifier.</value>
        string RequestID { get; }

        /// <summary>
        /// Gets the recipients of the request.
        /// </summary>
        IEnumerable<string> To { get; }
    }
}
