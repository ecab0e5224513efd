namespace UI.FloatyText
{
    /// <summary>
    /// Effects are pooled. Initialize runs first, UpdateEffect runs per lerp step, and ResetEffect
    /// runs before the instance is reused.
    /// </summary>
    public interface IFloatyTextEffect
    {
        /// <summary>
        /// Initialize the effect before the effect begins.
        /// This allows effects to setup anything before or after the first frame.
        /// </summary>
        /// <param name="floatyText"></param>
        void Initialize(FloatyText floatyText);

        /// <summary>
        /// Update the effect based on the lerp time.
        /// </summary>
        /// <param name="lerpTime"></param>
        void UpdateEffect(float lerpTime);

        /// <summary>
        /// Resets the effect to it's default state so it can be pooled and reused.
        /// </summary>
        void ResetEffect();
    }
}
