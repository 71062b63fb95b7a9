/*
 * Drives the on-screen control bar for an in-room viewer outside VR, through setters that callers
 * use to show, hide, enable or relabel each serialized button, toggle, label and panel. Every
 * setter goes through private helpers that skip unassigned references, so a missing inspector
 * field turns a call into a no-op instead of throwing. OnLanguageChange pulls localized labels and
 * keeps them in fields, because the mute, perspective and quit labels are picked later from those
 * cached strings by the current state. Two coroutines animate the bar: one fades in a
 * speaking-wave material, and the other slides the root rect between its recorded position and a
 * hidden Y. The two address book panels are instantiated from prefabs on their first toggle and
 * then only shown or hidden.
 */
using SmartLocalization;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VRMeeting.Menu;
using VRMeeting.Users;

namespace VRMeeting.NoneVR.UICanvas
{
    public class ViewerInRoomControlBarView : MenuView
    {
        [SerializeField] private HorizontalLayoutGroup[] layoutPanelArray = null;
        [SerializeField] private RectTransform uiRootRect = null;
        [SerializeField] private Button selfProfileButton = null;
        [SerializeField] private Button inRoomUsersButton = null;
        [SerializeField] private Button perspectiveSwitchButton = null;
        [SerializeField] private GameObject perspectiveFirstPersonObject = null;
        [SerializeField] private GameObject perspectiveThirdPersonObject = null;
        [SerializeField] private GameObject perspectiveSwitchButtonTextRoot = null;
        [SerializeField] private Button mapButton = null;
        [SerializeField] private Button calendarButton = null;
        [SerializeField] private Toggle toolsToggle = null;
        [SerializeField] private Button contentWindowButton = null;
        [SerializeField] private Button muteButton = null;
        [SerializeField] private Toggle reactToggle = null;
        [SerializeField] private Button settingsButton = null;
        [SerializeField] private Button fileBrowserButton = null;
        [SerializeField] private Button remoteDesktopButton = null;
        [SerializeField] private Button sharedItemsButton = null;
        [SerializeField] private Button webViewButton = null;
        [SerializeField] private Button liveCaptionButton = null;
        [SerializeField] private Button reactStandButton = null;
        [SerializeField] private Button reactSitButton = null;
        [SerializeField] private Button quitButton = null;
        [SerializeField] private TextMeshProUGUI selfProfileButtonText = null;
        [SerializeField] private TextMeshProUGUI inRoomUsersButtonText = null;
        [SerializeField] private TextMeshProUGUI perspectiveSwitchButtonText = null;
        [SerializeField] private TextMeshProUGUI mapButtonText = null;
        [SerializeField] private TextMeshProUGUI calendarButtonText = null;
        [SerializeField] private TextMeshProUGUI toolsToggleText = null;
        [SerializeField] private TextMeshProUGUI contentWindowButtonText = null;
        [SerializeField] private TextMeshProUGUI muteButtonText = null;
        [SerializeField] private TextMeshProUGUI reactToggleText = null;
        [SerializeField] private TextMeshProUGUI settingsButtonText = null;
        [SerializeField] private TextMeshProUGUI fileBrowserButtonText = null;
        [SerializeField] private TextMeshProUGUI remoteDesktopButtonText = null;
        [SerializeField] private TextMeshProUGUI sharedItemsButtonText = null;
        [SerializeField] private TextMeshProUGUI liveCaptionButtonText = null;
        [SerializeField] private TextMeshProUGUI webViewButtonText = null;
        [SerializeField] private TextMeshProUGUI reactStandButtonText = null;
        [SerializeField] private TextMeshProUGUI reactSitButtonText = null;
        [SerializeField] private TextMeshProUGUI quitButtonText = null;
        [SerializeField] private Image selfProfileImage = null;
        [SerializeField] private TextMeshProUGUI inRoomUsersCountText = null;
        [SerializeField] private GameObject transcribeIconObject = null;
        [SerializeField] private GameObject toolsPanelObject = null;
        [SerializeField] private GameObject reactPanelObject = null;
        [SerializeField] private GridLayoutGroup toolsPanelGridLayoutGroup = null;

