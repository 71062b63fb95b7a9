using System;

namespace VRMeeting.Events.RoomDataEvents
{
    /// <summary>
    /// A room-data answer of the web service: the record, as JSON.
    /// </summary>
    [Serializable]
    public class RequestRoomDataEvent
    {
        public string data;
    }
}
