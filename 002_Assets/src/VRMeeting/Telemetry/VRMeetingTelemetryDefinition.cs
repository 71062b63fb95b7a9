namespace VRMeeting.Telemetry
{
    public static class VRMeetingTelemetryDefinition
    {
        /// <summary>The page of the app's funnel the user is on.</summary>
        public enum Funnel
        {
            VR_Page_Scene_Lobby,
            VR_Page_Scene_Room
        }
    }
}
