using UnityEngine;
using UnityEngine.Events;

namespace Trollpants.CloudOnce.Internal.Providers
{
    /// <summary>
    /// Cloud provider interface which is base for what needs to be provided for CloudOnce to initalize with an underlying service provider.
    /// 
    /// A provider needs to be able to determine how to authenticate with the service, and then hook into accepted events of CloudOnce.
    /// </summary>
    public interface ICloudProvider
    {
        // Events
        event UnityAction OnSignedIn;
        /// <summary>
        /// Sign-in success and failure are separate events. A caller waiting on sign-in needs
        /// handlers for both.
        /// </summary>
        event UnityAction OnSignInFailed;
        event UnityAction OnInitializeComplete;
        event UnityAction OnShutDown;
        /// <summary>
        /// Save and load completion each pass a bool describing the outcome of that operation.
        /// </summary>
        event UnityAction<bool> OnCloudSaveComplete;
        event UnityAction<bool> OnCloudLoadComplete;
        /// <summary>
        /// Carries the new cloud values as a string array.
        /// </summary>
        event UnityAction<string[]> OnNewCloudValues;
        /// <summary>
        /// Raised once the player's image has been downloaded, which means PlayerImage may change
        /// after sign-in.
        /// </summary>
        event UnityAction OnPlayerImageDownloaded;

        // Obsolete events
        [System.Obsolete("OBSOLETE: Please use OnInitializeComplete instead.", true)]
        event UnityAction<bool> OnStartupComplete;
        /// <summary>
        /// These obsolete members have error set to true, so any use fails to compile. Implementers
        /// still have to declare them, because they remain interface members.
        /// </summary>
        [System.Obsolete("OBSOLETE: Please use OnCloudLoadComplete instead.", true)]
        event UnityAction<bool> OnLoadComplete;
        [System.Obsolete("OBSOLETE: Please use OnCloudSaveComplete instead.", true)]
        event UnityAction<bool> OnSaveComplete;

        // Properties
        /// <summary>
        /// Name of the cloud provider service, i.e. "Google Play Games".
        /// </summary>
        string ServiceName { get; }
        /// <summary>
        /// Unique player ID, or empty string if signed out.
        /// </summary>
        string PlayerID { get; }
        /// <summary>
        /// Display name of the player.
        /// </summary>
        string PlayerDisplayName { get; }
        /// <summary>
        /// The player's image/avatar. If no image is available this may return a default value.
        /// </summary>
        Texture2D PlayerImage { get; }
        /// <summary>
        /// Determines whether the player is signed-in to the provided cloud service.
        /// </summary>
        bool IsSignedIn { get; }
        /// <summary>
        /// Determines whether save will actually be uploaded to the cloud, use this for an easy enable/disable switch for the entire service.
        /// Note: The underlying service provider has to verify this value.
        /// </summary>
        bool CloudSaveEnabled { get; }
        /// <summary>
        /// How often the service provider should check for new cloud values (will push new events).
        /// Note: The underlying service provider has to verify this value.
        /// </summary>
        Interval AutoLoadInterval { get; set; }

        // Sub interfaces
        GenericLeaderboardsWrapper Leaderboards { get; }
        /// <summary>
        /// Leaderboards, achievements and storage are reached through these sub-objects, not
        /// through methods on the provider itself.
        /// </summary>
        GenericAchievementsWrapper Achievements { get; }
        ICloudStorageProvider Storage { get; }

        // Methods
        void Initialize(bool activateCloudSave = true);
        /// <summary>
        /// ShutDown is the counterpart of Initialize. Listeners learn of it through OnShutDown.
        /// </summary>
        void ShutDown();
    }
}
