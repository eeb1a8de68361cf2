using System.Collections.Generic;

namespace Facebook.Unity
{
    /// <summary>
    /// The result of a App Link request.
    /// </summary>
    public interface IAppLinkResult : IResult
    {
        /// <summary>
        /// Gets the URL associated with the App Link. May be <c>null</c>.
        /// </summary>
        /// <value>Url.</value>
        string Url { get; }

        /// <summary>
        /// Gets the target URL associated with the App Link. May be <c>null</c>
        /// </summary>
        /// <value>Target URL.</value>
        string TargetUrl { get; }

        /// <summary>
        /// Gets the ref associated with the App Link. May be <c>null</c>.
        /// </summary>
        /// <value>Ref.</value>
        string Ref { get; }

        /// <summary>
        /// Gets the extras associated with the App Link.
        /// </summary>
        /// <value>Extras.</value>
        IDictionary<string, object> Extras { get; }
    }
}
