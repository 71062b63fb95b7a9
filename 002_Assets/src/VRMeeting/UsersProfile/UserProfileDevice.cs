/*
 * Opens and closes the user profile, building-switch and avatar web panels on event bus requests,
 * and gathers two values for ResponseUserOrgInfoDataEvent: the organization buildings the
 * signed-in user belongs to, and the building that holds the current room. Start and the refresh
 * handler start asynchronous lookups and set retrieving flags. Every completion or failure
 * callback clears its flag and calls UpdateRequest, which publishes the response only once no flag
 * is set. A debug GUI menu offers the same panel toggles plus two dont-show-again switches.
 * OpenPortal places a building door entry in front of the headset.
 */
using CommonComponent;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using VRMeeting.Data;
using VRMeeting.Dialog;
using VRMeeting.Events.UsersProfile;
using VRMeeting.Users;
using VRMeeting.Altatro.TALRATIX;
using VRMeeting.Altatro.TALRATIX.OMC;

namespace VRMeeting.UsersProfile
{
    public class UserProfileDevice : MonoBehaviour
    {
        /// <summary>
        /// Prefix for every log line written by this component.
        /// </summary>
        private static readonly string TAG = nameof(UserProfileDevice);

        /// <summary>
        /// Prefabs instantiated by the open/close handlers and by the debug GUI buttons; each must
        /// carry the matching panel controller component.
        /// </summary>
        [SerializeField]
        private GameObject panelPrefab = null;
        [SerializeField]
        private GameObject switchBuildingDialogPrefab = null;
        [SerializeField]
        private GameObject avatarWebPanelPrefab = null;

        /// <summary>
        /// A non-null controller means this component considers that panel open. The event handlers
        /// and the debug GUI share these fields, so a panel opened from one can be closed from the
        /// other.
        /// </summary>
        private UserProfilePanelController userProfilePanelController = null;
        private SwitchBuildingPanelController switchBuildingPanelController = null;
        private AvatarWebPanelController avatarWebPanelController = null;

        /// <summary>
        /// Null until a container meeting list is available. After OnGetOrgMemberComplete it holds
        /// only the meetings that match the member's buildings.
        /// </summary>
        private OrgMeetingAndTypeModels orgBuildings = null;
        /// <summary>
        /// Name and space id of the building holding the current room, or null if it has not been
        /// resolved.
        /// </summary>
        private TalratixSpaceInfoBasic locatedBuilding = null;
        /// <summary>
        /// While any of these flags is true, UpdateRequest holds back the response so listeners
        /// never receive a half-built result.
        /// </summary>
        private bool isRetrievingOrgBuilding = false;
        private bool isRetrievingLocateBuilding = false;
        private bool isRetrievingMyOrgInfo = false;

