/*
 * Holds one device notification: its id, type, alert action, tracking id and a dictionary of
 * custom data, all set by the constructor and kept in public fields.
 */
using System.Collections.Generic;

namespace TalreRia
{
    public class DENotification
    {
        public string id;
        public string alertAction;
        public string trackingId;
        public DeviceNotificationType type;
        public Dictionary<string, object> customData;

        public DENotification(string id, DeviceNotificationType type, string alertAction, string trackingId, Dictionary<string, object> customData)
        {
            this.id = id;
            this.type = type;
            this.alertAction = alertAction;
            this.customData = customData;
            this.trackingId = trackingId;
        }
    }
}
