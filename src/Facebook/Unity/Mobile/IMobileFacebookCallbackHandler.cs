/*
 * Adds mobile callback entry points that receive a raw string message when an app invite or a
 * deferred link fetch finishes.
 */
using Facebook.Unity;

namespace Facebook.Unity.Mobile
{
    internal interface IMobileFacebookCallbackHandler : IFacebookCallbackHandler
    {
        void OnAppInviteComplete(
            string message);

        void OnFetchDeferredAppLinkComplete(string message);
    }
}
