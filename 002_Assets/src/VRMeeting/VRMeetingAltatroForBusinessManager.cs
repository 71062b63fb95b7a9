using System;
using System.Collections.Generic;
using System.Linq;
using CommonComponent;
using UnityEngine;
using VRMeeting.Altatro.TALRATIX.OMC;
using VRMeeting.Data;

namespace VRMeeting
{
    /// <summary>
    /// The organisation's rooms (container spaces and the spaces in them) by room token, with their type; the buildings of
    /// the user's organisation; whether the user may enter a room, whether it is locked, and whether the user owns the room
    /// they are in.
    /// </summary>
    public class VRMeetingAltatroForBusinessManager : ManagerComponent<VRMeetingAltatroForBusinessManager>
    {
        public readonly string ORG_MEETING_CONTAINER = "container";
        public readonly string ORG_MEETING_PERSISTENT = "persistent";
        public readonly string ORG_MEETING_DYNAMIC = "dynamic";

        private readonly Dictionary<string, OrgMeetingAndTypeModel> orgMeetings = new Dictionary<string, OrgMeetingAndTypeModel>();

        public IEnumerable<OrgMeetingAndTypeModel> OrgMeetings
        {
            get { return orgMeetings.Values; }
        }

        /// <summary>The buildings of the user's organisation (UsersData.Me.Profile.OrgId) among the retrieved rooms, by room token.</summary>
        public Dictionary<string, OrgMeetingAndTypeModel> ContainerMeetings
        {
            get
            {
                string orgId = VRMeetingDataManager.instance.UsersData.Me.Profile.OrgId;
                return orgMeetings.Values.Where(m => m.orgId == orgId && m.orgMeetingType == ORG_MEETING_CONTAINER).ToDictionary(m => m.roomToken);
            }
        }

        /// <summary>The buildings the user is a member of, by id: in a space of another building the user is a guest.</summary>
        public Dictionary<string, TalratixUserBuildingInfo> OmcBuildings { get; } = new Dictionary<string, TalratixUserBuildingInfo>();

        /// <summary>Whether the rooms (the current room's type among them) and the user's buildings are being retrieved.</summary>
        public bool IsRetrievingOrgMeetingTypeByCurrentRoomToken { get; private set; }

        /// <summary>
        /// Asks the web service for the rooms of the signed-in user's organisations and the OMC for the user's buildings,
        /// and keeps them.
        /// </summary>
        public void RetrieveOrgMeetings(Action onComplete, CallbackDefs.StringDelegate onFailed)
        {
            string accountId = VRMeetingDataManager.instance.UsersData.Me.Profile.Id;
            IsRetrievingOrgMeetingTypeByCurrentRoomToken = true;
            StartCoroutine(new VrMeetingWebServiceHelper().RetrieveOrgMeetingsRequest(new AccountId<string>(accountId), (string json) =>
            {
                OrgMeetingAndTypeModels result = JsonUtility.FromJson<OrgMeetingAndTypeModels>(json);
                orgMeetings.Clear();
                foreach (OrgMeetingAndTypeModel meeting in result.meetings)
                {
                    orgMeetings[meeting.roomToken] = meeting;
                }
                Debug.Log("[VRMeetingAltatroForBusinessManager][RetrieveOrgMeetings] " + orgMeetings.Count + " rooms");
                ManagerComponent<VRMeetingVFBOMCManager>.Instance.GetUserBuildings(accountId, (TalratixUserBuildingInfos infos) =>
                {
                    OmcBuildings.Clear();
                    foreach (TalratixUserBuildingInfo building in infos.buildings)
                    {
                        OmcBuildings[building.building_id] = building;
                    }
                    IsRetrievingOrgMeetingTypeByCurrentRoomToken = false;
                    onComplete();
                }, (ErrorResponse error) =>
                {
                    Debug.LogWarning("[VRMeetingAltatroForBusinessManager][RetrieveOrgMeetings] user buildings: " + error.Msg);
                    IsRetrievingOrgMeetingTypeByCurrentRoomToken = false;
                    onComplete();
                });
            }, (string error) =>
            {
                IsRetrievingOrgMeetingTypeByCurrentRoomToken = false;
                onFailed(error);
            }));
        }

        /// <summary>
        /// Retrieves the rooms and answers those of the user's organisation (UsersData.Me.Profile.OrgId as it is at the
        /// call) as an OrgMeetingAndTypeModels in JSON.
        /// </summary>
        public void RetrieveContainerMeetings(Action<string> onSuccess, Action<string> onFailed)
        {
            string orgId = VRMeetingDataManager.instance.UsersData.Me.Profile.OrgId;
            RetrieveOrgMeetings(() => onSuccess?.Invoke(JsonUtility.ToJson(new OrgMeetingAndTypeModels { meetings = orgMeetings.Values.Where(m => m.orgId == orgId).ToArray() })),
                error => onFailed?.Invoke(error));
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

        public bool IsMeetingOrgTypeDynamic(string roomToken)
        {
            return GetOrgMeetingType(roomToken) == ORG_MEETING_DYNAMIC;
        }

        public bool IsSelfCurrentRoomOwner()
        {
            return VRMeetingDataManager.instance.UsersData.Me.IsHost;
        }

        /// <summary>Whether the user is a member of the container space (building) or persistent space.</summary>
        public void CheckUserValidationOfContainerOrPersistentSpace(string roomToken, Action<bool> onComplete, CallbackDefs.StringDelegate onFailed)
        {
            CheckMembership(roomToken, GetOrgMeetingType(roomToken) == ORG_MEETING_CONTAINER, onComplete, onFailed);
        }

        /// <summary>Whether the user is a member of the dynamic space, and so enters it without a session's ID and code.</summary>
        public void CheckUserValidationOfCurrentDynamicSpace(string roomToken, Action<bool> onComplete, CallbackDefs.StringDelegate onFailed)
        {
            CheckMembership(roomToken, false, onComplete, onFailed);
        }

        public void CheckMeetingRoomLocked(string roomToken, Action<bool> onComplete, CallbackDefs.StringDelegate onFailed)
        {
            StartCoroutine(new VrMeetingWebServiceHelper().CheckMeetingRoomLockedRequest(new RoomToken<string>(roomToken),
                (string answer) => onComplete(bool.Parse(answer)), (string error) => onFailed(error)));
        }

        private void CheckMembership(string roomToken, bool isBuilding, Action<bool> onComplete, CallbackDefs.StringDelegate onFailed)
        {
            string accountId = VRMeetingDataManager.instance.UsersData.Me.Profile.Id;
            ManagerComponent<VRMeetingVFBOMCManager>.Instance.IsUserSpaceMember(accountId, roomToken, isBuilding,
                (TalratixUserIsSpaceMember answer) => onComplete(answer.is_member), (ErrorResponse error) => onFailed(error.Msg));
        }
    }
}
