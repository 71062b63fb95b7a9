using System;

namespace VRMeeting.Data
{
    /// <summary>A request for the locks of these members of the room.</summary>
    [Serializable]
    public class GetHostControleIndividualInputModel
    {
        public string[] slaveUserIds;
        public string token;
        public string version;
    }
}
