using System;

namespace VRMeeting.Altatro.TALRATIX.OMC
{
    /// <summary>
    /// Body of event/enterroom: the account entered the room.
    /// </summary>
    [Serializable]
    public class EnterRoomEventData<T1, T2, T3>
    {
        public T1 acc_id;

        public T2 room_id;

        public T3 timestamp;

        public EnterRoomEventData(T1 acc_id, T2 room_id, T3 timestamp)
        {
            this.acc_id = acc_id;
            this.room_id = room_id;
            this.timestamp = timestamp;
        }
    }
}
