using System;

namespace VRMeeting.Altatro.TALRATIX.OMC
{
    /// <summary>
    /// One data-collection consent of the user: its kind and 1 (agree) or 0.
    /// </summary>
    [Serializable]
    public class UserDataCollectSetting<T1, T2>
    {
        public T1 type;

        public T2 value;

        public UserDataCollectSetting(T1 type, T2 value)
        {
            this.type = type;
            this.value = value;
        }
    }
}
