/*
 * Extends the callback handler with the same three mobile completions as the result handler, but
 * each takes a raw string message.
 */
using Facebook.Unity;
using Facebook.Unity.Mobile.Android;

namespace Facebook.Unity.Mobile
{
    internal interface IMobileFacebookCallbackHandler : IFacebookCallbackHandler
    {
        void OnAppInviteComplete(string message);
        void OnFetchDeferredAppLinkComplete(string message);
        void OnRefreshCurrentAccessTokenComplete(string message);
    }
}
