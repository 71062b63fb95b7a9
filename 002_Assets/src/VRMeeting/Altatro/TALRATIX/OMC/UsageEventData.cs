using System;

namespace VRMeeting.Altatro.TALRATIX.OMC
{
    /// <summary>
    /// Body of event/usage: how long content of a type was used in a room, from which platform.
    /// </summary>
    [Serializable]
    public class UsageEventData<T1, T2, T3, T4, T5, T6>
    {
        public T1 acc_id;

        public T2 content_type;

        public T3 room_id;

        public T4 platform;

        public T5 used_time;

        public T6 timestamp;

        public UsageEventData(T1 acc_id, T2 content_type, T3 room_id, T4 platform, T5 used_time, T6 timestamp)
        {
            this.acc_id = acc_id;
            this.content_type = content_type;
            this.room_id = room_id;
            this.platform = platform;
            this.used_time = used_time;
            this.timestamp = timestamp;
        }
    }
}
