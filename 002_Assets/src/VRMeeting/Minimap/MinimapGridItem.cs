/*
 * Drives one room tile on the minimap, from filling in its details to acting on a click.
 * SetRoomInformation fills in the room's name, token, type, version and floor. UpdateRoomState
 * then picks a check path by room type and, mostly through asynchronous callbacks, settles the
 * tile into one of four states: available, in use, locked or no permission. Each state method sets
 * the icons, the disabled mask and whether the button collider takes clicks, and records the flags
 * that ChangeLanguage reads to pick the localized mask text. A click opens a join-input dialog for
 * dynamic rooms that can't be entered directly; otherwise it opens a confirmation dialog or the
 * portal straight away, depending on a saved user setting. Event-bus subscriptions for language
 * changes and the guest-container reply exist only between OnEnable and OnDisable.
 */
using CommonComponent;
using SmartLocalization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VRMeeting;
using VRMeeting.Data;
using VRMeeting.Events.Minimap;
using VRMeeting.Events.NORVATEC;
using VRMeeting.TimeUtils;
using VRMeeting.Altatro.DynamicSession;
using VRMeeting.Altatro.Events;
using VRMeeting.Altatro.Portal;
using VRMeeting.Altatro.TALRATIX;
using VRMeeting.Altatro.TALRATIX.Events;
using VRMeeting.Altatro.TALRATIX.OMC;

namespace VRMeeting.Minimap
{
    public class MinimapGridItem : MonoBehaviour
    {
        [Header("Item text")]
        [SerializeField] private TextMeshProUGUI roomNameText;
        [SerializeField] private TextMeshProUGUI roomTypeText;
        [SerializeField] private TextMeshProUGUI roomVersionInfoText;
        [SerializeField] private TextMeshProUGUI floorNameText;
        /// <summary>
        /// Filled by ChangeLanguage from isNoPermission and isRoomLocked; emptied when neither flag
        /// is set.
        /// </summary>
        [SerializeField] private TextMeshProUGUI disabledMaskText;
        [Header("Space state icon")]
        [SerializeField] private GameObject roomLockIcon;
        [SerializeField] private GameObject roomNoPermissionIcon;
        [SerializeField] private GameObject roomAvailableIcon;
        [SerializeField] private GameObject roomFullIcon;
        [Header("UI")]
        [SerializeField] private RawImage previewImage;
        [SerializeField] private GameObject disabledMask;
        /// <summary>
        /// Enabled only by ShowAvailableIcon and ShowInUseIcon; while it is off, the tile can't be
        /// clicked.
        /// </summary>
        [SerializeField] private Collider buttonCollider;
        [Header("Dialog")]
        [SerializeField] private MinimapDecisionDialog decisionDialog;
        [SerializeField] private MinimapJoinInputDialog joinInputDialog;

        /// <summary>
        /// Supplied by SetRoomInformation; UpdateRoomStateForDynamicSpace reads
        /// IsMeCurrentContainerSpaceMember from it, so it must be set before a dynamic room is
        /// updated.
        /// </summary>
        private BusinessMinimapMenuController mapMenuController;

        /// <summary>
        /// Kept so that OpenPortal can copy its id, token, password and scene key, and passed
        /// unchanged to the decision dialog.
        /// </summary>
        private AltatroSuperAppPortalModel portalData;
        private string roomName;
        /// <summary>
        /// Key for every permission, lock, session and preview lookup made by this tile.
        /// </summary>
        private string roomToken;
        /// <summary>
        /// Raw type string from GetOrgMeetingType; UpdateRoomState compares it with the manager's
        /// type constants, while ChangeLanguage compares it with fixed literals.
        /// </summary>
        private string roomType;
        private string roomVersionInfo;
        /// <summary>
        /// The Show* methods set isRoomLocked and isNoPermission together, so at most one of them
        /// is true at a time.
        /// </summary>
        private bool isRoomLocked = false;
        private bool isNoPermission = false;
        /// <summary>
        /// Set only by the member-permission check in the dynamic branch and reset on enable, so a
        /// dynamic room stays routed to the join input dialog until that check grants permission.
        /// </summary>
        private bool canEnterDynamicSpaceDirectly = false;
        /// <summary>
        /// Written only by the guest-container reply event, and cleared on disable.
        /// </summary>
        private bool isGuestAllowToContainer = false;

        /// <summary>
        /// Last non-removed session whose time span covers the current time; passed to both
        /// dialogs.
        /// </summary>
        private DynamicSessionData ongoingDynamicSessionData;

