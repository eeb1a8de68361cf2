using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    /// <summary>
    /// The result of a Graph API request.
    /// </summary>
    public interface IGraphResult : IResult
    {
        /// <summary>
        /// Gets the results.
        /// </summary>
        /// <value>The results.</value>
        IList<object> ResultList { get; }

        /// <summary>
        /// Gets the result as a texture.
        /// </summary>
        /// <value>The texture.</value>
        Texture2D Texture { get; }
    }
}
