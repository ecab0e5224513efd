/*
 * Lists the Open Graph action kinds: SEND, ASKFOR and TURN.
 */
namespace Facebook.Unity
{
    public enum OGActionType
    {
        SEND,
        ASKFOR,
        TURN
    }
}