        private void OnEnable()
        {
            // Each StartListeningEvent call is paired with a StopListeningEvent in OnDisable, so a
            // disabled or destroyed component receives no events. Unity runs OnEnable before
            // Start, so requests can already arrive while the lookups begin.
            EventBus.StartListeningEvent<OpenOrCloseUserProfilePanelEvent>(OnOpenOrCloseUserProfilePanel);
            EventBus.StartListeningEvent<OpenOrCloseSwitchBuildingPanelEvent>(OnOpenOrCloseSwitchBuildingPanel);
            EventBus.StartListeningEvent<OpenOrCloseAvatarWebPanelEvent>(OnOpenOrCloseAvatarWebPanel);
            EventBus.StartListeningEvent<OpenContainerDoorEntryEvent>(OnOpenContainerDoorEntry);
            EventBus.StartListeningEvent<RequestUserOrgInfoDataEvent>(OnRequestUserOrgInfoData);
            EventBus.StartListeningEvent<RequestRefreshUserOrgInfoDataEvent>(OnRequestRefreshUserOrgInfoData);
            DebugGUIMenuManager.RegisterGUIMenuFunc("UserProfile", OnGUIUpdate);
        }
        private void OnDisable()
        {
            EventBus.StopListeningEvent<OpenOrCloseUserProfilePanelEvent>(OnOpenOrCloseUserProfilePanel);
            EventBus.StopListeningEvent<OpenOrCloseSwitchBuildingPanelEvent>(OnOpenOrCloseSwitchBuildingPanel);
            EventBus.StopListeningEvent<OpenOrCloseAvatarWebPanelEvent>(OnOpenOrCloseAvatarWebPanel);
            EventBus.StopListeningEvent<OpenContainerDoorEntryEvent>(OnOpenContainerDoorEntry);
            EventBus.StopListeningEvent<RequestUserOrgInfoDataEvent>(OnRequestUserOrgInfoData);
            EventBus.StopListeningEvent<RequestRefreshUserOrgInfoDataEvent>(OnRequestRefreshUserOrgInfoData);
            DebugGUIMenuManager.UnregisterGUIMenuFunc("UserProfile");
        }
        /// <summary>
        /// Chooses how to build the org building list from the user's profile and the current room,
        /// then resolves the located building.
        /// </summary>
        private void Start()
        {
            Debug.Log($"[{TAG}::Start]");

            User me = VRMeetingDataManager.instance.UsersData.Me;
            // A user without an OrgId gets no org building lookup. Because no flag is set,
            // RetrieveLocatedBuilding may publish a response straight away, with orgBuildings
            // still null.
            if (string.IsNullOrEmpty(me.Profile.OrgId))
            {
                Debug.Log($"[{TAG}::Start] Skip if user didn't have OrgId");
                RetrieveLocatedBuilding();
                return;
            }

            // In a personal office neither lookup runs, so no response is published until a
            // refresh request arrives.
            if (VRMeetingDataManager.instance.SessionData != null && VRMeetingDataManager.instance.SessionData.CurrentFileRoomData != null && VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.isPersonalOffice)
            {
                Debug.Log($"[{TAG}::Start] Skip if user in PersonalOffice");
                return;
            }

            // If the business manager already holds container meetings, they are copied into an
            // array in dictionary order and the network fetch is skipped. Only the member lookup
            // remains before filtering.
            var orgMeetings = ManagerComponent<VRMeetingAltatroForBusinessManager>.Instance.ContainerMeetings;
            if (orgMeetings != null && orgMeetings.Count > 0)
            {
                orgBuildings = new OrgMeetingAndTypeModels();
                orgBuildings.meetings = new OrgMeetingAndTypeModel[orgMeetings.Count];
                var j = 0;
                foreach (KeyValuePair<string, OrgMeetingAndTypeModel> meeting in orgMeetings)
                {
                    orgBuildings.meetings[j] = meeting.Value;
                    Debug.Log($"[{TAG}::Start] ContainerMeetings orgMeetingType: {meeting.Value.orgMeetingType} name: {meeting.Value.name} roomToken: {meeting.Value.roomToken}");
                    j++;
                }
                if (orgBuildings.meetings.Length > 0)
                {
                    // The flag is set before the call so the response stays pending until
                    // OnGetOrgMemberComplete or OnGetOrgMemberFailed clears it.
                    isRetrievingOrgBuilding = true;
                    ManagerComponent<VRMeetingVFBOMCManager>.Instance.GetOrgMember(me.Profile.OrgId, me.Profile.Id,
                        OnGetOrgMemberComplete, OnGetOrgMemberFailed);
                }
            }
            else
            {
                isRetrievingOrgBuilding = true;
                ManagerComponent<VRMeetingAltatroForBusinessManager>.Instance.RetrieveContainerMeetings(
                    OnGetOrgMeetingsSuccess, OnGetOrgMeetingsFailed);
            }
            // This runs after the org flag is set, so a located building found synchronously here
            // does not publish until the org lookup finishes.
            RetrieveLocatedBuilding();
        }

