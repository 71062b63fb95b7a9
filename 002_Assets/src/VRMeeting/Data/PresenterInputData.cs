using System;

namespace VRMeeting.Data
{
    /// <summary>
    /// A request to set or clear the room's presenter (the room's file-service token and the user).
    /// </summary>
    [Serializable]
    public class PresenterInputData
    {
        public string token;
        public string Uid;
    }
}
