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
}
