/*
 * Carries the same three mobile completions as the callback handler, but each takes a
 * ResultContainer in place of a raw string message.
 */
namespace Facebook.Unity.Mobile
{
    // Unerlying interface for mobile that encompass specific methods for specific platform needs
    internal interface IMobileFacebookResultHandler : IFacebookResultHandler
    {
        void OnAppInviteComplete(ResultContainer resultContainer);

        void OnFetchDeferredAppLinkComplete(ResultContainer resultContainer);

        void OnRefreshCurrentAccessTokenComplete(ResultContainer resultContainer);
    }
}