        /// <summary>
        /// Starts each activation from a neutral tile with no icon, no mask and a disabled
        /// collider, so nothing is clickable until a state is resolved.
        /// </summary>
        private void OnEnable()
        {
            // Initialize.
            isRoomLocked = false;
            isNoPermission = false;
            canEnterDynamicSpaceDirectly = false;
            roomLockIcon.SetActive(false);
            roomNoPermissionIcon.SetActive(false);
            roomAvailableIcon.SetActive(false);
            roomFullIcon.SetActive(false);
            disabledMask.SetActive(false);
            buttonCollider.enabled = false;

            // Runs with both flags just cleared, which empties the mask text and relocalizes the
            // type label.
            ChangeLanguage();

            // Paired with the unsubscriptions in OnDisable, so an inactive tile receives neither
            // event.
            EventBus.StartListeningEvent<NORVATECSettingsChangedEvent>(OnLanguageSettingsChanged);
            EventBus.StartListeningEvent<TalratixReturnIsGuestAndBackToContainerEvent>(OnTalratixReturnIsGuestAndBackToContainerEvent);
        }

        private void OnDisable()
        {
            EventBus.StopListeningEvent<NORVATECSettingsChangedEvent>(OnLanguageSettingsChanged);
            EventBus.StopListeningEvent<TalratixReturnIsGuestAndBackToContainerEvent>(OnTalratixReturnIsGuestAndBackToContainerEvent);

            // Cleared so that a guest reply from an earlier activation is not read on the next
            // one.
            isGuestAllowToContainer = false;
        }

        private void OnLanguageSettingsChanged(NORVATECSettingsChangedEvent theEvent)
        {
            // Only the language setting matters here; every other settings change is ignored.
            if (theEvent.settingItemId == SettingsItemId.Language)
            {
                Debug.Log("[ScreenCaptureController::OnLanguageSettingsChanged]");
                ChangeLanguage();
            }
        }

        /// <summary>
        /// Known type strings map to localized labels; any other value, including one not yet set
        /// by SetRoomInformation, is written to the label as it stands.
        /// </summary>
        public void ChangeLanguage()
        {
            string targetRoomTypeString = roomType;
            if (roomType == "container")
            {
                targetRoomTypeString = LanguageManager.Instance.GetTextValue("STRING_Map_RoomInfoPanel_RoomType_Container");
            }
            else if (roomType == "persistent")
            {
                targetRoomTypeString = LanguageManager.Instance.GetTextValue("STRING_Map_RoomInfoPanel_RoomType_Persistent");
            }
            else if (roomType == "dynamic")
            {
                targetRoomTypeString = LanguageManager.Instance.GetTextValue("STRING_Map_RoomInfoPanel_RoomType_Dynamic");
            }
            if (roomTypeText != null)
            {
                roomTypeText.text = targetRoomTypeString;
            }

            // No permission takes priority over locked when choosing the mask text.
            if (isNoPermission)
            {
                if (disabledMaskText != null)
                {
                    disabledMaskText.text = LanguageManager.Instance.GetTextValue("STRING_Map_RoomInfoPanel_DisabledMask_PermissionRequired");
                }
            }
            else if (isRoomLocked)
            {
                if (disabledMaskText != null)
                {
                    disabledMaskText.text = LanguageManager.Instance.GetTextValue("STRING_Map_RoomInfoPanel_DisabledMask_RoomLocked");
                }
            }
            else
            {
                if (disabledMaskText != null)
                {
                    disabledMaskText.text = string.Empty;
                }
            }
        }

        /// <summary>
        /// Needs SetRoomInformation to have run first. Most branches report through callbacks, so
        /// the tile's state may change after this method returns. An unknown type is only logged,
        /// and the tile keeps its current state.
        /// </summary>
        public void UpdateRoomState()
        {
            if (roomType == ManagerComponent<VRMeetingAltatroForBusinessManager>.Instance.ORG_MEETING_CONTAINER)
            {
                UpdateRoomStateForContainerSpace();
            }
            else if (roomType == ManagerComponent<VRMeetingAltatroForBusinessManager>.Instance.ORG_MEETING_PERSISTENT)
            {
                UpdateRoomStateForPersistentSpace();
            }
            else if (roomType == ManagerComponent<VRMeetingAltatroForBusinessManager>.Instance.ORG_MEETING_DYNAMIC)
            {
                UpdateRoomStateForDynamicSpace();
            }
            else
            {
                Debug.LogError("[MinimapGridItem::UpdateRoomState] The room type is unknown: " + roomType);
            }
        }