        /// <summary>
        /// Starting value only, used when no root rect is assigned; Awake replaces it with the
        /// rect's real anchored position. Its x is written back on every slide frame, and its y is
        /// the target for ShowIcon.
        /// </summary>
        private Vector2 rootDefaultAnchorPos = new Vector2(30f, 20f);
        /// <summary>
        /// Target Y for HideIcon; with the default -100 the bar slides below its anchor, out of
        /// view, while x stays at rootDefaultAnchorPos.x.
        /// </summary>
        [SerializeField] private float rootHideAnchorPosY = -100f;

        /// <summary>
        /// Shared by HideIcon, ShowIcon and IconAnim; setting it back to 0 restarts the two-second
        /// slide from whatever Y the rect has at that moment.
        /// </summary>
        private float iconAnimTimer;
        /// <summary>
        /// IconAnim reads this target on every frame, so a new HideIcon or ShowIcon call changes
        /// the destination of a slide already running.
        /// </summary>
        private float targetLayouPanelBottomValue;

        /// <summary>
        /// Fetched from the speaking background's RawImage the first time the background is shown,
        /// then reused for every later fade.
        /// </summary>
        private Material speakingWaveMaterial;
        [SerializeField] private GameObject selfSpeakingBackground = null;

        /// <summary>
        /// Remembers which mute label is showing, so OnLanguageChange can redraw that same label in
        /// the new language.
        /// </summary>
        private MuteTextType currentMuteTextType = MuteTextType.Unmute;
        /// <summary>
        /// English defaults, replaced by localized strings on the first OnLanguageChange call.
        /// </summary>
        private string muteString = "Mute";
        private string unmuteString = "Unmute";
        /// <summary>
        /// None has no label; SetMuteButtonText logs an error for it and leaves the text unchanged.
        /// </summary>
        private enum MuteTextType
        {
            None,
            Unmute,
            Mute,
        }

        [SerializeField] private Image micButtonIconImage = null;
        [SerializeField] private Sprite micMuteIconSprite = null;
        [SerializeField] private Sprite micUnMuteIconSprite = null;
        [SerializeField] private GameObject micRedDotObject = null;
        [SerializeField] private GameObject lockMicIconObject = null;
        /// <summary>
        /// Trigger names swapped into the live caption button's normalTrigger, so its resting look
        /// becomes the pressed look while highlighted.
        /// </summary>
        private string liveCaptionBtnNormalTrigger = "Normal";
        private string liveCaptionBtnHighlightTrigger = "Pressed";
        [SerializeField] private GameObject reactStandButtonLockIcon = null;
        [SerializeField] private GameObject reactSitButtonLockIcon = null;

        [SerializeField] private GameObject addressBookPanelPrefab = null;
        /// <summary>
        /// Null until the first toggle creates it from addressBookPanelPrefab; the instance is kept
        /// and reused after that.
        /// </summary>
        private GameObject addressBookPanel = null;

        [SerializeField] private GameObject addressBookPanelPrefab2 = null;
        private GameObject addressBookPanel2 = null;

        /// <summary>
        /// The quit label uses one of these two strings, depending on whether the player is in a
        /// container when the language is applied.
        /// </summary>
        private string leaveSpaceString = "Leave space";
        private string leaveBuildingString = "Leave building";
        private string firstPersonModeString = "First-person";
        private string thirdPersonModeString = "Third-person";

        /// <summary>
        /// Records the root rect's position from the scene so that ShowIcon slides back to where
        /// the bar was placed, not to the hardcoded (30, 20).
        /// </summary>
        void Awake()
        {
            if(uiRootRect != null)
            {
                rootDefaultAnchorPos = uiRootRect.anchoredPosition;
            }
        }

