using System;

namespace Trollpants.CloudOnce.Internal.Utils
{
    /// <summary>
    /// Contract for achievement service.
    /// Should be used to access and update achievements.
    /// </summary>
    public interface IAchievementUtils
    {
        /// <summary>
        /// Completes an achievement.
        /// </summary>
        /// <param name="id"><see cref="Achievement"/> ID (only for internal, normal should use serialized enum ID)</param>
        /// <param name="internalID">Platform <see cref="Achievement"/> ID.</param>
        /// <param name="onComplete"><see cref="Achievement"/> that was updated or error if fail.</param>
        void Unlock(string id, Action<CloudRequestResult<bool>> onComplete, string internalID = "");

        /// <summary>
        /// Makes a hidden achievement revealed.
        /// </summary>
        /// <param name="id"><see cref="Achievement"/> ID (only for internal, normal should use serialized enum ID)</param>
        /// <param name="internalID">Platform <see cref="Achievement"/> ID.</param>
        /// <param name="onComplete">Action to call on completion containing revealed <see cref="Achievement"/>  or error if fail.</param>
        void Reveal(string id, Action<CloudRequestResult<bool>> onComplete, string internalID = "");

        /// <summary>
        /// Increments an achievement by a certain amount.
        /// </summary>
        /// <param name="id"><see cref="Achievement"/> ID.</param>
        /// <param name="progress">How much to increment by.</param>
        /// <param name="internalID">External platform <see cref="Achievement"/> ID.</param>
        /// <param name="onComplete">Action to call on completion containing <see cref="Achievement"/> or error if failed.</param>
        void Increment(string id, double progress, Action<CloudRequestResult<bool>> onComplete, string internalID = "");

        /// <summary>
        /// Shows the connected sign-in services native achievements overlay
        /// </summary>
        void ShowOverlay();
    }
}