        /// <summary>
        /// Resolves the located building in up to three steps. It uses the current room itself if
        /// it is a container. Otherwise it uses the container named by belongToContainer from the
        /// org buildings already known. Otherwise it asks for the space info by that id. If there
        /// is no session room or no meeting data for its token, nothing changes.
        /// </summary>
        private void RetrieveLocatedBuilding()
        {
            if (VRMeetingDataManager.instance.SessionData == null || VRMeetingDataManager.instance.SessionData.CurrentFileRoomData == null)
                return;
            string token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
            OrgMeetingAndTypeModel info = ManagerComponent<VRMeetingAltatroForBusinessManager>.Instance.GetOrgMeetingData(token);
            if (info != null)
            {
                Debug.Log($"[{TAG}::UpdateOrgMeetingInfo] Current orgId: {info.orgId} orgMeetingType {info.orgMeetingType} orgName: {info.name}");

                bool isCurrSpaceContainer = ManagerComponent<VRMeetingAltatroForBusinessManager>.Instance.IsMeetingOrgTypeContainer(token);
                if (isCurrSpaceContainer)
                {
                    locatedBuilding = new TalratixSpaceInfoBasic();
                    locatedBuilding.name = info.name;
                    locatedBuilding.space_id = info.roomId;
                    isRetrievingLocateBuilding = false;
                    UpdateRequest();
                    return;
                }

                // On the cached path of Start, orgBuildings is the unfiltered list at this point,
                // because filtering happens later in the member callback. On the fetch path it is
                // usually still null, so the lookup falls through to GetSpaceInfo.
                bool found = false;
                if (orgBuildings != null)
                {
                    foreach (var meeting in orgBuildings.meetings)
                    {
                        // A match requires both the same token and that the token is of container
                        // type. A non-container meeting with the parent's token is passed over.
                        if (meeting.roomToken == info.belongToContainer && ManagerComponent<VRMeetingAltatroForBusinessManager>.Instance.IsMeetingOrgTypeContainer(meeting.roomToken))
                        {
                            locatedBuilding = new TalratixSpaceInfoBasic();
                            locatedBuilding.name = meeting.name;
                            locatedBuilding.space_id = meeting.roomId;
                            found = true;
                            break;
                        }
                    }
                }
                if (found)
                {
                    isRetrievingLocateBuilding = false;
                    UpdateRequest();
                }
                else
                {
                    string spaceId = info.belongToContainer;
                    ManagerComponent<VRMeetingVFBOMCManager>.Instance.GetSpaceInfo(spaceId, OnGetSpaceInfoComplete, OnGetSpaceInfoFailed);
                }
            }
        }

        /// <summary>
        /// The single point that publishes ResponseUserOrgInfoDataEvent. Each callback calls it
        /// after clearing its own flag, and the last one to finish sends the combined result.
        /// </summary>
        private void UpdateRequest()
        {
            if (isRetrievingOrgBuilding || isRetrievingLocateBuilding || isRetrievingMyOrgInfo)
                return;
            EventBus.TriggerEvent(new ResponseUserOrgInfoDataEvent(orgBuildings, locatedBuilding));
        }