        private void UpdateRoomStateForContainerSpace()
        {
            Debug.Log("[MinimapGridItem::UpdateRoomStateForContainerSpace][" + roomName + "][" + roomVersionInfo + "]");
            // Guests get a shortcut check first; everyone else goes straight to the building
            // membership lookup.
            if (VRMeetingDataManager.instance.UsersData.Me.IsGuest)
            {
                // Query isGuestAndBackToContainer, if allowed, then show green icon.
                EventBus.TriggerEvent(new TalratixQueryIsGuestAndBackToContainerEvent());
                if (isGuestAllowToContainer)
                {
                    Debug.Log("[MinimapGridItem::UpdateRoomStateForContainerSpace] Guest allowed back to container space [" + roomName + "] Show green icon.");
                    ShowAvailableIcon();
                    // Skips the building lookup; a guest who is not allowed falls through to the
                    // same membership check as a member.
                    return;
                }
            }

            string myUserId = VRMeetingDataManager.instance.UsersData.Me.Profile.Id;
            // Membership test: the tile's token must equal one of the user's building ids. An
            // empty list leaves isMyContainerSpace false, which shows no permission.
            ManagerComponent<VRMeetingVFBOMCManager>.Instance.GetUserBuildings(myUserId, (TalratixUserBuildingInfos inData) =>
            {
                bool isMyContainerSpace = false;

                foreach (TalratixUserBuildingInfo iBuildingInfo in inData.buildings)
                {
                    if (iBuildingInfo.building_id == roomToken)
                    {
                        isMyContainerSpace = true;
                        break;
                    }
                }

                Debug.Log("[MinimapGridItem::UpdateRoomStateForContainerSpace][Succeed][" + roomName + "][" + roomVersionInfo + "] Is Me Container Space Member: " + isMyContainerSpace);
                if (isMyContainerSpace)
                {
                    Debug.Log("[MinimapGridItem::UpdateRoomStateForContainerSpace][Succeed][" + roomName + "][" + roomVersionInfo + "] Show green icon.");
                    ShowAvailableIcon();
                }
                else
                {
                    Debug.Log("[MinimapGridItem::UpdateRoomStateForContainerSpace][Succeed][" + roomName + "][" + roomVersionInfo + "] Show no permission icon.");
                    ShowNoPermissionIcon();
                }
            }, (ErrorResponse inErr) =>
            {
                Debug.LogError("[MinimapGridItem::UpdateRoomStateForContainerSpace][Failed][" + roomName + "][" + roomVersionInfo + "] Error: " + inErr.Msg);
            });
        }

        /// <summary>
        /// Two chained requests: permission first, then the lock status only when permission is
        /// granted. Without permission no lock check is made, and the tile shows no permission.
        /// </summary>
        private void UpdateRoomStateForPersistentSpace()
        {
            Debug.Log("[MinimapGridItem::UpdateRoomStateForPersistentSpace][" + roomName + "][" + roomVersionInfo + "]");
            ManagerComponent<VRMeetingAltatroForBusinessManager>.Instance.CheckUserValidationOfContainerOrPersistentSpace(roomToken,
                (bool hasPermission) =>
                {
                    Debug.Log("[MinimapGridItem::UpdateRoomStateForPersistentSpace][CheckPermissionPersistent-Succeed][" + roomName + "][" + roomVersionInfo + "] Token: " + roomToken + " - hasPermission: " + hasPermission);
                    if (hasPermission)
                    {
                        Debug.Log("[MinimapGridItem::UpdateRoomStateForPersistentSpace][" + roomName + "][" + roomVersionInfo + "] Has permission, check room locked.");
                        // Has permission, check room locked. If the current session is locked, show locked icons(disabledMask and lockIcon) and disabled button.
                        ManagerComponent<VRMeetingAltatroForBusinessManager>.Instance.CheckMeetingRoomLocked(roomToken,
                            (bool locked) =>
                            {
                                Debug.Log("[MinimapGridItem::UpdateRoomStateForPersistentSpace][CheckMeetingRoomLocked-Succeed][" + roomName + "][" + roomVersionInfo + "] Token: " + roomToken + " - locked: " + locked);
                                if (locked)
                                {
                                    Debug.Log("[MinimapGridItem::UpdateRoomStateForPersistentSpace][CheckMeetingRoomLocked-Succeed][" + roomName + "][" + roomVersionInfo + "] Show room locked icon.");
                                    ShowLockedIcon();
                                }
                                else
                                {
                                    Debug.Log("[MinimapGridItem::UpdateRoomStateForPersistentSpace][CheckMeetingRoomLocked-Succeed][" + roomName + "][" + roomVersionInfo + "] Show available icon.");
                                    ShowAvailableIcon();
                                }
                            },
                            (string msg) =>
                            {
                                Debug.LogError("[MinimapGridItem::UpdateRoomStateForPersistentSpace][CheckMeetingRoomLocked-Failed][" + roomName + "][" + roomVersionInfo + "] Error message: " + msg);
                            });
                    }
                    else
                    {
                        Debug.Log("[MinimapGridItem::UpdateRoomStateForPersistentSpace][CheckPermissionPersistent-Succeed][" + roomName + "][" + roomVersionInfo + "] Show no permission icon.");
                        ShowNoPermissionIcon();
                    }
                },
                (string errorMsg) =>
                {
                    Debug.LogError("[MinimapGridItem::UpdateRoomStateForPersistentSpace][CheckPermissionPersistent-Failed][" + roomName + "][" + roomVersionInfo + "]" + errorMsg);
                });
        }

