/*
 * Extends the Facebook interface with calls only available on mobile: a settable share dialog
 * mode, app invites and deferred app link fetching.
 */
using System;
using Facebook.Unity;

namespace Facebook.Unity.Mobile
{
    internal interface IMobileFacebook : IFacebook
    {
        ShareDialogMode ShareDialogMode { get; set; }

        void AppInvite(
            Uri appLinkUrl,
            Uri previewImageUrl,
            FacebookDelegate<IAppInviteResult> callback);

        /// <summary>
        /// Reports completion through the callback with an IAppLinkResult.
        /// </summary>
        void FetchDeferredAppLink(FacebookDelegate<IAppLinkResult> callback);
    }
}
