/*
 * Names the kinds of material property an animation can drive: float, color or vector.
 */
namespace Core.UISystem
{
    public enum MaterialAnimationType
    {
        FloatAnimation,
        ColorAnimation,
        VectorAnimation
    }
}
