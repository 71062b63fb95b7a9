using System;

namespace VRMeeting.Altatro.TALRATIX.OMC
{
    /// <summary>
    /// Body naming a space by the token of its room.
    /// </summary>
    [Serializable]
    public class RoomToken<T>
    {
        public T room_token;

        public RoomToken(T room_token)
        {
            this.room_token = room_token;
        }
    }
}