        /// <summary>
        /// Debug menu drawn through DebugGUIMenuManager. Each button pair shows either Open or
        /// Close, depending on whether this component still holds the controller.
        /// </summary>
        private void OnGUIUpdate()
        {
            if (userProfilePanelController == null)
            {
                if (GUILayout.Button("Open Panel"))
                {
                    userProfilePanelController = Instantiate<GameObject>(panelPrefab).GetComponent<UserProfilePanelController>();
                }
            }
            else
            {
                if (GUILayout.Button("Close Panel"))
                {
                    // The panel is asked to close through its own close handler before the
                    // reference is dropped, so the next click instantiates a fresh panel.
                    userProfilePanelController.OnCloseBtnClick();
                    userProfilePanelController = null;
                }
            }

            if (switchBuildingPanelController == null)
            {
                if (GUILayout.Button("Open Switch Building Panel"))
                {
                    switchBuildingPanelController = Instantiate<GameObject>(switchBuildingDialogPrefab).GetComponent<SwitchBuildingPanelController>();
                }
            }
            else
            {
                if (GUILayout.Button("Close Switch Building Panel"))
                {
                    switchBuildingPanelController.OnCloseBtnClick();
                    switchBuildingPanelController = null;
                }
            }

            if (avatarWebPanelController == null)
            {
                if (GUILayout.Button("Open Avatar Web Panel"))
                {
                    avatarWebPanelController = Instantiate<GameObject>(avatarWebPanelPrefab).GetComponent<AvatarWebPanelController>();
                }
            }
            else
            {
                if (GUILayout.Button("Close Avatar Web Panel"))
                {
                    avatarWebPanelController.OnCloseBtnClick();
                    avatarWebPanelController = null;
                }
            }

            // Each key toggles the stored dont-show-again state of the named dialog. The button
            // label shows the state it will change to, not the current state.
            string key = "CheckSwitchOrgDialog";
            bool dontShowAgain = VRMeetingDialogManager.instance.GetDontShowAgain(key, out string data);
            if (dontShowAgain && GUILayout.Button("Uncheck dont-show-again CheckSwitchOrg"))
            {
                VRMeetingDialogManager.instance.SaveDontShowAgain(key, false, "DialogOptionOk", null);
            }
            else if (!dontShowAgain && GUILayout.Button("Checked dont-show-again CheckSwitchOrg"))
            {
                VRMeetingDialogManager.instance.SaveDontShowAgain(key, true, "DialogOptionOk", null);
            }

            key = "CheckEnterBuildingDialog";
            dontShowAgain = VRMeetingDialogManager.instance.GetDontShowAgain(key, out data);
            if (dontShowAgain && GUILayout.Button("Uncheck dont-show-again CheckEnterBuilding"))
            {
                VRMeetingDialogManager.instance.SaveDontShowAgain(key, false, "DialogOptionOk", null);
                return;
            }
            else if (!dontShowAgain && GUILayout.Button("Checked dont-show-again CheckEnterBuilding"))
            {
                VRMeetingDialogManager.instance.SaveDontShowAgain(key, true, "DialogOptionOk", null);
            }
        }

        /// <summary>
        /// Toggle handler: the event carries no open/close flag, so the same event opens the panel
        /// when none is held and closes it otherwise.
        /// </summary>
        private void OnOpenOrCloseUserProfilePanel(OpenOrCloseUserProfilePanelEvent inEvent)
        {
            Debug.Log($"[{TAG}::OnOpenOrCloseUserProfilePanel] panelController is null {userProfilePanelController == null}");
            if (userProfilePanelController == null)
            {
                userProfilePanelController = Instantiate(panelPrefab).GetComponent<UserProfilePanelController>();
            }
            else
            {
                userProfilePanelController.OnCloseBtnClick();
                userProfilePanelController = null;
            }
        }

        /// <summary>
        /// Same toggle rule as the profile panel, applied to the building-switch dialog.
        /// </summary>
        private void OnOpenOrCloseSwitchBuildingPanel(OpenOrCloseSwitchBuildingPanelEvent inEvent)
        {
            Debug.Log($"[{TAG}::OnOpenOrCloseSwitchBuildingPanel] panelController is null {switchBuildingPanelController == null}");
            if (switchBuildingPanelController == null)
            {
                switchBuildingPanelController = Instantiate(switchBuildingDialogPrefab).GetComponent<SwitchBuildingPanelController>();
            }
            else
            {
                switchBuildingPanelController.OnCloseBtnClick();
                switchBuildingPanelController = null;
            }
        }

        /// <summary>
        /// Same toggle rule, applied to the avatar web panel.
        /// </summary>
        private void OnOpenOrCloseAvatarWebPanel(OpenOrCloseAvatarWebPanelEvent inEvent)
        {
            Debug.Log($"[{TAG}::OnOpenOrCloseAvatarWebPanel] panelController is null {avatarWebPanelController == null}");
            if (avatarWebPanelController == null)
            {
                avatarWebPanelController = Instantiate(avatarWebPanelPrefab).GetComponent<AvatarWebPanelController>();
            }
            else
            {
                avatarWebPanelController.OnCloseBtnClick();
                avatarWebPanelController = null;
            }
        }