        /// <summary>
        /// Loads the local user's avatar snapshot from cache and applies it to the profile image's
        /// material. The material is captured before the call, so both callbacks write to that same
        /// material even if they run later. On failure it falls back to defaultAvatarIcon with
        /// gender index 1 and the default flag set. The user argument is used only for the masked
        /// name in the logs. If the profile image is missing, nothing is loaded.
        /// </summary>
        public void SetupAvatarTexture(User user, Texture2D defaultAvatarIcon)
        {
            if(selfProfileImage == null)
            {
                Debug.LogError("[ViewerInRoomControlBarView::SetupAvatarTexture] Can't find image component");
                return;
            }

            var mat = selfProfileImage.material;

            VRMeetingAvatarSnapshotManager.instance.LoadSelfAvatarSnapshotFromCache(
                (Texture2D texture, int genderIdx, bool isDefaultAvatar) =>
                {
                    Debug.Log("[ViewerInRoomControlBarView::OnLoadedAvatarSucceed] name:" + SyncStringUtils.GetHideString(user.Profile.Name, 1) + ", isDefault:" + isDefaultAvatar.ToString());
                    VRMeetingAvatarSnapshotManager.SetupAvatarTexture(texture, mat, genderIdx, isDefaultAvatar);
                },
                (string errorMsg) =>
                {
                    Debug.LogError("[ViewerInRoomControlBarView::OnLoadedAvatarFailed] name:" + SyncStringUtils.GetHideString(user.Profile.Name, 1) + ", msg:" + errorMsg);
                    // Fixed fallback values passed along with defaultAvatarIcon when the cache
                    // load fails.
                    var genderIdx = 1;
                    var isDefaultAvatar = true;
                    VRMeetingAvatarSnapshotManager.SetupAvatarTexture(defaultAvatarIcon, mat, genderIdx, isDefaultAvatar);
                }
            );
        }

        /// <summary>
        /// The mute strings are reloaded first and then reapplied through SetMuteButtonText with
        /// the stored type, so the label keeps its muted or unmuted meaning. Strings kept in fields
        /// (mute, perspective, leave) are stored for later state-driven setters; the others are
        /// written straight to their labels.
        /// </summary>
        public void OnLanguageChange()
        {
            muteString = LanguageManager.Instance.GetTextValue("STRING_Viewer_InRoom_BtnHint_Mute");
            unmuteString = LanguageManager.Instance.GetTextValue("STRING_Viewer_InRoom_BtnHint_Unmute");

            SetMuteButtonText(currentMuteTextType);

            SetText(selfProfileButtonText, LanguageManager.Instance.GetTextValue("STRING_Viewer_InRoom_BtnHint_UserProfile"));
            SetText(inRoomUsersButtonText, LanguageManager.Instance.GetTextValue("STRING_Viewer_InRoom_BtnHint_RolePermission"));

            firstPersonModeString = LanguageManager.Instance.GetTextValue("STRING_Viewer_InRoom_BtnHint_FirstPerson");
            thirdPersonModeString = LanguageManager.Instance.GetTextValue("STRING_Viewer_InRoom_BtnHint_ThirdPerson");
            // The perspective label is set here to the third-person string;
            // SetPerspectiveSwitchButtonMode later picks between the two stored strings by mode.
            SetText(perspectiveSwitchButtonText, thirdPersonModeString);
            SetText(mapButtonText, LanguageManager.Instance.GetTextValue("STRING_Viewer_InRoom_BtnHint_NavigationMap"));
            SetText(calendarButtonText, LanguageManager.Instance.GetTextValue("STRING_Viewer_InRoom_BtnHint_Calendar"));
            SetText(reactToggleText, LanguageManager.Instance.GetTextValue("STRING_Viewer_InRoom_BtnHint_React"));
            SetText(toolsToggleText, LanguageManager.Instance.GetTextValue("STRING_Viewer_InRoom_BtnHint_Tools"));
            SetText(fileBrowserButtonText, LanguageManager.Instance.GetTextValue("STRING_Viewer_InRoom_BtnHint_FileBrowser"));
            SetText(webViewButtonText, LanguageManager.Instance.GetTextValue("STRING_Viewer_InRoom_BtnHint_WebBrowser"));
            SetText(remoteDesktopButtonText, LanguageManager.Instance.GetTextValue("STRING_Viewer_InRoom_BtnHint_DesktopRemote"));
            SetText(sharedItemsButtonText, LanguageManager.Instance.GetTextValue("STRING_Viewer_InRoom_BtnHint_SharedItems"));
            SetText(liveCaptionButtonText, LanguageManager.Instance.GetTextValue("STRING_Viewer_InRoom_BtnHint_LiveCaptions"));
            SetText(settingsButtonText, LanguageManager.Instance.GetTextValue("STRING_Viewer_InRoom_BtnHint_Setting"));
            SetText(reactStandButtonText, LanguageManager.Instance.GetTextValue("STRING_Viewer_InRoom_BtnHint_StandUp"));
            SetText(reactSitButtonText, LanguageManager.Instance.GetTextValue("STRING_Viewer_InRoom_BtnHint_SitDown"));
            leaveSpaceString = LanguageManager.Instance.GetTextValue("STRING_Viewer_InRoom_BtnHint_LeaveSpace");
            leaveBuildingString = LanguageManager.Instance.GetTextValue("STRING_Viewer_InRoom_BtnHint_LeaveBuilding");
            // The container check is made only now, so the quit label reflects the state at the
            // moment the language is applied.
            SetText(quitButtonText, NoneVRPlayerUtils.IsInContainer() ? leaveBuildingString : leaveSpaceString);
        }

