/*
 * Classifies a device notification as local, remote, or unknown at zero.
 */
namespace TalreRia
{
    public enum DeviceNotificationType
    {
        Unknown = 0, 
        Local = 1,
        Remote = 2,
    }
}