        /// <summary>
        /// Republishes the data held now if no lookup is pending. Otherwise it sends nothing here,
        /// and the requester gets the response when the last pending callback calls UpdateRequest.
        /// </summary>
        private void OnRequestUserOrgInfoData(RequestUserOrgInfoDataEvent inEvent)
        {
            Debug.Log($"[{TAG}::OnRequestUserOrgInfoData] isRetrievingOrgBuilding: {isRetrievingOrgBuilding} isRetrievingLocateBuilding: {isRetrievingLocateBuilding} isRetrievingMyOrgInfo: {isRetrievingMyOrgInfo}");
            UpdateRequest();
        }
        /// <summary>
        /// Ignored while an org building or user info lookup is already running, so overlapping
        /// refreshes cannot start duplicate requests. The located building is neither cleared nor
        /// looked up again.
        /// </summary>
        private void OnRequestRefreshUserOrgInfoData(RequestRefreshUserOrgInfoDataEvent inEvent)
        {
            Debug.Log($"[{TAG}::OnRequestRefreshUserOrgInfoData] isRetrievingOrgBuilding: {isRetrievingOrgBuilding} isRetrievingMyOrgInfo: {isRetrievingMyOrgInfo}");
            if (isRetrievingOrgBuilding || isRetrievingMyOrgInfo)
            {
                return;
            }

            // Clearing the old list means the response sent after this refresh carries null if the
            // fetch fails, rather than the previous buildings.
            orgBuildings = null;
            isRetrievingOrgBuilding = true;
            ManagerComponent<VRMeetingAltatroForBusinessManager>.Instance.RetrieveContainerMeetings(OnGetOrgMeetingsSuccess, OnGetOrgMeetingsFailed);

            isRetrievingMyOrgInfo = true;
            // The user info lookup is keyed only by the logged-in account id. The complete
            // callback matches on that same id.
            string[] accountIds = new string[] { SocialManager.instance.GetLoggedAccountId() };
            ManagerComponent<VRMeetingVFBOMCManager>.Instance.GetUserInfoByAccountId(accountIds, OnCheckTALRATIXUserInfoComplete, OnCheckTALRATIXUserInfoFail, true);
        }

        private void OnOpenContainerDoorEntry(OpenContainerDoorEntryEvent inEvent)
        {
            // Runs as a coroutine because OpenPortal waits one frame before placing the door.
            StartCoroutine(OpenPortal(inEvent.orgBuilding));
        }

        /// <summary>
        /// Stores the first member whose acc_id equals the logged account id as the user's own
        /// info. A null result, no match and a match all clear the flag and call UpdateRequest.
        /// </summary>
        private void OnCheckTALRATIXUserInfoComplete(TalratixUserInfos talratixUserInfos)
        {
            Debug.Log($"[{TAG}::OnCheckTALRATIXUserInfoComplete]");
            if (talratixUserInfos == null)
            {
                Debug.LogError($"[{TAG}::OnCheckTALRATIXUserInfoComplete] Retrieved talratixOrgInfos is null");
                isRetrievingMyOrgInfo = false;
                UpdateRequest();
                return;
            }

            string loggedAccountId = SocialManager.instance.GetLoggedAccountId();
            foreach (TalratixUserInfo talratixUserInfo in talratixUserInfos.members)
            {
                if (talratixUserInfo.acc_id == loggedAccountId)
                {
                    Debug.Log($"[{TAG}::OnCheckTALRATIXUserInfoComplete] Set MyTalratixUserInfo");
                    VRMeetingDataManager.instance.UsersData.Me.MyTalratixUserInfo = talratixUserInfo;
                    isRetrievingMyOrgInfo = false;
                    UpdateRequest();
                    return;
                }
            }

            Debug.LogError($"[{TAG}::OnCheckTALRATIXUserInfoComplete] Could not find MyTalratixUserInfo");
            isRetrievingMyOrgInfo = false;
            UpdateRequest();
        }
        private void OnCheckTALRATIXUserInfoFail(ErrorResponse errorRes)
        {
            Debug.LogError($"[{TAG}::OnCheckTALRATIXUserInfoFail] Error: {errorRes.Msg}");
            isRetrievingMyOrgInfo = false;
            UpdateRequest();
        }