        public void SetSelfProfileButtonVisible(bool value)
        {
            SetButtonVisible(selfProfileButton, value);
        }

        public void SetSelfProfileButtonInteractable(bool value)
        {
            SetButtonInteractable(selfProfileButton, value);
        }

        public void SetSelfProfileButtonTextVisible(bool value)
        {
            SetTextVisible(selfProfileButtonText, value);
        }

        public void SetInRoomUsersButtonVisible(bool value)
        {
            SetButtonVisible(inRoomUsersButton, value);
        }

        public void SetInRoomUsersButtonInteractable(bool value)
        {
            SetButtonInteractable(inRoomUsersButton, value);
        }

        public void SetInRoomUsersCountText(int value)
        {
            SetText(inRoomUsersCountText, value.ToString());
        }

        public void SetInRoomUsersButtonTextVisible(bool value)
        {
            SetTextVisible(inRoomUsersButtonText, value);
        }

        public void SetTranscribeIconVisible(bool value)
        {
            SetGameObjectActive(transcribeIconObject, value);
        }

        public void SetPerspectiveSwitchButtonInteractable(bool value)
        {
            SetButtonInteractable(perspectiveSwitchButton, value);
        }

        /// <summary>
        /// Reports false when no button is assigned, so callers treat a missing button as locked.
        /// </summary>
        public bool IsPerspectiveSwitchButtonInteractable()
        {
            if (perspectiveSwitchButton == null)
            {
                return false;
            }
            return perspectiveSwitchButton.interactable;
        }

        public void SetPerspectiveSwitchButtonTextVisible(bool value)
        {
            SetGameObjectActive(perspectiveSwitchButtonTextRoot, value);
        }

        /// <summary>
        /// Activates exactly one of the two mode icons and sets the matching label from the strings
        /// stored by OnLanguageChange, or the English defaults before that.
        /// </summary>
        public void SetPerspectiveSwitchButtonMode(bool isFirstPerson)
        {
            SetGameObjectActive(perspectiveFirstPersonObject, isFirstPerson);
            SetGameObjectActive(perspectiveThirdPersonObject, !isFirstPerson);
            SetText(perspectiveSwitchButtonText, isFirstPerson ? firstPersonModeString : thirdPersonModeString);
        }

