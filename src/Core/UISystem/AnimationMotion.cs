/*
 * Names animation playback modes; SINGLE_PLAY is an alias that shares ONCE's value.
 */
namespace Core.UISystem
{
    public enum AnimationMotion
    {
        ONCE,
        PING_PONG,
        LOOP,
        SINGLE_PLAY = ONCE
    }
}