        /// <summary>
        /// Parses the fetched container meetings as JSON. A parse error or an empty list ends the
        /// org lookup at once. A non-empty list keeps the flag set until the member lookup returns
        /// and filters it.
        /// </summary>
        private void OnGetOrgMeetingsSuccess(string inStr)
        {
            Debug.Log($"[{TAG}::OnGetOrgMeetingsSuccess]");
            OrgMeetingAndTypeModels locRes = null;
            try
            {
                locRes = JsonUtility.FromJson<OrgMeetingAndTypeModels>(inStr);
            }
            catch (Exception err)
            {
                Debug.LogError($"[{TAG}::OnGetOrgMeetingsSuccess] e : " + err.Message + ", raw :  " + inStr);
                isRetrievingOrgBuilding = false;
                UpdateRequest();
                return;
            }

            // Unlike Start, the list is stored before the member lookup, so a concurrent located
            // building search can already see the unfiltered meetings.
            if (locRes != null && locRes.meetings.Length > 0)
            {
                orgBuildings = locRes;
                if (orgBuildings.meetings.Length > 0)
                {
                    User me = VRMeetingDataManager.instance.UsersData.Me;

                    ManagerComponent<VRMeetingVFBOMCManager>.Instance.GetOrgMember(me.Profile.OrgId, me.Profile.Id, 
                        OnGetOrgMemberComplete, OnGetOrgMemberFailed);
                }
            }
            else
            {
                Debug.LogError($"[{TAG}::OnGetOrgMeetingsSuccess] Unable to parse the string, raw data : " + inStr);
                isRetrievingOrgBuilding = false;
                UpdateRequest();
            }
        }
        private void OnGetOrgMeetingsFailed(string errorStr)
        {
            Debug.LogError($"[{TAG}::GetOrgInfoFailed] {errorStr}");
            isRetrievingOrgBuilding = false;
            UpdateRequest();
        }

        /// <summary>
        /// Filtering runs before the flag is cleared, so the published response holds the filtered
        /// list.
        /// </summary>
        private void OnGetOrgMemberComplete(TalratixOrgMember inTalratixOrgMember)
        {
            Debug.Log($"[{TAG}::OnGetOrgMemberComplete]");
            FilterValidOrgBuilding(inTalratixOrgMember);
            isRetrievingOrgBuilding = false;
            UpdateRequest();
        }
        /// <summary>
        /// On failure, orgBuildings keeps whatever it held, which may be the unfiltered meeting
        /// list.
        /// </summary>
        private void OnGetOrgMemberFailed(ErrorResponse errorRes)
        {
            Debug.LogError($"[{TAG}::OnGetOrgMemberFailed] {errorRes.Msg}");
            isRetrievingOrgBuilding = false;
            UpdateRequest();
        }

        /// <summary>
        /// A null reply or a reply without space data only logs an error. locatedBuilding stays as
        /// it was and no response is published from here.
        /// </summary>
        private void OnGetSpaceInfoComplete(TalratixSpaceInfo inTalratixUserInfos)
        {
            if (inTalratixUserInfos == null || inTalratixUserInfos.space == null)
            {
                Debug.LogError($"[{TAG}::OnGetSpaceInfoComplete] Space info is null or empty!");
                return;
            }
            Debug.Log($"[{TAG}::OnGetSpaceInfoComplete] type: {inTalratixUserInfos.space.type} name: {inTalratixUserInfos.space.name}");
            locatedBuilding = new TalratixSpaceInfoBasic();
            locatedBuilding.name = inTalratixUserInfos.space.name;
            locatedBuilding.space_id = inTalratixUserInfos.space.space_id;
            isRetrievingLocateBuilding = false;
            UpdateRequest();
        }
        private void OnGetSpaceInfoFailed(ErrorResponse errorRes)
        {
            Debug.LogError($"[{TAG}::OnGetSpaceInfoFailed] Code: {errorRes.Code} Msg: {errorRes.Msg}");
            isRetrievingLocateBuilding = false;
            UpdateRequest();
        }

