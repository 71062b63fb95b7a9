/*
 * Shows the details of one minimap room: its name, a preview image and one card per version of the
 * room. SetRoomInformation must run first, because it stores the room token, the type and the
 * version list that SetPreviewImage, the enter button and OpenPortal all read. Pressing enter does
 * one of three things: it opens the ID/password dialog for dynamic spaces, opens the portal at
 * once when the saved setting skips confirmation, or shows the decision dialog. After that the
 * panel hides itself, and disabling the panel destroys the cards it cloned.
 */
using System.Collections.Generic;
using System.Linq;
using CommonComponent;
using VRMeeting.Events.Minimap;
using SmartLocalization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VRMeeting.Data;
using VRMeeting.Altatro.Events;
using VRMeeting.Altatro.Portal;

namespace VRMeeting.Minimap
{
    /// <summary>
    /// 小地圖右側房間資訊面板
    /// </summary>
    public class MinimapRoomInfoPanel : MonoBehaviour
    {
        #region Editor properties

        /// <summary>
        /// Inactive template that CreateVersionCard clones once for each version; each clone goes
        /// under the same parent as the template.
        /// </summary>
        [SerializeField]
        private GameObject versionCardTemplateObj;
        [SerializeField]
        private TextMeshProUGUI roomNameText;              // 房間名稱文字
        [SerializeField]
        private TextMeshProUGUI enterButtonText;           // 進入按鈕文字
        [SerializeField]
        private TextMeshProUGUI disabledReasonText;        // 無法進入的理由文字

        [SerializeField]
        private GameObject enterButton;                    // 進入按鈕
        [SerializeField]
        private Collider enterButtonCollider;              // 進入按鈕碰撞體

        [SerializeField]
        private GameObject roomLockIcon;                   // 房間上鎖表示
        [SerializeField]
        private GameObject roomNoPermissionIcon;           // 房間沒有進入權限表示
        [SerializeField]
        private GameObject roomAvailableIcon;              // 房間可進入表示
        [SerializeField]
        private GameObject roomFullIcon;                    // 房間已滿表示

        [SerializeField]
        private GameObject versionRoot;
        [SerializeField]
        private RawImage previewImage;                     // 場景預覽圖
        [SerializeField]
        private GameObject disabledMask;                   // 遮罩(彈出對話框時遮蔽按鈕, 使其有暗掉的效果)
        [SerializeField]
        private TextMeshProUGUI disabledMaskText;          // 遮罩上顯示的文字(無權限, 已上鎖, 已額滿, 因OA無法進入)

        [SerializeField]
        private MinimapDecisionDialog decisionDialog;          // 點進入按鈕時彈出的對話框
        [SerializeField]
        private MinimapJoinInputDialog joinInputDialog;        // 輸入動態空間ID與密碼的對話框
        #endregion

        #region Private members
        private BusinessMinimapMenuController mapMenuController;
        /// <summary>
        /// Cards cloned by CreateVersionCard; OnDisable destroys them and clears the list, so
        /// reopening the panel starts with no cards.
        /// </summary>
        private List<GameObject> currentVersionCardObjList = new List<GameObject>();
        /// <summary>
        /// Keeps the caller's order; the reordering in SetRoomInformation applies only to the local
        /// list used for creating cards.
        /// </summary>
        private List<AltatroSuperAppPortalModel> portalVersionDataList;    // 房間的版本清單

        private string roomName;                            // 房間名稱
        /// <summary>
        /// Taken from the first version entry; it is used for the type lookup, the preview image
        /// and both dialogs.
        /// </summary>
        private string roomToken;
        private string roomType;                           // 空間型態 (傳統/雲程/動態)

        private bool isRoomLocked;                         // 房間上鎖
        private bool isNoPermission;                       // 沒有進入的權限
        private bool canEnterDynamicSpaceDirectly;         // 使用者OA屬性沒有ID和密碼時可以直接進動態空間

        /// <summary>
        /// Resets the flags and state icons and turns the enter button's collider off each time the
        /// panel is enabled, then subscribes to settings changes until OnDisable.
        /// </summary>
        private void OnEnable()
        {
            isRoomLocked = false;
            isNoPermission = false;
            canEnterDynamicSpaceDirectly = false;
            roomLockIcon.SetActive(false);
            roomNoPermissionIcon.SetActive(false);
            roomAvailableIcon.SetActive(false);
            roomFullIcon.SetActive(false);
            disabledReasonText.gameObject.SetActive(false);

            enterButton.SetActive(true);
            enterButtonCollider.enabled = false;
            disabledMask.SetActive(false);

            ChangeLanguage();

            EventBus.StartListeningEvent<Events.NORVATEC.NORVATECSettingsChangedEvent>(OnLanguageSettingsChanged);
        }

