using UnityEngine;

namespace Trollpants.CloudOnce
{
    /// <summary>
    /// The interval in which CloudOnce will check for new cloud values.
    /// </summary>
    public enum Interval
    {
        /// <summary>
        /// No interval, while disabling the cloud manager will stop listening to updates from the cloud and stop uploading further progress.
        /// </summary>
        Disabled = 0,
        /// <summary>
        /// 30 second interval
        /// </summary>
        Every30Seconds = 30,
        /// <summary>
        /// 60 second interval
        /// </summary>
        Every60Seconds = 60,
        /// <summary>
        /// 90 second interval
        /// </summary>
        Every90Seconds = 90,
        /// <summary>
        /// 120 second interval
        /// </summary>
        Every120Seconds = 120,
        /// <summary>
        /// 5 minute interval
        /// </summary>
        Every300Seconds = 300,
        /// <summary>
        /// 10 minute interval
        /// </summary>
        Every600Seconds = 600
    }
}
