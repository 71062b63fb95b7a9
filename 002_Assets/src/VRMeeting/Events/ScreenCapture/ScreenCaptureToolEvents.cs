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

    public class ScreenCaptureObjectSpawnEvent
    {
        public ScreenCaptureObjectSpawnEvent() { }
    }

    public class ScreenCaptureObjectDestroyEvent
    {
        public ScreenCaptureObjectDestroyEvent() { }
    }
}
