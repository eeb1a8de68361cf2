/*
 * Adds three completion callbacks, for app invite, deferred app link fetch and access token
 * refresh, each taking a raw string message.
 */
namespace Facebook.Unity.Mobile
{
    // Underlying interface for mobile that encompass specific methods for specific platform needs
    internal interface IMobileFacebookCallbackHandler : IFacebookCallbackHandler
    {
        void OnAppInviteComplete(string message);

        void OnFetchDeferredAppLinkComplete(string message);

        void OnRefreshCurrentAccessTokenComplete(string message);
    }
}