        private void OnDisable()
        {
            EventBus.StopListeningEvent<Events.NORVATEC.NORVATECSettingsChangedEvent>(OnLanguageSettingsChanged);
            foreach (GameObject cardObj in currentVersionCardObjList)
            {
                // The null check skips cards that Unity has already destroyed, for example
                // together with their parent.
                if (cardObj != null)
                {
                    Destroy(cardObj);
                }
            }
            currentVersionCardObjList.Clear();
        }
        #endregion
        /// <summary>
        /// Only a change to the Language item rewrites the button text; other settings changes are
        /// ignored.
        /// </summary>
        private void OnLanguageSettingsChanged(Events.NORVATEC.NORVATECSettingsChangedEvent theEvent)
        {
            if (theEvent.settingItemId == Events.NORVATEC.SettingsItemId.Language)
            {
                Debug.Log("[ScreenCaptureController::OnLanguageSettingsChanged]");
                ChangeLanguage();
            }
        }

        public void ChangeLanguage()
        {
            enterButtonText.text = LanguageManager.Instance.GetTextValue("STRING_Map_RoomInfoPanel_EnterRoom");
        }

        private void CreateVersionCard(AltatroSuperAppPortalModel portalData, BusinessMinimapMenuController mapMenuController, bool hideVersionText)
        {
            GameObject versionCardObj = Instantiate(versionCardTemplateObj);
            // SetParent keeps world position, so the template's local position, rotation and scale
            // are copied afterwards to place the clone exactly where the template sits.
            versionCardObj.transform.SetParent(versionCardTemplateObj.transform.parent);
            versionCardObj.transform.localPosition = versionCardTemplateObj.transform.localPosition;
            versionCardObj.transform.localRotation = versionCardTemplateObj.transform.localRotation;
            versionCardObj.transform.localScale = versionCardTemplateObj.transform.localScale;
            versionCardObj.SetActive(true);

            MinimapRoomInfoVersionCard versionCard = versionCardObj.GetComponent<MinimapRoomInfoVersionCard>();
            versionCard.SetRoomInformation(portalData, mapMenuController, hideVersionText);
            versionCard.UpdateRoomState();
            currentVersionCardObjList.Add(versionCardObj);
        }

        public void SetPreviewImage()
        {
            OrgMeetingAndTypeModel orgData = ManagerComponent<VRMeetingAltatroForBusinessManager>.Instance.GetOrgMeetingData(roomToken);
            if (orgData != null)
            {
                // The callback sets the texture only while the RawImage reference is still live,
                // which covers a reply that arrives after the image has been destroyed.
                ManagerComponent<VRMeetingSceneImgManager>.Instance.GetPreviewImgByCustomSceneOrUgcId(orgData.customScene, delegate (Texture2D inTex, string inSceneName)
                {
                    if (this.previewImage != null)
                    {
                        this.previewImage.texture = inTex;
                    }
                });
            }
            else
            {
                Debug.LogError("[MinimapRoomInfoPanel::SetPreviewImage] Meeting data of the room token " + roomToken + " is null.");
            }
        }

        // Room name should be the same
        public void SetRoomInformation(string roomName, List<AltatroSuperAppPortalModel> portalVersionDataList, BusinessMinimapMenuController mapMenuController)
        {
            // The list must hold at least one entry, because its first element supplies the room
            // token.
            this.roomName = roomName;
            this.portalVersionDataList = portalVersionDataList;
            roomToken = portalVersionDataList[0].RoomToken;
            this.mapMenuController = mapMenuController;
            roomNameText.text = roomName;
            
            roomType = ManagerComponent<VRMeetingAltatroForBusinessManager>.Instance.GetOrgMeetingType(roomToken);
            Debug.Log($"[MinimapRoomInfoPanel::SetRoomInformation] roomType: {roomType}");

            ChangeLanguage();

            // Sort by version
            List<OrgMeetingAndTypeModel> sortedPortalVersionMeetingDataList = portalVersionDataList
                .Select(portalVersionData => ManagerComponent<VRMeetingAltatroForBusinessManager>.Instance.GetOrgMeetingData(portalVersionData.RoomToken))
                .OrderBy(data => data.versionInfo).ToList();
            // Sorts portals by where their token appears in the meeting data sorted by
            // versionInfo. For example, if A has version 2 and B has version 1, the sorted meeting
            // list is [B, A], so the cards are created for B, then A. A token with no match gets
            // index -1 and sorts first.
            portalVersionDataList = portalVersionDataList
                .OrderBy(portalVersionData => sortedPortalVersionMeetingDataList.FindIndex(portalVersionMeetingData => portalVersionData.RoomToken == portalVersionMeetingData.roomToken)).ToList();

            // With one version, true is passed to the card's hideVersionText parameter; with two
            // or more, false is passed.
            bool hideVersionText = portalVersionDataList.Count > 1;
            foreach (AltatroSuperAppPortalModel portalVersionData in portalVersionDataList)
            {
                CreateVersionCard(portalVersionData, mapMenuController, !hideVersionText);
            }
        }