        public void SetMapButtonVisible(bool value)
        {
            SetButtonVisible(mapButton, value);
        }

        public void SetMapButtonInteractable(bool value)
        {
            SetButtonInteractable(mapButton, value);
        }

        public void SetMapButtonTextVisible(bool value)
        {
            SetTextVisible(mapButtonText, value);
        }

        public void SetCalendarButtonVisible(bool value)
        {
            SetButtonVisible(calendarButton, value);
        }

        public void SetCalendarButtonInteractable(bool value)
        {
            SetButtonInteractable(calendarButton, value);
        }

        public void SetCalendarButtonTextVisible(bool value)
        {
            SetTextVisible(calendarButtonText, value);
        }

        public void SetContentWindowButtonVisible(bool value)
        {
            SetButtonVisible(contentWindowButton, value);
        }

        public void SetContentWindowButtonTextVisible(bool value)
        {
            SetTextVisible(contentWindowButtonText, value);
        }

        public void SetMuteButtonVisible(bool value)
        {
            SetButtonVisible(muteButton, value);
        }

        /// <summary>
        /// The lock icon is the inverse of interactability: a locked mute button shows it, and an
        /// unlocked one hides it.
        /// </summary>
        public void SetMuteButtonInteractable(bool value)
        {
            SetGameObjectActive(lockMicIconObject, !value);
            SetButtonInteractable(muteButton, value);
        }

        public void SetMuteButtonTextVisible(bool value)
        {
            SetTextVisible(muteButtonText, value);
        }

        /// <summary>
        /// Label, icon sprite and red dot change together, so the three always agree on the muted
        /// state; SetButtonUnmute reverses all three.
        /// </summary>
        public void SetButtonMute()
        {
            SetMuteButtonText(MuteTextType.Mute);
            UpdateUGuiImageSprite(micButtonIconImage, micMuteIconSprite);
            SetGameObjectActive(micRedDotObject, true);
        }

        public void SetButtonUnmute()
        {
            SetMuteButtonText(MuteTextType.Unmute);
            UpdateUGuiImageSprite(micButtonIconImage, micUnMuteIconSprite);
            SetGameObjectActive(micRedDotObject, false);
        }

        /// <summary>
        /// Showing the background resets the wave to _RoiV 1 and _AlphaScale 0 and then starts a
        /// half-second fade. Hiding it only deactivates the object.
        /// </summary>
        public void SetSelfSpeakingBackgroundVisible(bool value)
        {
            selfSpeakingBackground.SetActive(value);
            if (value)
            {
                if (speakingWaveMaterial == null)
                {
                    // Looked up only once; if the RawImage has no material, the background is
                    // still activated but not animated.
                    speakingWaveMaterial = selfSpeakingBackground.GetComponent<RawImage>().material;
                }
                if (speakingWaveMaterial == null)
                {
                    return;
                }

                speakingWaveMaterial.SetFloat("_RoiV", 1);
                speakingWaveMaterial.SetFloat("_AlphaScale", 0);
                StartCoroutine(SpeakingWaveAnim(speakingWaveMaterial));
            }
        }

        /// <summary>
        /// Eases the wave in over 0.5 s with t = timer / 0.5 capped at 1. _AlphaScale goes to t,
        /// and _RoiV goes from 1 to 0.5. For example, at 0.25 s t is 0.5, alpha is 0.5 and _RoiV is
        /// 0.75. Because the wait comes before the first update, the first change appears on the
        /// next frame. The cap makes the last pass land exactly on alpha 1 and _RoiV 0.5.
        /// </summary>
        IEnumerator SpeakingWaveAnim(Material mat)
        {
            float speakingWaveTimer = 0;
            while (speakingWaveTimer <= 0.5f)
            {
                yield return null;
                speakingWaveTimer += Time.deltaTime;
                float t = Mathf.Min(1, speakingWaveTimer / 0.5f);
                mat.SetFloat("_AlphaScale", t);
                mat.SetFloat("_RoiV", 1 - t / 2);
            }
        }

