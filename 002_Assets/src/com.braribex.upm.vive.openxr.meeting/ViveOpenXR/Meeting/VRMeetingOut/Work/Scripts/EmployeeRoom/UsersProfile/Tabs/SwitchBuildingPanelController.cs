/*
 * Drives a panel where the user picks an organisation and then a building in it. Start asks for
 * the user's org data over the EventBus. The response fills a per-org cache of building lists,
 * keyed by org id, and builds one toggle item per building. Choosing an item opens a confirmation
 * dialog. Confirming raises an entry event when the building differs from the current one, reports
 * the id through SelectResultCallback and destroys the panel. Switching org goes through a picker
 * and a confirmation dialog, then either reuses the cache or fetches that org's meetings and
 * filters them by the user's own buildings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using CommonComponent;
using VRMeeting.Data;
using VRMeeting.Events;
using VRMeeting.Events.AppEvents;
using VRMeeting.Events.TelemetryEvents;
using VRMeeting.Events.UI;
using VRMeeting.Events.UsersProfile;
using VRMeeting.Menu;
using VRMeeting.Menu.InteractionMenu;
using VRMeeting.SyncUiObj;
using VRMeeting.UI;
using VRMeeting.UsersProfile.UI;
using VRMeeting.Users;
using VRMeeting.Altatro.TALRATIX.OMC;

namespace VRMeeting.UsersProfile
{
    /// <summary>
    /// Lives on the panel root; Close destroys the whole GameObject, so each showing of the panel
    /// needs a new instance.
    /// </summary>
    public class SwitchBuildingPanelController : MonoBehaviour
    {
        [SerializeField] private SwitchBuildingPanelView panelView;
        [SerializeField] private ToggleGroupButtonCtrl toggleGroupCtrl;
        [SerializeField] private GameObject ToggleItemPrefab;
        [SerializeField] private PDSUGUIViewportHelper viewportHelper;
        [SerializeField] private NORVATECVertScrollBarHelper scrollBarHelper;
        /// <summary>
        /// Both dialogs share one type: this one confirms an org switch and the next confirms
        /// entering a building; Start binds each to its own confirm handler.
        /// </summary>
        [SerializeField] private SwitchBuildingDialogCtrl switchOrgDialogCtrl;
        [SerializeField] private SwitchBuildingDialogCtrl switchBuildingDialogCtrl;
        [SerializeField] private SelectOrgDialogCtrl selectOrgDialogCtrl;

        /// <summary>
        /// Rebuilt on every SetupBuildingItems call in the order of the meetings array, and
        /// searched by building id when a dialog is confirmed.
        /// </summary>
        private List<SwitchBuildingItemController> buildingItemList = new();
        /// <summary>
        /// Building lists per org id. The data response resets it to the user's current org only;
        /// other orgs are added after a successful fetch. OnConfirmBuildingBtnClick reads the entry
        /// for selectedOrg, so the listed org needs an entry here.
        /// </summary>
        private Dictionary<string, OrgMeetingAndTypeModels> buildingInfoTable = new();

        private Action closeDialogCallback;
        public Action CloseDialogCallback { get { return closeDialogCallback; } set { closeDialogCallback = value; } }
        
        private Action<string> selectResultCallback;
        public Action<string> SelectResultCallback { get { return selectResultCallback; } set { selectResultCallback = value; } }

        /// <summary>
        /// The org and building the user was in when the data arrived. They let the panel ignore a
        /// press on the current building and restore the selection when switching back to this org.
        /// </summary>
        private string initSelectedOrgId;
        private string initSelectedBuildId;
        /// <summary>
        /// The org whose buildings are listed. SetupOrgItems sets it from the profile, and it
        /// changes only when an org switch is confirmed.
        /// </summary>
        private TalratixOrgInfoBasic selectedOrg;
        private SwitchBuildingItemController selectedBuildingItem;

        /// <summary>
        /// The pending delayed visibility pass, kept so that a new scroll change or Close can stop
        /// it.
        /// </summary>
        private Coroutine updateItemVisibleCoroutine;
        /// <summary>
        /// Set by SetAsChildPanel. It must be set before Start for the close button, the placement
        /// and the open/close events to follow it.
        /// </summary>
        private bool isChildPanel;

        private static readonly string TAG = nameof(SwitchBuildingPanelController);

        /// <summary>
        /// Subscribing here, before Start raises the request, lets the first response reach the
        /// handler. The focus event is keyed by the GameObject name and paired with the leave event
        /// in OnDisable.
        /// </summary>
        private void OnEnable()
        {
            EventBus.StartListeningEvent<ResponseUserOrgInfoDataEvent>(OnResponseUserOrgInfoData);
            EventBus.TriggerEvent(new MenuFocusEvent(gameObject.name));
        }

        private void OnDisable()
        {
            EventBus.StopListeningEvent<ResponseUserOrgInfoDataEvent>(OnResponseUserOrgInfoData);
            EventBus.TriggerEvent(new MenuLeaveFocusEvent(gameObject.name));
        }

        private void Start()
        {
            Debug.Log($"[{TAG}::Start]");
            switchOrgDialogCtrl.Initialize(OnConfirmOrgBtnClick);
            switchBuildingDialogCtrl.Initialize(OnConfirmBuildingBtnClick);
            selectOrgDialogCtrl.Initialize(OnSelectOrgBtnClick);
            // The org menu starts hidden and the loader visible until OnResponseUserOrgInfoData
            // runs.
            panelView.SetOrgMenuEnable(false);
            panelView.SetLoadingObjEnable(true);
            panelView.SetMobileCloseBtnActive(false);
            panelView.SetCloseBtnActive(!isChildPanel);
            // A standalone panel is moved in front of the player after one second and announces
            // itself. A child panel skips both and shows a back button instead of close.
            if(!isChildPanel)
            {
                VRMeetingFrontMenuManager.instance.MoveInFrontOfPlayerWithDelay(transform, 1f);
                EventBus.TriggerEvent(new SwitchBuildingPanelOpenEvent(this));
            }

            // Request userinfo
            EventBus.TriggerEvent(new RequestUserOrgInfoDataEvent());
        }

        private void SetupOrgItems()
        {
            User self = VRMeetingDataManager.instance.UsersData.Me;
            // Without org info it returns before setting the org name or grid layout.
            if (self.MyTalratixUserInfo == null || self.MyTalratixUserInfo.org == null)
            {
                return;
            }

            // Finds the profile's current org. If none matches, selectedOrg keeps its earlier
            // value, which is null on the first load.
            foreach (var org in self.MyTalratixUserInfo.org)
            {
                if (org.org_id == self.Profile.OrgId)
                {
                    selectedOrg = org;
                    break;
                }
            }
            selectOrgDialogCtrl.SetupOrgItem();
            panelView.SetOrgName(self.Profile.OrgName);
            // The org count becomes the grid's column count, which the view caps at four.
            panelView.UpdateOrgMenuLayout(self.MyTalratixUserInfo.org.Count);
        }

        /// <summary>
        /// Rebuilds the toggle list from one org's data. Callers pass the initial building id only
        /// for the initial org, and string.Empty otherwise, so the toggled item and
        /// selectedBuildingItem are set only when a roomId matches.
        /// </summary>
        private void SetupBuildingItems(OrgMeetingAndTypeModels orgBuildInfo, string selectId)
        {
            Debug.Log($"[{TAG}::SetupBuildingItems] selectId: {selectId}");
            // Makes sure the view's GameObject is active before items are added.
            panelView.SetDialogEnable(true);
            // Old toggles leave the group and the item list is cleared, so buildings of a
            // previously shown org can no longer be found by id.
            toggleGroupCtrl.RemoveAllToggleBtns();
            buildingItemList.Clear();

            foreach (var buildInfo in orgBuildInfo.meetings)
            {
                Debug.Log($"[{TAG}::SetupBuildingItems] add building item data id: {SyncStringUtils.GetHideString(buildInfo.roomId, 3)}, name: {SyncStringUtils.GetHideString(buildInfo.name, 3)}");
                GameObject itemPrefabInstance = Instantiate(ToggleItemPrefab);

                var buildingItem = itemPrefabInstance.GetComponent<SwitchBuildingItemController>();
                buildingItem.Initialize(buildInfo);
                buildingItemList.Add(buildingItem);

                var toggleItem = itemPrefabInstance.GetComponent<ToggleButtonCtrl>();
                toggleGroupCtrl.AddToggleBtn(toggleItem);
                if (buildInfo.roomId == selectId)
                {
                    Debug.Log($"[{TAG}::SetupBuildingItems] Find select item: {SyncStringUtils.GetHideString(buildInfo.name, 3)}");
                    selectedBuildingItem = buildingItem;
                    toggleGroupCtrl.SetInitToggleBtn(toggleItem);
                }
                
                // The lambda captures this iteration's buildInfo, so each item reports its own
                // roomId when pressed.
                itemPrefabInstance.GetComponent<InteractButton>().OnPressedUpEvent.AddListener(() => OnSelectBuildingItemClick(buildInfo.roomId));
            }

            // More than four buildings anchor the list to the top so it scrolls down from there;
            // four or fewer are centred vertically. For example, 5 meetings give UpperCenter and 3
            // give MiddleCenter.
            TextAnchor textAnchor = orgBuildInfo.meetings.Length > 4 ? TextAnchor.UpperCenter : TextAnchor.MiddleCenter;
            panelView.UpdateScrollViewAlignment(textAnchor);
            scrollBarHelper.SetScrollValue(1);
        }

        /// <summary>
        /// Stops any pending visibility pass and raises the close event only for a standalone
        /// panel, mirroring the open event in Start. Callers that must notify the owner invoke
        /// closeDialogCallback before calling this.
        /// </summary>
        private void Close()
        {
            if (updateItemVisibleCoroutine != null)
            {
                StopCoroutine(updateItemVisibleCoroutine);
                updateItemVisibleCoroutine = null;
            }
            
            if(!isChildPanel)
            {
                EventBus.TriggerEvent(new SwitchBuildingPanelCloseEvent(this));
            }
            Destroy(gameObject);
        }

        /// <summary>
        /// Must run before Start. It resets both scales to one and shows the back button; Start
        /// then hides close and skips placement and the open event.
        /// </summary>
        public void SetAsChildPanel()
        {
            isChildPanel = true;
            panelView.SetRootScale(Vector3.one);
            panelView.SetCanvasScale(Vector3.one);
            panelView.SetBackBtnActive(true);
        }

        private void OnResponseUserOrgInfoData(ResponseUserOrgInfoDataEvent inEvent)
        {
            Debug.Log($"[{TAG}::OnResponseUserOrgInfoData]");
            // A null building list sends the app back: it flags a direct personal-office start,
            // turns room-to-room off, raises a leave-room cause and switches state to space
            // choosing.
            if (inEvent.orgBuildings == null)
            {
                Debug.LogError($"[{TAG}::OnResponseUserOrgInfoData] No org data, back to personal office!");
                VRMeetingAppFlowSupportingData.IsDirectlyPersonalOffice = true;
                ManagerComponent<VRMeetingRoomToRoomManager>.Instance.IsRoomToRoom = false;

                EventBus.TriggerEvent(new LeaveRoomCauseEvent(LeaveRoomCauseEvent.LeaveRoomCause.LeaveButton));
                EventBus.TriggerEvent(new MenuItemSelectEvent());
                
                StateToChangeEvent stateToChange = new StateToChangeEvent(global::VRMeeting.SessionState.States.SPACE_CHOOSING);
                EventBus.TriggerEvent(stateToChange);
                return;
            }
            panelView.SetLoadingObjEnable(false);

            // The user's current building and profile org become the initial selection. The cache
            // restarts with this org alone, so a refresh response drops lists fetched for other
            // orgs.
            initSelectedBuildId = inEvent.locatedBuilding.space_id;
            initSelectedOrgId = VRMeetingDataManager.instance.UsersData.Me.Profile.OrgId;
            buildingInfoTable.Clear();
            buildingInfoTable.Add(initSelectedOrgId, inEvent.orgBuildings);
            SetupOrgItems();
            SetupBuildingItems(inEvent.orgBuildings, initSelectedBuildId);
        }

        /// <summary>
        /// Cancel and close behave the same: they notify the owner through closeDialogCallback,
        /// then destroy the panel.
        /// </summary>
        public void OnCancelBtnClick()
        {
            Debug.Log($"[{TAG}::OnCancelBtnClick]");
            closeDialogCallback?.Invoke();
            Close();
        }

        /// <summary>
        /// Values outside 0..1 are ignored. Each valid change restarts the delayed pass, so fast
        /// scrolling yields one visibility update 0.2 s after the last change.
        /// </summary>
        public void OnScrollValueChanged(float value)
        {
            if (value > 1 || value < 0)
            {
                return;
            }
            
            if (updateItemVisibleCoroutine != null)
            {
                StopCoroutine(updateItemVisibleCoroutine);
                updateItemVisibleCoroutine = null;
            }
            updateItemVisibleCoroutine = StartCoroutine(DelayUpdateItemVisible());
        }

        public void OnCloseBtnClick()
        {
            Debug.Log($"[{TAG}::OnCloseBtnClick]");
            closeDialogCallback?.Invoke();
            Close();
        }

        public void OnOpenSelectOrgBtnClick()
        {
            Debug.Log($"[{TAG}::OnOpenSelectOrgBtnClick]");
            // The picker opens on the confirmed org if there is one, otherwise on the profile's
            // org.
            string selectId = selectedOrg != null ? selectedOrg.org_id : initSelectedOrgId;
            selectOrgDialogCtrl.Open(selectId);
        }

        /// <summary>
        /// Only shows the loader and requests fresh data. The reply goes through
        /// OnResponseUserOrgInfoData, the same handler as the first load, which rebuilds the lists.
        /// </summary>
        public void OnRefreshBtnClick()
        {
            Debug.Log($"[{TAG}::OnRefreshBtnClick]");
            panelView.SetLoadingObjEnable(true);
            EventBus.TriggerEvent(new RequestRefreshUserOrgInfoDataEvent());
        }

        /// <summary>
        /// Pressing the building the user is already in does nothing. Any other building opens the
        /// confirmation dialog with that item's name and id, and its confirm leads to
        /// OnConfirmBuildingBtnClick.
        /// </summary>
        private void OnSelectBuildingItemClick(string buildingId)
        {
            if (initSelectedBuildId == buildingId)
            {
                Debug.Log($"[{TAG}::OnSelectBuildingItemClick] Selected the same building, ignore it! buildingId: {SyncStringUtils.GetHideString(buildingId, 3)}");
                return;
            }

            SwitchBuildingItemController newSelectedBuildingItem = null; ;
            foreach (var buildingItem in buildingItemList)
            {
                if (buildingItem.Id == buildingId)
                {
                    newSelectedBuildingItem = buildingItem;
                    break;
                }
            }
            if (newSelectedBuildingItem == null)
            {
                Debug.LogError($"[{TAG}::OnSelectBuildingItemClick] SelectedBuildingItem not found! buildingId: {SyncStringUtils.GetHideString(buildingId, 3)}");
                return;
            }
            switchBuildingDialogCtrl.SetInfo(newSelectedBuildingItem.DisplayName, newSelectedBuildingItem.Id);
            switchBuildingDialogCtrl.Open("CheckEnterBuildingDialog");
        }

        /// <summary>
        /// Runs when an org switch is confirmed. It closes the picker, makes the chosen org current
        /// and shows its buildings from one of three sources.
        /// </summary>
        private void OnConfirmOrgBtnClick(string selectedOrgId)
        {
            Debug.Log($"[{TAG}::OnConfirmOrgBtnClick] selectedOrgId: {SyncStringUtils.GetHideString(selectedOrgId, 3)}");
            if (selectOrgDialogCtrl.IsOpen)
            {
                selectOrgDialogCtrl.Close();
            }

            foreach (var org in VRMeetingDataManager.instance.UsersData.Me.MyTalratixUserInfo.org)
            {
                if (org.org_id == selectedOrgId)
                {
                    selectedOrg = org;
                    break;
                }
            }

            if (selectedOrg == null)
            {
                Debug.LogError($"[{TAG}::OnConfirmOrgBtnClick] SelectedOrg not found! orgId: {SyncStringUtils.GetHideString(selectedOrgId, 3)}");
                return;
            }

            panelView.SetOrgName(selectedOrg.name);
            // Back to the initial org: reuse its cached list and re-select the current building.
            if (initSelectedOrgId == selectedOrg.org_id)
            {
                var currentOrgMeetingInfo = buildingInfoTable[initSelectedOrgId];
                SetupBuildingItems(currentOrgMeetingInfo, initSelectedBuildId);
            }
            else if (buildingInfoTable.ContainsKey(selectedOrg.org_id))
            {
                // An org fetched earlier: reuse its cached list with no item pre-selected.
                var currentOrgMeetingInfo = buildingInfoTable[selectedOrg.org_id];
                SetupBuildingItems(currentOrgMeetingInfo, string.Empty);
            }
            else
            {
                // Not fetched yet: show the loader and request the org's meetings. The profile's
                // org id is set to the chosen org only across this call and put back right after,
                // so the profile still names the original org.
                panelView.SetLoadingObjEnable(true);
                VRMeetingDataManager.instance.UsersData.Me.Profile.OrgId = selectedOrg.org_id;
                ManagerComponent<VRMeetingAltatroForBusinessManager>.Instance.RetrieveContainerMeetings(OnGetOrgMeetingsSuccess, OnGetOrgMeetingsFailed);
                VRMeetingDataManager.instance.UsersData.Me.Profile.OrgId = initSelectedOrgId;
            }
        }
        
        /// <summary>
        /// Runs when entering a building is confirmed. Both outcomes report the id and close the
        /// panel; only a building other than the initial one also raises an entry event.
        /// </summary>
        private void OnConfirmBuildingBtnClick(string selectedBuildingId)
        {
            Debug.Log($"[{TAG}::OnConfirmBuildingBtnClick]");

            foreach (var buildingItem in buildingItemList)
            {
                if (buildingItem.Id == selectedBuildingId)
                {
                    selectedBuildingItem = buildingItem;
                    break;
                }
            }

            if (selectedBuildingItem == null)
            {
                Debug.LogError($"[{TAG}::OnConfirmBuildingBtnClick] SelectedBuildingItem not found! buildingId: {SyncStringUtils.GetHideString(selectedBuildingId, 3)}");
                return;
            }

            if (selectedBuildingItem.Id != initSelectedBuildId)
            {
                OrgMeetingAndTypeModel buildingInfo = null;
                // Gets the full meeting data by roomId from the cached list of the org now shown.
                foreach (var building in buildingInfoTable[selectedOrg.org_id].meetings)
                {
                    if (building.roomId == selectedBuildingItem.Id)
                    {
                        buildingInfo = building;
                        break;
                    }
                }

                if (buildingInfo == null)
                {
                    Debug.LogError($"[{TAG}::OnSelectBuildingItemClick] Selected BuildingInfo not found! buildingId: {SyncStringUtils.GetHideString(selectedBuildingItem.Id, 3)}");
                }
                else
                {
                    EventBus.TriggerEvent(new OpenContainerDoorEntryEvent(buildingInfo));
                }
            }

            selectResultCallback?.Invoke(selectedBuildingItem.Id);
            Close();
        }

        /// <summary>
        /// Runs when an org is picked in the select dialog. It only opens the switch confirmation,
        /// with the user's role in that org filled in by the dialog's localization helper. An empty
        /// id or missing org info ends it silently.
        /// </summary>
        private void OnSelectOrgBtnClick(string selectedOrgId)
        {
            if (string.IsNullOrEmpty(selectedOrgId))
            {
                return;
            }
            
            User self = VRMeetingDataManager.instance.UsersData.Me;
            if (self.MyTalratixUserInfo == null || self.MyTalratixUserInfo.org == null)
            {
                return;
            }

            // This local hides the field, so picking an org leaves selectedOrg unchanged until the
            // switch is confirmed.
            TalratixOrgInfoBasic selectedOrg = null;
            foreach (var org in self.MyTalratixUserInfo.org)
            {
                if (org.org_id == selectedOrgId)
                {
                    selectedOrg = org;
                    break;
                }
            }

            if (selectedOrg == null)
            {
                Debug.LogError($"[{TAG}::OnSelectOrgItemClick] SelectedOrg not found! orgId: {SyncStringUtils.GetHideString(selectedOrgId, 3)}");
                return;
            }
            
            switchOrgDialogCtrl.gameObject.GetComponent<RoleTypeLocalizationHelper>().SetOrgRole(self.MyTalratixUserInfo, selectedOrg.org_id);
            switchOrgDialogCtrl.SetInfo(selectedOrg.name, selectedOrg.org_id);
            switchOrgDialogCtrl.Open("CheckSwitchOrgDialog");
        }

        /// <summary>
        /// Parses the fetched meetings JSON. A parse error, a null result or an empty list notifies
        /// the owner and closes the whole panel. Otherwise the list is cached under selectedOrg and
        /// the user's membership is requested to narrow it.
        /// </summary>
        private void OnGetOrgMeetingsSuccess(string inStr)
        {
            Debug.Log($"[{TAG}::OnGetOrgMeetingsSuccess]");
            OrgMeetingAndTypeModels orgMeetingInfo = null;
            try
            {
                orgMeetingInfo = JsonUtility.FromJson<OrgMeetingAndTypeModels>(inStr);
            }
            catch (Exception e)
            {
                Debug.LogError($"[{TAG}::OnGetOrgMeetingsSuccess] e : {e.Message}, raw :  {inStr}");
                panelView.SetLoadingObjEnable(false);
                closeDialogCallback?.Invoke();
                Close();
                return;
            }

            if (orgMeetingInfo != null && orgMeetingInfo.meetings.Length > 0)
            {
                buildingInfoTable.Add(selectedOrg.org_id, orgMeetingInfo);

                string selfId = VRMeetingDataManager.instance.UsersData.Me.Profile.Id;
                // The member lookup finishes the flow: on success the list is filtered, and on
                // failure it is shown unfiltered.
                ManagerComponent<VRMeetingVFBOMCManager>.Instance.GetOrgMember(selectedOrg.org_id, selfId, OnGetOrgMemberComplete, OnGetOrgMemberFailed);
                return;
            }

            Debug.LogError($"[{TAG}::OnGetOrgMeetingsSuccess] Unable to parse the string, raw data : {inStr}");
            panelView.SetLoadingObjEnable(false);
            closeDialogCallback?.Invoke();
            Close();
        }

        private void OnGetOrgMeetingsFailed(string errorStr)
        {
            Debug.LogError($"[{TAG}::GetOrgInfoFailed] {errorStr}");
            panelView.SetLoadingObjEnable(false);
            closeDialogCallback?.Invoke();
            Close();
        }

        /// <summary>
        /// If filtering empties the list, the entry is removed from the cache so a later switch to
        /// this org fetches again; the empty list is still shown.
        /// </summary>
        private void OnGetOrgMemberComplete(TalratixOrgMember inTalratixOrgMember)
        {
            Debug.Log($"[{TAG}::OnGetOrgMemberComplete]");
            panelView.SetLoadingObjEnable(false);

            FilterValidOrgBuilding(inTalratixOrgMember);
            OrgMeetingAndTypeModels orgBuildInfo = buildingInfoTable[selectedOrg.org_id];
            if (orgBuildInfo.meetings.Length == 0)
            {
                Debug.LogError($"[{TAG}::OnGetOrgMemberComplete] No valid building after filter!");
                buildingInfoTable.Remove(selectedOrg.org_id);
                SetupBuildingItems(orgBuildInfo, string.Empty);
                return;
            }
            SetupBuildingItems(orgBuildInfo, string.Empty);
        }

        /// <summary>
        /// Falls back to showing the cached list unfiltered.
        /// </summary>
        private void OnGetOrgMemberFailed(ErrorResponse errorRes)
        {
            Debug.LogError($"[{TAG}::OnGetOrgMemberFailed] {errorRes.Msg}");
            panelView.SetLoadingObjEnable(false);
            OrgMeetingAndTypeModels orgBuildInfo = buildingInfoTable[selectedOrg.org_id];
            SetupBuildingItems(orgBuildInfo, string.Empty);
        }

        /// <summary>
        /// Keeps only meetings whose roomToken equals a building_id of the member and replaces the
        /// cached array in place. For example, tokens A, B, C with member buildings [C, A] leave
        /// [A, C], in meeting order. Null member data or no buildings leave the list unfiltered.
        /// </summary>
        private void FilterValidOrgBuilding(TalratixOrgMember inTalratixOrgMember)
        {
            if (inTalratixOrgMember == null)
            {
                Debug.LogError($"[{TAG}::FilterValidOrgBuilding] Org members data is null");
                return;
            }

            Debug.Log($"[{TAG}::FilterValidOrgBuilding]");
            List<TalratixBuildingInfoOwner> buildingInfo = inTalratixOrgMember.buildings;
            if (buildingInfo == null || buildingInfo.Count <= 0)
            {
                Debug.LogError($"[{TAG}::FilterValidOrgBuilding] Could not find any building which belong to.");
                return;
            }

            OrgMeetingAndTypeModels orgBuildInfo = buildingInfoTable[selectedOrg.org_id];
            List <OrgMeetingAndTypeModel> validMeetings = new List<OrgMeetingAndTypeModel>();
            foreach (var meeting in orgBuildInfo.meetings)
            {
                foreach (var talratixMeeting in buildingInfo)
                {
                    if(meeting.roomToken == talratixMeeting.building_id) 
                    {
                        validMeetings.Add(meeting);
                        break;
                    }
                }
            }
            orgBuildInfo.meetings = validMeetings.ToArray();
        }

        /// <summary>
        /// Waits 0.2 s for the scroll to settle, then sets each item's toggle to match whether the
        /// viewport helper reports it visible. Items without a RectTransform or toggle are skipped.
        /// </summary>
        private IEnumerator DelayUpdateItemVisible()
        {
            yield return new WaitForSeconds(0.2f);
            foreach (var buildingItem in buildingItemList)
            {
                var rectTransform = buildingItem.gameObject.GetComponent<RectTransform>();
                if (rectTransform == null)
                {
                    continue;
                }

                var toggleBtn = buildingItem.gameObject.GetComponent<ToggleButtonCtrl>();
                if (toggleBtn == null)
                {
                    continue;
                }

                var isVisible = viewportHelper.IsItemVisible(rectTransform);
                toggleBtn.SetEnable(isVisible);
            }
        }
    }
}
