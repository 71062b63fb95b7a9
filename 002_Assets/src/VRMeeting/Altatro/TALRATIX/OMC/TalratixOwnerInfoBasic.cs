using System;

namespace VRMeeting.Altatro.TALRATIX.OMC
{
    /// <summary>
    /// An owner of a building or space, or a session's creator: the hosts of the room.
    /// </summary>
    [Serializable]
    public class TalratixOwnerInfoBasic
    {
        public string acc_id;

        public string name;

        public string email;
    }
}