        /// <summary>
        /// Resets the shared timer, points the target at the hidden Y and starts a new slide from
        /// the current position.
        /// </summary>
        public void HideIcon()
        {
            StopCoroutine(IconAnim());
            iconAnimTimer = 0;
            targetLayouPanelBottomValue = rootHideAnchorPosY;
            StartCoroutine(IconAnim());
        }

        /// <summary>
        /// Same as HideIcon, but the target is the Y recorded in Awake.
        /// </summary>
        public void ShowIcon()
        {
            StopCoroutine(IconAnim());
            iconAnimTimer = 0;
            targetLayouPanelBottomValue = rootDefaultAnchorPos.y;
            StartCoroutine(IconAnim());
        }

        /// <summary>
        /// On each frame the rect moves a fraction timer/2 of the remaining distance toward the
        /// target, so the motion eases out. For example, from 20 toward -100 at timer 0.1 the
        /// fraction is 0.05, giving 20 - 6 = 14, rounded up to 14. Lerp clamps its fraction at 1,
        /// so the pass that pushes the timer past 2 lands exactly on the target. The value is
        /// rounded up with CeilToInt to whole units. If no rect is assigned, the loop only counts
        /// time.
        /// </summary>
        IEnumerator IconAnim()
        {
            while (iconAnimTimer <= 2f)
            {
                yield return null;
                iconAnimTimer += Time.deltaTime;

                if(uiRootRect != null)
                {
                    var val = Mathf.CeilToInt(Mathf.Lerp(uiRootRect.anchoredPosition.y, targetLayouPanelBottomValue, iconAnimTimer / 2f));
                    uiRootRect.anchoredPosition = new Vector2(rootDefaultAnchorPos.x, val);
                }
            }
        }

        public void SetReactToggleInteractable(bool value)
        {
            SetToggleInteractable(reactToggle, value);
        }

        /// <summary>
        /// SetIsOnWithoutNotify does not raise onValueChanged, so code can sync the toggle without
        /// running its listeners again.
        /// </summary>
        public void SetReactToggleValueWithoutNotify(bool value)
        {
            SetToggleValueWithoutNotify(reactToggle, value);
        }

        public void SetReactToggleTextVisible(bool value)
        {
            SetTextVisible(reactToggleText, value);
        }

        public void SetToolsToggleInteractable(bool value)
        {
            SetToggleInteractable(toolsToggle, value);
        }

        public void SetToolsToggleValueWithoutNotify(bool value)
        {
            SetToggleValueWithoutNotify(toolsToggle, value);
        }

        public void SetToolsToggleTextVisible(bool value)
        {
            SetTextVisible(toolsToggleText, value);
        }

        public void SetSettingsButtonVisible(bool value)
        {
            SetButtonVisible(settingsButton, value);
        }

        public void SetSettingsButtonTextVisible(bool value)
        {
            SetTextVisible(settingsButtonText, value);
        }

        public void SetFileBrowserButtonVisible(bool value)
        {
            SetButtonVisible(fileBrowserButton, value);
        }

        public void SetFileBrowserButtonInteractable(bool value)
        {
            SetButtonInteractable(fileBrowserButton, value);
        }

        public void SetFileBrowserButtonTextVisible(bool value)
        {
            SetTextVisible(fileBrowserButtonText, value);
        }

        public void SetWebViewButtonInteractable(bool value)
        {
            SetButtonInteractable(webViewButton, value);
        }

        public void SetWebViewButtonTextVisible(bool value)
        {
            SetTextVisible(webViewButtonText, value);
        }

        public void SetRemoteDesktopButtonVisible(bool value)
        {
            SetButtonVisible(remoteDesktopButton, value);
        }

