/*
 * HTTP verbs a request can use; GET is the default value.
 */
namespace Facebook.Unity
{
    public enum HttpMethod
    {
        GET,

        POST,

        DELETE
    }
}
