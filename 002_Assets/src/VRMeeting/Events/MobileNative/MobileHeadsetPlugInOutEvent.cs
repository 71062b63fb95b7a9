/*
 * Carries one flag: true for a headset plug-out, false for a plug-in.
 */
namespace VRMeeting.Events.MobileNative
{
    public class MobileHeadsetPlugInOutEvent
    {
        public readonly bool isPlugOut;

        public MobileHeadsetPlugInOutEvent(bool isPlugOut)
        {
            this.isPlugOut = isPlugOut;
        }
    }
}
