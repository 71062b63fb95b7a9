using System;
using System.Collections.Generic;
using CommonComponent;
using UnityEngine;
using VRMeeting.Data;

namespace VRMeeting
{
    /// <summary>
    /// The organisation's meetings (spaces and the buildings that hold them) by room token, with their type, as the web
    /// service gives them for the user's organisation; whether the user owns the room they are in.
    /// </summary>
    public class VRMeetingAltatroForBusinessManager : ManagerComponent<VRMeetingAltatroForBusinessManager>
    {
        public readonly string ORG_MEETING_CONTAINER = "container";

        private readonly Dictionary<string, OrgMeetingAndTypeModel> orgMeetings = new Dictionary<string, OrgMeetingAndTypeModel>();
        private readonly Dictionary<string, OrgMeetingAndTypeModel> containerMeetings = new Dictionary<string, OrgMeetingAndTypeModel>();

        /// <summary>The buildings among the retrieved meetings, by room token.</summary>
        public Dictionary<string, OrgMeetingAndTypeModel> ContainerMeetings
        {
            get { return containerMeetings; }
        }

        /// <summary>
        /// Retrieves the meetings of the user's organisation (UsersData.Me.Profile.OrgId as it is at the call) and keeps
        /// them; onSuccess gets the answer as the web service sent it (an OrgMeetingAndTypeModels).
        /// </summary>
        public void RetrieveContainerMeetings(Action<string> onSuccess, Action<string> onFailed)
        {
            OrgMeetingsInput input = new OrgMeetingsInput { orgId = VRMeetingDataManager.instance.UsersData.Me.Profile.OrgId };
            Debug.Log("[VRMeetingAltatroForBusinessManager][RetrieveContainerMeetings] org: " + input.orgId);
            StartCoroutine(new VrMeetingWebServiceHelper().GetOrgMeetingsRequest(input, json =>
            {
                OrgMeetingAndTypeModels models = JsonUtility.FromJson<OrgMeetingAndTypeModels>(json);
                foreach (OrgMeetingAndTypeModel meeting in models != null && models.meetings != null ? models.meetings : new OrgMeetingAndTypeModel[0])
                {
                    orgMeetings[meeting.roomToken] = meeting;
                    if (meeting.orgMeetingType == ORG_MEETING_CONTAINER)
                    {
                        containerMeetings[meeting.roomToken] = meeting;
                    }
                }
                onSuccess?.Invoke(json);
            }, onFailed));
        }

        public OrgMeetingAndTypeModel GetOrgMeetingData(string roomToken)
        {
            OrgMeetingAndTypeModel meeting;
            return roomToken != null && orgMeetings.TryGetValue(roomToken, out meeting) ? meeting : null;
        }

        public string GetOrgMeetingType(string roomToken)
        {
            OrgMeetingAndTypeModel meeting = GetOrgMeetingData(roomToken);
            return meeting != null ? meeting.orgMeetingType : string.Empty;
        }

        public bool IsMeetingOrgTypeContainer(string roomToken)
        {
            return GetOrgMeetingType(roomToken) == ORG_MEETING_CONTAINER;
        }

        public bool IsSelfCurrentRoomOwner()
        {
            return VRMeetingDataManager.instance.UsersData.Me.IsHost;
        }

        [Serializable]
        public class OrgMeetingsInput
        {
            public string orgId;
        }
    }
}
