using UnityEngine;

namespace UI.HUD
{
    /// <summary>
    /// Position is usually converted with WorldToScreen before use. CollectObject handles each
    /// collected object.
    /// </summary>
    public interface ICollectEffectTarget
    {
        /// <summary>
        /// Returns the position of the target object, which is a valid collect target.
        /// Usually should be converted via WorldToScreen
        /// </summary>
        Vector3 Position { get; }

        /// <summary>
        /// Handles an object that has been collected by this target.
        /// </summary>
        void CollectObject(ICollectObject collectedObject);
    }
}
