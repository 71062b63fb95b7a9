/*
 * Carries a device type as a plain int rather than an enum, so callers pass the raw number.
 */
using UnityEngine;

namespace VRMeeting.Events.MobileNative
{
    public class MobileCommunicationDeviceChangeEvent
    {
        public readonly int deviceType = -1;

        public MobileCommunicationDeviceChangeEvent(int deviceType)
        {
            this.deviceType = deviceType;
        }
    }
}