        /// <summary>
        /// Splits on membership of the current container space. Members get a permission check and
        /// a lock check, then a session lookup when the room is unlocked. Others get a single guest
        /// permission check; if it is granted, it is taken to mean that an invited session is
        /// running.
        /// </summary>
        private void UpdateRoomStateForDynamicSpace()
        {
            Debug.Log("[MinimapGridItem::UpdateRoomStateForDynamicSpace][" + roomName + "][" + roomVersionInfo + "]");
            if (mapMenuController.IsMeCurrentContainerSpaceMember)
            {
                Debug.Log("[MinimapGridItem::UpdateRoomStateForDynamicSpace][" + roomName + "][" + roomVersionInfo + "] I'm the current container space member. Check room lock.");
                // Runs alongside the lock check below and changes no icons; it only decides
                // whether a click can skip the join input dialog.
                ManagerComponent<VRMeetingAltatroForBusinessManager>.Instance.CheckUserValidationOfCurrentDynamicSpace(roomToken, (bool hasPermission) =>
                {
                    Debug.Log("[MinimapGridItem::UpdateRoomStateForDynamicSpace][CheckMemberPermission-Succeed][" + roomName + "][" + roomVersionInfo + "] Has permission: " + hasPermission);
                    canEnterDynamicSpaceDirectly = hasPermission;

                }, (string errorMsg) =>
                {
                    Debug.LogError("[MinimapGridItem::UpdateRoomStateForDynamicSpace][CheckMemberPermission-Failed][" + roomName + "][" + roomVersionInfo + "] Error message: " + errorMsg);
                });

                // A locked room shows locked; otherwise the session lookup decides between in use
                // and available.
                ManagerComponent<VRMeetingAltatroForBusinessManager>.Instance.CheckMeetingRoomLocked(roomToken,
                    (bool locked) =>
                    {
                        Debug.Log("[MinimapGridItem::UpdateRoomStateForDynamicSpace][CheckMeetingRoomLocked-Succeed][" + roomName + "][" + roomVersionInfo + "] Token: " + roomToken + " - locked: " + locked);
                        if (locked)
                        {
                            Debug.Log("[MinimapGridItem::UpdateRoomStateForDynamicSpace][CheckMeetingRoomLocked-Succeed][" + roomName + "][" + roomVersionInfo + "] Show room locked icon.");
                            ShowLockedIcon();
                        }
                        else
                        {
                            Debug.Log("[MinimapGridItem::UpdateRoomStateForDynamicSpace][CheckMeetingRoomLocked-Succeed][" + roomName + "][" + roomVersionInfo + "] Not locked, check session on-going or not.");
                            // Requests sessions in a window from five minutes before now to five
                            // minutes after; the exact ongoing test is made below on each returned
                            // session.
                            RetrieveDynamicSessionTimePreiodInputModel parameter = new RetrieveDynamicSessionTimePreiodInputModel();
                            System.DateTime startTime = System.DateTime.Now.AddMinutes(-5);
                            System.DateTime endTime = System.DateTime.Now.AddMinutes(5);
                            parameter.startTimestamp = TimeUtility.DateTimeToTimestamp(startTime);
                            parameter.endTimestamp = TimeUtility.DateTimeToTimestamp(endTime);
                            parameter.token = this.roomToken;
                            VrMeetingWebServiceHelperForTalratixDynamicSession iServie = new VrMeetingWebServiceHelperForTalratixDynamicSession();
                            iServie.RetrieveDynamicSessionTimePeriodRequest(parameter, (string dataMsg) =>
                            {
                                // "Now" is taken when the reply arrives, not when the request was
                                // made.
                                long currentTimestamp = TimeUtility.GetCurTimeStamp();
                                Debug.Log("[MinimapGridItem::UpdateRoomStateForDynamicSpace][GetDynamicSession-Succeed][" + roomName + "][" + roomVersionInfo + "] currentTimestamp: " + currentTimestamp);
                                bool isSessionOngoing = false;

                                DynamicSessionDataArray iDynamicArray = JsonUtility.FromJson<DynamicSessionDataArray>(dataMsg);
                                foreach (DynamicSessionData data in iDynamicArray.sessions)
                                {
                                    long sessionStartTimestamp = data.sessionStartTime;
                                    long sessionEndTimestamp = data.sessionEndTime;

                                    Debug.Log("[MinimapGridItem::UpdateRoomStateForDynamicSpace][GetDynamicSession-Succeed][" + roomName + "][" + roomVersionInfo + "] A session: " + sessionStartTimestamp + " - " + sessionEndTimestamp);

                                    // A session counts when it is not removed and now lies in
                                    // [start, end). For example, with start 1000 and end 2000, now
                                    // 1500 counts and now 2000 does not. The loop does not break,
                                    // so with several matches the last one becomes
                                    // ongoingDynamicSessionData.
                                    if (!data.removed && (currentTimestamp >= sessionStartTimestamp) && (currentTimestamp < sessionEndTimestamp))
                                    {
                                        Debug.Log("[MinimapGridItem::UpdateRoomStateForDynamicSpace][GetDynamicSession-Succeed][" + roomName + "][" + roomVersionInfo + "] Session time overlap with now. The dynamic room is in use.");
                                        isSessionOngoing = true;
                                        ongoingDynamicSessionData = data;
                                    }
                                }

                                if (isSessionOngoing)
                                {
                                    Debug.Log("[MinimapGridItem::UpdateRoomStateForDynamicSpace][GetDynamicSession-Succeed][" + roomName + "][" + roomVersionInfo + "] Show in use icon.");
                                    ShowInUseIcon();
                                }
                                else
                                {
                                    Debug.Log("[MinimapGridItem::UpdateRoomStateForDynamicSpace][GetDynamicSession-Succeed][" + roomName + "][" + roomVersionInfo + "] Show available icon.");
                                    ShowAvailableIcon();
                                }
                            },
                            (string errorMsg) =>
                            {
                                Debug.LogError("[MinimapGridItem::UpdateRoomStateForDynamicSpace][GetDynamicSession-Failed][" + roomName + "][" + roomVersionInfo + "] Error message: " + errorMsg);
                            });
                        }
                    },
                    (string msg) =>
                    {
                        // On a lock-check failure the tile keeps its current icon state.
                        Debug.Log("[MinimapGridItem::UpdateRoomStateForDynamicSpace][CheckMeetingRoomLocked-Failed][" + roomName + "][" + roomVersionInfo + "] Error message: " + msg);
                    });
            }
            else
            {
                Debug.Log("[MinimapGridItem::UpdateRoomStateForDynamicSpace][" + roomName + "][" + roomVersionInfo + "] I'm the current container space guest.");

                // Guest path: permission here means an invited session is running, so an unlocked
                // room shows as in use rather than available.
                System.Action<bool> onVerificationSucceed = (bool hasPermission) =>
                {
                    if (hasPermission)
                    {
                        Debug.Log("[MinimapGridItem::UpdateRoomStateForDynamicSpace][CheckGuestPermission-Succeed][" + roomName + "][" + roomVersionInfo + "] Has permission, meaning there is an invited session on-going. Check locked or not.");
                        ManagerComponent<VRMeetingAltatroForBusinessManager>.Instance.CheckMeetingRoomLocked(roomToken, (bool locked) =>
                        {
                            if (locked)
                            {
                                Debug.Log("[MinimapGridItem::UpdateRoomStateForDynamicSpace][CheckLocked-Succeed][" + roomName + "][" + roomVersionInfo + "] Locked. Show locked icon.");
                                ShowLockedIcon();
                            }
                            else
                            {
                                Debug.Log("[MinimapGridItem::UpdateRoomStateForDynamicSpace][CheckLocked-Succeed][" + roomName + "][" + roomVersionInfo + "] Not locked. Show in use icon.");
                                ShowInUseIcon();
                            }
                        }, (string errorMsg) =>
                        {
                            Debug.LogError("[MinimapGridItem::UpdateRoomStateForDynamicSpace][CheckLocked-Failed][" + roomName + "][" + roomVersionInfo + "] Error message: " + errorMsg);
                        });
                    }
                    else
                    {
                        Debug.Log("[MinimapGridItem::UpdateRoomStateForDynamicSpace][CheckGuestPermission-Succeed][" + roomName + "][" + roomVersionInfo + "] Show no permission icon.");
                        ShowNoPermissionIcon();
                    }
                };
                CallbackDefs.StringDelegate onVerificationFailed = (string errorMsg) =>
                {
                    Debug.LogError("[MinimapGridItem::UpdateRoomStateForDynamicSpace][CheckGuestPermission-Failed][" + roomName + "][" + roomVersionInfo + "] Error message: " + errorMsg);
                };
                // canEnterDynamicSpaceDirectly is not touched on this path, so a click on this
                // tile still opens the join input dialog.
                ManagerComponent<VRMeetingAltatroForBusinessManager>.Instance.CheckUserValidationOfCurrentDynamicSpace(roomToken, onVerificationSucceed, onVerificationFailed);
            }
        }

