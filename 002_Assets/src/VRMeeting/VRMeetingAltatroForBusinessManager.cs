using System.Collections.Generic;
using CommonComponent;

namespace VRMeeting
{
    /// <summary>
    /// The organisation's meetings (spaces) by room token, with their type; whether the user owns the room they are in.
    /// </summary>
    public class VRMeetingAltatroForBusinessManager : ManagerComponent<VRMeetingAltatroForBusinessManager>
    {
        public readonly string ORG_MEETING_CONTAINER = "container";

        private readonly Dictionary<string, string> orgMeetingTypes = new Dictionary<string, string>();

        public string GetOrgMeetingType(string roomToken)
        {
            string type;
            return roomToken != null && orgMeetingTypes.TryGetValue(roomToken, out type) ? type : string.Empty;
        }

        public bool IsMeetingOrgTypeContainer(string roomToken)
        {
            return GetOrgMeetingType(roomToken) == ORG_MEETING_CONTAINER;
        }

        public bool IsSelfCurrentRoomOwner()
        {
            return VRMeetingDataManager.instance.UsersData.Me.IsHost;
        }
    }
}
