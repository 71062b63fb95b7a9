using System;

namespace VRMeeting.Data
{
    /// <summary>A host's request to lock (or unlock) one of the members' functions: the host code and the members.</summary>
    [Serializable]
    public class SetHostControlIndividualInputModel
    {
        public string[] slaveUserIds;
        public string hostCode;
        public bool isLock;
        public string token;
        public string version;
    }
}