        /// <summary>
        /// Keeps each meeting whose roomToken equals some building_id of the member, in the
        /// original meeting order. For example, meetings with tokens A, B and C against buildings
        /// [C, A] become [A, C]. If the member data is null or has no buildings, the list is left
        /// as it was.
        /// </summary>
        private void FilterValidOrgBuilding(TalratixOrgMember inTalratixOrgMember)
        {
            if (inTalratixOrgMember == null)
            {
                Debug.LogError($"[{TAG}::FilterValidOrgBuilding] Org members data is null");
                return;
            }
            Debug.Log($"[{TAG}::FilterValidOrgBuilding]");
            var talratixBuildingInfos = inTalratixOrgMember.buildings;

            if (talratixBuildingInfos == null || talratixBuildingInfos.Count <= 0)
            {
                Debug.LogError($"[{TAG}::FilterValidOrgBuilding] Could not find any building which belong to.");
                return;
            }
            var validOrgMeetings = new List<OrgMeetingAndTypeModel>();
            foreach (var orgMeeting in orgBuildings.meetings)
            {
                foreach (var building in talratixBuildingInfos)
                {
                    if (orgMeeting.roomToken == building.building_id)
                    {
                        Debug.Log($"[{TAG}::FilterValidOrgBuilding] My own meeting type: {orgMeeting.orgMeetingType} name: {orgMeeting.name} token: {orgMeeting.roomToken}");
                        validOrgMeetings.Add(orgMeeting);
                        // The break stops at the first matching building, so a meeting is added at
                        // most once even if the same id appears twice among the buildings.
                        break;
                    }
                }
            }
            // Replaces the array in place. Callers that read orgBuildings.meetings after this see
            // only the user's buildings.
            orgBuildings.meetings = validOrgMeetings.ToArray();
        }

        private IEnumerator OpenPortal(OrgMeetingAndTypeModel buildInfo)
        {
            // The door is created unparented at unit scale, given the building data, and told to
            // click itself once clicking is allowed.
            GameObject prefab = Instantiate(VRMeetingPrefabManager.instance.InMeetingPrefab.AltatrorelatedPrefabsCategory.altatroTalratixContainerEntryBtnDoorTemplate);
            TalratixContainerDoorEntryBtnController containerDoor = prefab.GetComponent<TalratixContainerDoorEntryBtnController>();
            containerDoor.transform.SetParent(null);
            containerDoor.transform.localScale = Vector3.one;
            containerDoor.SetData(buildInfo);
            containerDoor.WaitCanClickThenOnDoorBtnClick();

            // Placement waits one frame after creation, so the door is positioned using the
            // headset pose of the next frame.
            yield return null;

            float distance = 2f;
            Vector3 headForward = CommonComponent.VRSystem.instance.HmdManager.CameraHeadObj.transform.forward;
            // Zeroing the vertical part keeps the door upright and at head height, whatever the
            // head pitch.
            headForward.y = 0;
            headForward.Normalize();
            Vector3 portalPosition = CommonComponent.VRSystem.instance.HmdManager.CameraHeadObj.transform.position + headForward * distance;
            containerDoor.transform.position = portalPosition;
            // Looking at a point behind itself turns the door's forward axis opposite to the
            // flattened head direction. With the head at (0, 1.6, 0) facing +z, the door sits at
            // (0, 1.6, 2) with its forward axis along -z.
            containerDoor.transform.LookAt(containerDoor.transform.position - headForward);
        }
    }
}