        /// <summary>
        /// Available: green icon only, mask hidden and collider on, with both flags cleared. The
        /// mask is hidden, so its text is not refreshed.
        /// </summary>
        private void ShowAvailableIcon()
        {
            isNoPermission = false;
            isRoomLocked = false;
            if (roomLockIcon != null)
            {
                roomLockIcon.SetActive(false);
            }
            if (roomNoPermissionIcon != null)
            {
                roomNoPermissionIcon.SetActive(false);
            }
            if (roomAvailableIcon != null)
            {
                roomAvailableIcon.SetActive(true);
            }
            if (roomFullIcon != null)
            {
                roomFullIcon.SetActive(false);
            }
            if (disabledMask != null)
            {
                disabledMask.SetActive(false);
            }
            if (buttonCollider != null)
            {
                buttonCollider.enabled = true;
            }
        }

        /// <summary>
        /// In use reuses roomFullIcon; as with available, the mask stays hidden and the tile stays
        /// clickable.
        /// </summary>
        private void ShowInUseIcon()
        {
            isNoPermission = false;
            isRoomLocked = false;
            if (roomLockIcon != null)
            {
                roomLockIcon.SetActive(false);
            }
            if (roomNoPermissionIcon != null)
            {
                roomNoPermissionIcon.SetActive(false);
            }
            if (roomAvailableIcon != null)
            {
                roomAvailableIcon.SetActive(false);
            }
            if (roomFullIcon != null)
            {
                roomFullIcon.SetActive(true);
            }
            if (disabledMask != null)
            {
                disabledMask.SetActive(false);
            }
            if (buttonCollider != null)
            {
                buttonCollider.enabled = true;
            }
        }

