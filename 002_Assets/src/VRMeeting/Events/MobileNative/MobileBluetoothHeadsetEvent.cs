/*
 * Carries one flag reporting whether a Bluetooth headset is on.
 */
using UnityEngine;

namespace VRMeeting.Events.MobileNative
{
    public class MobileBluetoothHeadsetEvent
    {
        public readonly bool isOn;

        public MobileBluetoothHeadsetEvent(bool isOn)
        {
            this.isOn = isOn;
        }
    }
}