        public void SetRemoteDesktopButtonInteractable(bool value)
        {
            SetButtonInteractable(remoteDesktopButton, value);
        }

        public void SetRemoteDesktopButtonTextVisible(bool value)
        {
            SetTextVisible(remoteDesktopButtonText, value);
        }

        public void SetSharedItemsButtonVisible(bool value)
        {
            SetButtonVisible(sharedItemsButton, value);
        }

        public void SetSharedItemsButtonInteractable(bool value)
        {
            SetButtonInteractable(sharedItemsButton, value);
        }

        public void SetSharedItemsButtonTextVisible(bool value)
        {
            SetTextVisible(sharedItemsButtonText, value);
        }

        public void SetLiveCaptionButtonVisible(bool value)
        {
            SetButtonVisible(liveCaptionButton, value);
        }

        /// <summary>
        /// Replaces the name of the normal-state trigger with the pressed trigger while
        /// highlighted, so the button's resting animation looks pressed. It fires the "Normal"
        /// animator parameter right away, but only while the button is active and enabled. An
        /// inactive button keeps the new name for its next state transition. Nothing changes
        /// without an animator.
        /// </summary>
        public void SetLiveCaptionButtonHightlight(bool value)
        {
            if (liveCaptionButton != null && liveCaptionButton.animator != null && liveCaptionButton.animationTriggers != null)
            {
                liveCaptionButton.animationTriggers.normalTrigger = value ? liveCaptionBtnHighlightTrigger : liveCaptionBtnNormalTrigger;
                if(liveCaptionButton.isActiveAndEnabled)
                {
                    liveCaptionButton.animator.SetTrigger("Normal");
                }
            }
        }

        public void SetLiveCaptionButtonInteractable(bool value)
        {
            SetButtonInteractable(liveCaptionButton, value);
        }

        public void SetLiveCaptionButtonTextVisible(bool value)
        {
            SetTextVisible(liveCaptionButtonText, value);
        }

        public void SetReactStandButtonInteractable(bool value)
        {
            SetButtonInteractable(reactStandButton, value);
        }

        public void SetReactStandButtonLockIconVisible(bool value)
        {
            SetGameObjectActive(reactStandButtonLockIcon, value);
        }

        public void SetReactSitButtonInteractable(bool value)
        {
            SetButtonInteractable(reactSitButton, value);
        }

        public void SetReactSitButtonLockIconVisible(bool value)
        {
            SetGameObjectActive(reactSitButtonLockIcon, value);
        }

        public void SetQuitButtonVisible(bool value)
        {
            SetButtonVisible(quitButton, value);
        }

        public void SetQuitButtonInteractable(bool value)
        {
            SetButtonInteractable(quitButton, value);
        }

        public void SetQuitButtonTextVisible(bool value)
        {
            SetTextVisible(quitButtonText, value);
        }

        /// <summary>
        /// Stores the type before the switch, so even None is remembered; a later OnLanguageChange
        /// then logs the same error again.
        /// </summary>
        private void SetMuteButtonText(MuteTextType textType)
        {
            currentMuteTextType = textType;
            switch(textType)
            {
                case MuteTextType.Unmute:
                    SetText(muteButtonText, unmuteString);
                    break;
                case MuteTextType.Mute:
                    SetText(muteButtonText, muteString);
                    break;
                default:
                    Debug.LogError("[ViewerInRoomControlBarView::SetMuteButtonText] Unexcept type:" + textType.ToString());
                    break;
            }
        }

        public void SetToolsPanelVisible(bool value)
        {
            SetGameObjectActive(toolsPanelObject, value);
        }

        /// <summary>
        /// Reads activeSelf, so it reports the panel's own flag even when a parent is inactive and
        /// the panel is not actually on screen.
        /// </summary>
        public bool IsToolsPanelVisible()
        {
            if(toolsPanelObject == null)
            {
                return false;
            }
            return toolsPanelObject.activeSelf;
        }

