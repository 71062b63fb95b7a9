namespace VRMeeting.Events.ScreenCapture
{
    public class CreateScreenCaptureToolEvent
    {
        public CreateScreenCaptureToolEvent() { }
    }

    public class DestroyScreenCaptureToolEvent
    {
        public DestroyScreenCaptureToolEvent() { }
    }
}
