using System;

namespace VRMeeting.Altatro.TALRATIX.OMC
{
    /// <summary>
    /// Body of event/ai_usage: an AI feature (0 caption, 1 meeting) ran in a room of the organisation from start to end.
    /// </summary>
    [Serializable]
    public class AIUsageEventData<T1, T2, T3, T4, T5, T6>
    {
        public T1 acc_id;

        public T2 room_id;

        public T3 org_id;

        public T4 type;

        public T5 start_ts;

        public T6 end_ts;

        public AIUsageEventData(T1 acc_id, T2 room_id, T3 org_id, T4 type, T5 start_ts, T6 end_ts)
        {
            this.acc_id = acc_id;
            this.room_id = room_id;
            this.org_id = org_id;
            this.type = type;
            this.start_ts = start_ts;
            this.end_ts = end_ts;
        }
    }
}