        /// <summary>
        /// Locked: lock icon and mask shown, collider off. ChangeLanguage runs after isRoomLocked
        /// is set, so the mask shows the room-locked text.
        /// </summary>
        private void ShowLockedIcon()
        {
            isNoPermission = false;
            isRoomLocked = true;

            if (roomLockIcon != null)
            {
                roomLockIcon.SetActive(true);
            }
            if (roomNoPermissionIcon != null)
            {
                roomNoPermissionIcon.SetActive(false);
            }
            if (roomAvailableIcon != null)
            {
                roomAvailableIcon.SetActive(false);
            }
            if (roomFullIcon != null)
            {
                roomFullIcon.SetActive(false);
            }
            if (disabledMask != null)
            {
                disabledMask.SetActive(true);
            }
            if (buttonCollider != null)
            {
                buttonCollider.enabled = false;
            }
            ChangeLanguage();
        }

        /// <summary>
        /// No permission: its icon and the mask are shown, and the collider is off. ChangeLanguage
        /// runs last so the mask shows the permission-required text.
        /// </summary>
        private void ShowNoPermissionIcon()
        {
            isNoPermission = true;
            isRoomLocked = false;

            if (roomLockIcon != null)
            {
                roomLockIcon.SetActive(false);
            }
            if (roomNoPermissionIcon != null)
            {
                roomNoPermissionIcon.SetActive(true);
            }
            if (roomAvailableIcon != null)
            {
                roomAvailableIcon.SetActive(false);
            }
            if (roomFullIcon != null)
            {
                roomFullIcon.SetActive(false);
            }
            if (disabledMask != null)
            {
                disabledMask.SetActive(true);
            }
            if (buttonCollider != null)
            {
                buttonCollider.enabled = false;
            }
            ChangeLanguage();
        }

