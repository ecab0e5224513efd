/*
 * Lists Samsung Apps billing modes: production, always succeed or always fail.
 */
namespace Unibill.Impl
{
    public enum SamsungAppsMode
    {
        PRODUCTION,
        ALWAYS_SUCCEED,
        ALWAYS_FAIL
    }
}
