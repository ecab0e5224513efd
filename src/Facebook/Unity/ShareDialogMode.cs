/*
 * Selects how sharing is presented; AUTOMATIC, with value zero, is marked as the default.
 */
namespace Facebook.Unity
{
    public enum ShareDialogMode
    {
        AUTOMATIC = 0x0,              // Default.

        NATIVE = 0x1,

        WEB = 0x2,

        FEED = 0x3
    }
}