        /// <summary>
        /// Looks the meeting up again by the stored roomToken, so SetRoomInformation must have run
        /// first. The texture arrives through a callback and is dropped if previewImage is missing.
        /// </summary>
        public void SetPreviewImage()
        {
            OrgMeetingAndTypeModel targetOrgMeeting = ManagerComponent<VRMeetingAltatroForBusinessManager>.Instance.GetOrgMeetingData(roomToken);
            if (targetOrgMeeting != null)
            {
                ManagerComponent<VRMeetingSceneImgManager>.Instance.GetPreviewImgByCustomSceneOrUgcId(targetOrgMeeting.customScene, (Texture2D inTex, string inSceneName) =>
                {
                    if (previewImage != null)
                    {
                        previewImage.texture = inTex;
                    }
                });
            }
            else
            {
                Debug.LogError("[MinimapGridItem::SetPreviewImage] Meeting data of the room token " + roomToken + " is null.");
            }
        }

        /// <summary>
        /// Must run before UpdateRoomState, SetPreviewImage or any click. If the business manager
        /// has no meeting for the token, it logs and returns before touching any field, so data
        /// from an earlier room stays in place.
        /// </summary>
        public void SetRoomInformation(AltatroSuperAppPortalModel portalData, BusinessMinimapMenuController mapMenuController, bool hideVersionText)
        {
            OrgMeetingAndTypeModel targetOrgMeeting = ManagerComponent<VRMeetingAltatroForBusinessManager>.Instance.GetOrgMeetingData(portalData.RoomToken);
            if (targetOrgMeeting == null)
            {
                Debug.LogError("[MinimapGridItem::SetRoomInformation] Meeting data of the room token " + portalData.RoomToken + " is null.");
                return;
            }
            this.portalData = portalData;
            roomName = targetOrgMeeting.name;
            roomToken = portalData.RoomToken;
            roomType = ManagerComponent<VRMeetingAltatroForBusinessManager>.Instance.GetOrgMeetingType(roomToken);
            // An empty version falls back to "version 1". Splitting on a space turns exactly two
            // parts into "Ver. " plus the second part, so "version 1" becomes "Ver. 1". "2.0" (one
            // part) and "version 2 beta" (three parts) are kept as they are.
            roomVersionInfo = string.IsNullOrEmpty(targetOrgMeeting.versionInfo) ? "version 1" : targetOrgMeeting.versionInfo;
            this.mapMenuController = mapMenuController;

            string[] versionInfo = roomVersionInfo.Split(' ');
            if (versionInfo.Length == 2)
            {
                roomVersionInfo = "Ver. " + versionInfo[1];
            }

            roomNameText.text = roomName;
            roomVersionInfoText.text = roomVersionInfo;
            // Only hides the version text; this method never shows it again when a later call
            // passes false.
            if (hideVersionText)
            {
                roomVersionInfoText.gameObject.SetActive(false);
            }

            // The floor name comes from MinimapDevice's token-to-floor map; a token missing from
            // it gets an empty floor name.
            if (MinimapDevice.PortalToFloorDict.ContainsKey(roomToken))
            {
                floorNameText.text = MinimapDevice.PortalToFloorDict[roomToken];
            }
            else
            {
                floorNameText.text = string.Empty;
            }

            Debug.Log("[MinimapGridItem::SetRoomInformation] roomName: " + roomName + " - version: " + roomVersionInfo + " - roomType: " + roomType);

            // Relocalizes the type label now that roomType is known.
            ChangeLanguage();
        }

        public void HidePanel()
        {
            Debug.Log("[MinimapGridItem::HidePanel]");
            // Deactivating runs OnDisable, which unsubscribes both events and clears the guest
            // flag.
            this.gameObject.SetActive(false);
        }

        #region Callback

