namespace VRMeeting.Events.TelemetryEvents
{
    /// <summary>The user opened a chat's messages.</summary>
    public class TelemetryReadChatMessageEvent
    {
    }

    /// <summary>The user sent a chat message.</summary>
    public class TelemetrySentChatMessageEvent
    {
    }

    /// <summary>The user opened a file of that type as a content window.</summary>
    public class TelemetryOpenFileRequestEvent
    {
        public readonly VRMeeting.Events.UI.FileType fileType;

        public TelemetryOpenFileRequestEvent(VRMeeting.Events.UI.FileType fileType)
        {
            this.fileType = fileType;
        }
    }
}