        public void HidePanel()
        {
            Debug.Log("[MinimapRoomInfoPanel::HidePanel]");
            this.gameObject.SetActive(false);
        }

        /// <summary>
        /// Every version shares roomToken and the first stored version entry, so all three branches
        /// act on the same room.
        /// </summary>
        public void OnEnterRoomButtonClicked()
        {
            Debug.Log("[MinimapRoomInfoPanel::OnEnterRoomButtonClicked]");
            // Dynamic spaces go to the ID/password dialog unless canEnterDynamicSpaceDirectly is
            // set; that flag is reset to false in OnEnable.
            if(roomType == ManagerComponent<VRMeetingAltatroForBusinessManager>.Instance.ORG_MEETING_DYNAMIC && !canEnterDynamicSpaceDirectly)
            {
                Debug.Log("[MinimapRoomInfoPanel::OnEnterRoomButtonClicked] Show ID/PWD dialog.");
                ShowHideJoinInputDialog(true);
            }
            else if (VRMeetingDataManager.instance.PersonalSavedData.TotalData.MapSkipConfirmDialog)
            {
                Debug.Log("[MinimapRoomInfoVersionCard::OnEnterRoomButtonClicked] Skip decision dialog. Show portal.");
                OpenPortal();
            }
            else
            {
                Debug.Log("[MinimapRoomInfoPanel::OnEnterRoomButtonClicked] Show decision dialog.");
                ShowHideDecisionDialog(true);
                // Null is passed as the last argument; the dialog's handling of it is defined in
                // MinimapDecisionDialog.
                decisionDialog.SetRoomInformation(roomToken, roomName, portalVersionDataList[0], null);
            }

            // Runs after every branch. Deactivating the panel triggers OnDisable, which destroys
            // the version cards and unsubscribes from settings events.
            this.gameObject.SetActive(false);
        }

        private void ShowHideDecisionDialog(bool show)
        {
            // Calls SetActive only when the state actually changes.
            if (decisionDialog.gameObject.activeSelf != show)
            {
                decisionDialog.gameObject.SetActive(show);
            }
        }

        private void ShowHideJoinInputDialog(bool show)
        {
            if (joinInputDialog.gameObject.activeSelf != show)
            {
                joinInputDialog.gameObject.SetActive(show);
                // The target token is set only when the dialog goes from hidden to shown; if it is
                // already open, its token stays as it was.
                if (show)
                {
                    joinInputDialog.SetTargetRoomToken(roomToken);
                }
            }
        }

        private void OpenPortal()
        {
            Debug.Log("[MinimapRoomInfoPanel::OpenPortal]");

            // A fresh model copies only the ID, token, password and scene key of the first
            // version, then adds where the portal should open.
            AltatroSuperAppPortalModel portalData = new AltatroSuperAppPortalModel();
            portalData.RoomId = portalVersionDataList[0].RoomId;
            portalData.RoomToken = portalVersionDataList[0].RoomToken;
            portalData.Password = portalVersionDataList[0].Password;
            portalData.sceneKey = portalVersionDataList[0].sceneKey;

            if (VRSystem.instance.IsNonVRMode)
            {
                // 位置
                float ry = VRSystem.instance.CameraRigRoot.transform.position.y;
                Transform headObj = VRSystem.instance.HmdManager.CameraHeadObj.transform;
                Vector3 forward = headObj.forward;
                forward.y = 0f;
                forward.Normalize();
                Vector3 headObjPos = headObj.position;
                Vector3 rot = headObj.rotation.eulerAngles;

                // Places the portal at the head's x/z, 1.5 units above the camera rig, and one
                // unit ahead along the flattened gaze. For example, head at (2, 1.7, 3), rig y 0,
                // facing +z gives (2, 1.5, 4).
                portalData.OpenOnPosition = new Vector3(headObjPos.x, ry, headObjPos.z) + new Vector3(0f, 1.5f, 0f) + forward;
                // Only the head's yaw is kept, so the portal stands upright however the head is
                // tilted.
                portalData.OpenOnRotation = new Vector3(0f, rot.y, 0f);
            }
            else
            {
                // In VR mode the portal opens where this panel stands and faces the same way.
                portalData.OpenOnPosition = transform.position;
                portalData.OpenOnRotation = transform.rotation.eulerAngles;
            }

            // Asks for the transit through the portal and then closes the minimap, in that order.
            EventBus.TriggerEvent(new AltatroUseSuperAppPortalTransitToOtherRoomEvent(portalData, null));
            EventBus.TriggerEvent(new CloseMinimapEvent());
        }
    }
}