        /// <summary>
        /// A dynamic room without confirmed direct-entry permission goes to the join input dialog
        /// and stops there. Otherwise, the saved MapSkipConfirmDialog setting chooses between
        /// opening the portal at once and asking for confirmation.
        /// </summary>
        public void OnEnterRoomButtonClicked()
        {
            Debug.Log("[MinimapGridItem::OnEnterRoomButtonClicked]");
            if ((roomType == ManagerComponent<VRMeetingAltatroForBusinessManager>.Instance.ORG_MEETING_DYNAMIC) && !canEnterDynamicSpaceDirectly)
            {
                Debug.Log("[MinimapGridItem::OnEnterRoomButtonClicked] Show ID/PWD dialog.");
                ShowHideJoinInputDialog(true);
                return;
            }

            if (VRMeetingDataManager.instance.PersonalSavedData.TotalData.MapSkipConfirmDialog)
            {
                Debug.Log("[MinimapGridItem::OnEnterRoomButtonClicked] Skip decision dialog. Show portal.");
                OpenPortal();
            }
            else
            {
                Debug.Log("[MinimapGridItem::OnEnterRoomButtonClicked] Show decision dialog.");
                ShowHideDecisionDialog(true);
                // The dialog gets the token, the name, the portal model and any ongoing session
                // found by the dynamic check.
                decisionDialog.SetRoomInformation(roomToken, roomName, portalData, ongoingDynamicSessionData);
            }
        }

        private void ShowHideDecisionDialog(bool show)
        {
            // Changes the active state only when it differs, so a call with the current state does
            // nothing.
            if (this.decisionDialog.gameObject.activeSelf != show)
            {
                this.decisionDialog.gameObject.SetActive(show);
            }
        }

        private void ShowHideJoinInputDialog(bool show)
        {
            // Token and session are pushed only when the dialog goes from closed to open; a show
            // request while it is already open sends nothing new.
            if (this.joinInputDialog.gameObject.activeSelf != show)
            {
                this.joinInputDialog.gameObject.SetActive(show);
                if (show)
                {
                    this.joinInputDialog.SetTargetRoomToken(roomToken);
                    this.joinInputDialog.SetDynamicSessionData(ongoingDynamicSessionData);
                }
            }
        }

        private void OpenPortal()
        {
            Debug.Log("[MinimapGridItem::OpenPortal]");
            // Builds a new model from four fields of the stored one, so setting the open position
            // and rotation below leaves the stored portalData unchanged.
            AltatroSuperAppPortalModel portalData = new AltatroSuperAppPortalModel();
            portalData.RoomId = this.portalData.RoomId;
            portalData.RoomToken = this.portalData.RoomToken;
            portalData.Password = this.portalData.Password;
            portalData.sceneKey = this.portalData.sceneKey;
            if (VRSystem.instance.IsNonVRMode)
            {
                // Without VR, the portal opens 1.5 units above the rig's height, at the head's x
                // and z, plus one unit along the flattened view direction. For example, with the
                // head at (2, 1.7, 3), the rig at y 0 and the view along +z, the portal opens at
                // (2, 1.5, 4).
                float y = VRSystem.instance.CameraRigRoot.transform.position.y;
                var hmdTransform = VRSystem.instance.HmdManager.CameraHeadObj.transform;
                Vector3 camForward = hmdTransform.forward;
                camForward.y = 0;
                // If the view is straight up or down, the flattened vector is near zero and
                // Normalize yields zero, so the portal opens directly above the head's x and z.
                camForward.Normalize();
                Vector3 flatEulerAngles = hmdTransform.rotation.eulerAngles;
                portalData.OpenOnPosition = new Vector3(hmdTransform.position.x, y, hmdTransform.position.z) + new Vector3(0, 1.5f, 0) + camForward;
                // Only the yaw of the head is kept, so the portal stands upright whatever the
                // head's pitch or roll.
                portalData.OpenOnRotation = new Vector3(0, flatEulerAngles.y, 0);
            }
            else
            {
                // In VR mode the portal opens at this tile's own position and rotation.
                portalData.OpenOnPosition = this.transform.position;
                portalData.OpenOnRotation = this.transform.rotation.eulerAngles;
            }
            // The transit request is raised before the minimap is closed.
            EventBus.TriggerEvent(new AltatroUseSuperAppPortalTransitToOtherRoomEvent(portalData, null));
            EventBus.TriggerEvent(new CloseMinimapEvent());
        }

        private void OnTalratixReturnIsGuestAndBackToContainerEvent(TalratixReturnIsGuestAndBackToContainerEvent inEvent)
        {
            // Stores the guest reply that UpdateRoomStateForContainerSpace reads after triggering
            // its query.
            isGuestAllowToContainer = inEvent.isGuestAndAllowToContainer;
        }

        #endregion
    } // End of class MinimapGridItem.
} // End of namespace VRMeeting.Minimap.