        public void SetReactPanelVisible(bool value)
        {
            SetGameObjectActive(reactPanelObject, value);
        }

        public bool IsReactPanelVisible()
        {
            if(reactPanelObject == null)
            {
                return false;
            }
            return reactPanelObject.activeSelf;
        }

        /// <summary>
        /// GridLayoutGroup uses constraintCount only when its constraint is set to a fixed column
        /// or row count.
        /// </summary>
        public void SetToolsPanelGridLayoutGroupConstraintCount(int value)
        {
            if(toolsPanelGridLayoutGroup != null)
            {
                toolsPanelGridLayoutGroup.constraintCount = value;
            }
        }

        /// <summary>
        /// Like the other private helpers below, it ignores null references, so unassigned
        /// inspector fields make the public setters do nothing.
        /// </summary>
        private void SetText(TextMeshProUGUI textPro, string value)
        {
            if(textPro != null)
            {
                textPro.SetText(value);
            }
        }

        private void SetTextVisible(TextMeshProUGUI theText, bool value)
        {
            if(theText != null)
            {
                SetGameObjectActive(theText.gameObject, value);
            }
        }

        private void SetToggleValueWithoutNotify(Toggle theToggle, bool value)
        {
            if(theToggle != null)
            {
                theToggle.SetIsOnWithoutNotify(value);
            }
        }

        private void SetToggleInteractable(Toggle theToggle, bool value)
        {
            if(theToggle != null)
            {
                theToggle.interactable = value;
            }
        }

        private void SetButtonInteractable(Button theButton, bool value)
        {
            if (theButton != null)
            {
                theButton.interactable = value;
            }
        }

        private void SetButtonVisible(Button theButton, bool value)
        {
            if (theButton != null)
            {
                SetGameObjectActive(theButton.gameObject, value);
            }
        }

        /// <summary>
        /// Calls SetActive only when the requested state differs from activeSelf.
        /// </summary>
        private void SetGameObjectActive(GameObject obj, bool value)
        {
            if(obj != null && obj.activeSelf != value)
            {
                obj.SetActive(value);
            }
        }

        private void EnableUGuiImageRaycastTarget(Image target, bool value)
        {
            if (target != null)
            {
                target.raycastTarget = value;
            }
        }

        private void SetUGuiImageEnable(Image target, bool value)
        {
            if (target != null)
            {
                target.enabled = value;
            }
        }

        private void UpdateUGuiImageSprite(Image target, Sprite sTexture)
        {
            if (target != null)
            {
                target.sprite = sTexture;
            }
        }

        /// <summary>
        /// Cycles through three cases: with no instance it creates one from the prefab and shows
        /// it; an inactive instance is shown; an active one is hidden. Unity's null check is also
        /// true for a destroyed instance, so a panel destroyed elsewhere is created again on the
        /// next toggle. Instantiate without a parent places the copy at the scene root.
        /// </summary>
        public void ToogleAddressBookPanel()
        {
            if (addressBookPanel == null)
            {
                addressBookPanel = Instantiate(addressBookPanelPrefab);
                addressBookPanel.SetActive(true);
                return;
            }

            if (!addressBookPanel.activeSelf)
            {
                addressBookPanel.SetActive(true);
                return;
            }

            if (addressBookPanel != null)
                addressBookPanel.SetActive(false);
        }

        /// <summary>
        /// Same show-or-hide cycle for the second prefab; its instance and state are separate from
        /// the first panel's.
        /// </summary>
        public void ToogleAddressBookPanel2()
        {
            if (addressBookPanel2 == null)
            {
                addressBookPanel2 = Instantiate(addressBookPanelPrefab2);
                addressBookPanel2.SetActive(true);
                return;
            }

            if (!addressBookPanel2.activeSelf)
            {
                addressBookPanel2.SetActive(true);
                return;
            }

            if (addressBookPanel2 != null)
                addressBookPanel2.SetActive(false);
        }
    }
}
