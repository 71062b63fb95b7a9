/*
 * Keeps a content window's status bar in step with the window's state: which publish, share/cast,
 * scale, transform, request-control, lock and mirror buttons are visible or enabled, plus the
 * owner label, the title and the upper bar colour. It reaches the parent UI stack object and its
 * published data through the sibling NORVATECStatusBarBaseController, which it looks up with
 * GetComponent, and it reads room and user state from VRMeetingDataManager. Most click handlers
 * swap a paired button (publish/unpublish, share/unshare, request/unrequest) and open or close a
 * sub menu; the scale menu and the cast sub menu close each other. Settings, lock-share and
 * permanent-status subscriptions are made in Awake and removed in OnDestroy, while the
 * share-to-big-screen subscription follows OnEnable and OnDisable. In personal file rooms several
 * of the Switch and Show methods activate a button and then deactivate it again at once, so those
 * buttons stay hidden.
 */
using UnityEngine;
using VRMeeting.Menu.InteractionMenu;
using VRMeeting.Helper;

using CommonComponent;
using TMPro;
using VRMeeting.NORVATECBigScreen;

using VRMeeting.NORVATEC.UI.Helper;
using VRMeeting.Gizmo3D;
using UnityThreading;
using VRMeeting.Events.NORVATEC;
using VRMeeting.Events.HostControl;
using VRMeeting.Events;
using VRMeeting.Events.Settings;
using VRMeeting.Users;
using VRMeeting.Events.NORVATEC.UI.ContentWindow;
using VRMeeting.Events.NORVATEC.UI;
using SmartLocalization;
using VRMeeting.NORVATEC.UI.ContentWindow;
using VRMeeting.Events.Multiplayer;

namespace VRMeeting.NORVATEC.UI
{
    /// <summary>
    /// Base class for status bar view, open this class for polymorphism.
    /// </summary>
    public class NORVATECStatusBarBaseView : MonoBehaviour
    {

        #region Serialized Fields.
        // The color of the bg mesh of the NORVATEC UI when it's in 'Private' status.
        [SerializeField]
        protected Color privateBgColor = new Color(54.0f/255.0f, 60.0f/255.0f, 67.0f/255.0f);
        // The color of the bg mesh of the NORVATEC UI when it's in 'Published' status.
        [SerializeField]
        protected Color publishedBgColor = new Color(0, 180.0f / 255.0f, 225.0f / 255.0f);

        // The buttons which are only controllable by the owner of this UI.
        [SerializeField]
        private InteractButton[] ownerControlableBtns;
        // The share button which is only for the remote player.
        [SerializeField]
        private InteractButton shareBtn;
        // The unshare button which is only for the remote player.
        [SerializeField]
        private InteractButton unShareBtn;

        // The publish button for this UI, only for the local player.
        [SerializeField]
        protected InteractButton publishBtn;
        // The UnPublish button for this UIm only for the remote player.
        [SerializeField]
        protected InteractButton unPublishBtn;
        // The publish button for the UpSell version, only for the local player.
        [SerializeField]
        protected InteractButton publishBtnForUpSell;
        // The publish button for the Lock version, only for the local player.
        // for Permanent(for publicOfficeMeeting&personalOfficeMeeting) content that is only for the HOST
        [SerializeField]
        protected InteractButton publishBtnLock;
        // The open scale menu button.
        [SerializeField]
        protected InteractButton openScaleMenuBtn;
        // The close scale menu button.
        [SerializeField]
        protected InteractButton closeScaleMenuBtn;
        // The open transform bar button for the VR-controller mode.
        [SerializeField]
        protected InteractButton openTransformBarBtn;

        // The control bars.
        [SerializeField]
        protected GameObject[] controlBars;
        // The bar for the acquirer of this window.
        [SerializeField]
        protected GameObject barForRequester;
        // The request control button.
        [SerializeField]
        protected InteractButton requestControlBtn;
        // The un-request control button.
        [SerializeField]
        protected InteractButton unRequestControlBtn;
        // The scale menu.
        [SerializeField]
        protected GameObject scaleMenu;
        // The transform bar for the VR-controller mode.
        [SerializeField]
        protected ContentWindowGizmoControl transformBar;

        // The toggle button open the sub menu for user to manually choose which screen to cast to.
        [SerializeField]
        protected InteractButton castToScreenRootBtn;
        // The toggle button open the sub menu for user to manually choose which screen to cast to for up sell window.
        [SerializeField]
        protected InteractButton castToScreenBtnForUpSell;
        // The lock btn for cast the UI to big screen.
        [SerializeField]
        protected InteractButton castToScreenBtnLock;
        // Root sub menu ctrl script for the sub menu of the 'Cast To Screen' button.
        [SerializeField]
        protected NORVATECSelectCastScreenSubMenuController castToScreenSubMenu;

        // The upper bar and the text mesh which represent the title.
        [SerializeField]
        protected GameObject upperBarMesh;

        // The name of the owner of this UI.
        [SerializeField]
        private TextMeshProUGUI ownerName;
        // The background under ownerName.
        [SerializeField]
        private GameObject ownerNameBg;

        // Buttons which represent ui scale radio. Need to keep this array the same order as UiScaleRatio defined in this script 
        [SerializeField]
        protected GameObject[] scaleRatioBtns;
        // Buttons which represent ui scale radio of selected. Need to keep this array match scaleRatioBtns.
        [SerializeField]
        protected GameObject[] scaleRatioSelecteds;
        
        // Changer to change some UI style's of this object.
        [SerializeField]
        private NORVATECUiStyleChanger btnStyleChanger;

        // The game object which control the transition between a status bar which is deactive by default,
        // and another status bar which is active by default
        // (switch control bar with another and switch requester bar with control bar transition will all show a "shrink" animation).
        // Therefore, when we need to change control bar to show or hide some buttons, we need also control this game object.
        [SerializeField]
        private GameObject controlBarRootGo;

        // The UI which used to show a warning message if the sharing quantity reach the limit.
        [SerializeField]
        private GameObject numberLimitWarningMsgGo;
        // The title of content window
        [SerializeField]
        protected TextMeshProUGUI titleText;
        // The hint text of open cast button.
        [SerializeField]
        private TextMeshProUGUI openCastBtnHintText;
        // The hint text of close cast button.
        [SerializeField]
        private TextMeshProUGUI closeCastBtnHintText;
        // The hint text of open cast button Up-sell.
        [SerializeField]
        private TextMeshProUGUI openCastBtnUpSellHintText;
        /// <summary>
        /// Hint label of publishBtn, filled in SetupL10nHintTexts from the publish hint key, the
        /// same key that publishBtnUpSellHintText gets.
        /// </summary>
        [SerializeField]
        private TextMeshProUGUI publishBtnHintText;
        /// <summary>
        /// Hint label of unPublishBtn. The button also gets a separate hint for its disabled state,
        /// the number-limit warning, in SetupL10nHintTexts.
        /// </summary>
        [SerializeField]
        private TextMeshProUGUI unPublishBtnHintText;
        /// <summary>
        /// Hint label of the up-sell publish button, filled with the same localized key as
        /// publishBtnHintText.
        /// </summary>
        [SerializeField]
        private TextMeshProUGUI publishBtnUpSellHintText;
        /// <summary>
        /// Hint label of the open-scale-menu button; it shares its localized key with
        /// closeScaleMenuBtnHintText.
        /// </summary>
        [SerializeField]
        private TextMeshProUGUI openScaleMenuBtnHintText;
        /// <summary>
        /// Hint label of the close-scale-menu button, filled with the open-scale-menu key.
        /// </summary>
        [SerializeField]
        private TextMeshProUGUI closeScaleMenuBtnHintText;
        /// <summary>
        /// Hint label of openTransformBarBtn, refreshed together with every other hint label
        /// whenever the language changes.
        /// </summary>
        [SerializeField]
        private TextMeshProUGUI openTransformBarBtnHintText;
        /// <summary>
        /// Hint label for the close button, filled from the close hint key in SetupL10nHintTexts.
        /// </summary>
        [SerializeField]
        private TextMeshProUGUI closeBtnHintText;
        /// <summary>
        /// Hint label of requestControlBtn, filled from its own localized key.
        /// </summary>
        [SerializeField]
        private TextMeshProUGUI requestControlBtnHintText;
        /// <summary>
        /// Hint label of unRequestControlBtn, filled from its own localized key.
        /// </summary>
        [SerializeField]
        private TextMeshProUGUI unRequestControlBtnHintText;
        // Launch and close tutorial cards.
        [SerializeField]
        private GameObject openTutorialCardBtnGo;
        /// <summary>
        /// Hint label of the tutorial-card button. It takes its text from the settings menu's
        /// tutorial entry key, so both show the same wording.
        /// </summary>
        [SerializeField]
        private TextMeshProUGUI openTutorialCardBtnHintText;
        // Buttons to control mirror window's mode.
        [SerializeField]
        private NORVATECStatusBarMirrorBtnsView mirrorBtnsView;
        /// <summary>
        /// Protected, so derived views can set this up-sell hint for free users.
        /// </summary>
        [SerializeField]
        protected TextMeshProUGUI freeUserUpsellHintText;
        // Set window transform to flat for 3DModel and WebPage.
        [SerializeField]
        private InteractButton setFlatBtn;

        // event: Lock Transform Bar
        [SerializeField]
        protected InteractButton lockTransformBtn;
        /// <summary>
        /// Paired with lockTransformBtn. SwitchToLockTransformBtn and SwitchToUnlockTransformBtn
        /// flip the pair only when both are assigned.
        /// </summary>
        [SerializeField]
        protected InteractButton unlockTransformBtn;
        /// <summary>
        /// Hint label of the lock-transform button, filled in SetupL10nHintTexts.
        /// </summary>
        [SerializeField]
        private TextMeshProUGUI lockTransformHintText;
        /// <summary>
        /// Hint label of the unlock-transform button, filled in SetupL10nHintTexts.
        /// </summary>
        [SerializeField]
        private TextMeshProUGUI unlockTransformHintText;
        //event: for Transform Bar Disable
        [SerializeField]
        private Collider[] lockTransformBtnColliders;

        /// <summary>
        /// Raw owner name last passed to SetOwnerName, before the localized format is applied.
        /// SetOwnerToPrivate resets it to empty. It is kept so that a language change can rebuild
        /// the label in the new language's format.
        /// </summary>
        private string ownerNameStr = "";
        #endregion

        
        /// <summary>
        /// Read-only access to the cast sub menu, so other code can drive its per-screen buttons
        /// directly.
        /// </summary>
        public NORVATECSelectCastScreenSubMenuController CastToScreenSubMenu
        {
            get
            {
                return castToScreenSubMenu;
            }
        }
        /// <summary>
        /// Read-only access to the mirror button view, which this class calls for mirror switching,
        /// localization and removal.
        /// </summary>
        public NORVATECStatusBarMirrorBtnsView MirrorBtnsView
        {
            get
            {
                return mirrorBtnsView;
            }
        }

        #region MonoBehaviour cycle callbacks.
        /// <summary>
        /// Caches the controller only when it is still null, because SetRequestControlBtnEnable may
        /// already have set it. Personal file rooms hide all publish and cast entry points here,
        /// and the owner label starts in the private state until SetOwnerName is called.
        /// </summary>
        protected virtual void Awake()
        {
            if (null == barController)
            {
                barController = GetComponent<NORVATECStatusBarBaseController>();
            }
            // VRMeetingDataManager and its current file room data must already exist when this
            // object wakes. The null-conditional calls skip buttons that were not assigned in the
            // inspector.
            if (VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.isPersonal)
            {
                publishBtn?.gameObject.SetActive(false);
                unPublishBtn?.gameObject.SetActive(false);
                publishBtnForUpSell?.gameObject.SetActive(false);
                publishBtnLock?.gameObject.SetActive(false);
                Debug.Log("[NORVATECStatusBarBaseView][SwitchToPublishBtnLock] Set publishBtnLock to inactive");
                castToScreenRootBtn?.gameObject.SetActive(false);
                shareBtn?.gameObject.SetActive(false);
                unShareBtn?.gameObject.SetActive(false);
            }
            // These three subscriptions last for the whole life of the object, so they keep firing
            // while the object is disabled. OnDestroy must remove exactly the same handlers.
            EventBus.StartListeningEvent<NORVATECSettingsChangedEvent>(OnNORVATECSettingsChangedEvent);
            EventBus.StartListeningEvent<HostControlBeRequestedToLockShareEvent>(OnHostControlBeRequestedToLockShare);
            EventBus.StartListeningEvent<VRMeetingMultiplayerUpdateMeetingRoomPermanentStatusEvent>(
                OnVRMeetingMultiplayerUpdateMeetingRoomPermanentStatusEvent
                );

            // Sets the default label: the private hint, an empty stored owner name and the owner
            // background shown.
            SetOwnerToPrivate();
        }

        /// <summary>
        /// Start runs after Awake, so barController is cached by then. SetOpenTransformBarBtn may
        /// swap the scale button for the transform-bar button in non-VR mode before the hints are
        /// localized.
        /// </summary>
        protected virtual void Start()
        {
            SetOpenTransformBarBtn();
            SetupL10nHintTexts();
        }

        
        /// <summary>
        /// The big-screen share event is heard only while this bar is enabled. A disabled bar
        /// misses other windows' casts and keeps its share button state until a Switch method runs.
        /// </summary>
        protected virtual void OnEnable()
        {
            EventBus.StartListeningEvent<NORVATECContentWindowShareToBigScreenEvent>(OnNORVATECContentWindowShareToBigScreenEvent);
        }

        /// <summary>
        /// Besides unsubscribing, turns off the transform bar's gizmo so that it does not stay
        /// active while the bar is disabled.
        /// </summary>
        protected virtual void OnDisable()
        {
            EventBus.StopListeningEvent<NORVATECContentWindowShareToBigScreenEvent>(OnNORVATECContentWindowShareToBigScreenEvent);
            DisableTransformBarGizmo();
        }

        /// <summary>
        /// Removes the three subscriptions made in Awake. The OnEnable subscription has already
        /// been removed by OnDisable, which Unity calls before OnDestroy.
        /// </summary>
        protected virtual void OnDestroy()
        {
            EventBus.StopListeningEvent<NORVATECSettingsChangedEvent>(OnNORVATECSettingsChangedEvent);
            EventBus.StopListeningEvent<HostControlBeRequestedToLockShareEvent>(OnHostControlBeRequestedToLockShare);
            EventBus.StopListeningEvent<VRMeetingMultiplayerUpdateMeetingRoomPermanentStatusEvent>(
                OnVRMeetingMultiplayerUpdateMeetingRoomPermanentStatusEvent
                );
        }

        /// <summary>
        /// Called when NORVATEC Settings Changed Event
        /// </summary>
        /// <param name="inEvent"></param>
        protected virtual void OnNORVATECSettingsChangedEvent(NORVATECSettingsChangedEvent inEvent)
        {
            // Only a language change matters here. The hints are refreshed, then the owner label
            // is rebuilt: a published window reformats the stored ownerNameStr with the new format
            // string, and any other window gets the private hint again. barController must be set
            // by this point.
            if (inEvent != null && inEvent.settingItemId == SettingsItemId.Language)
            {
                SetupL10nHintTexts();
                if (barController.ParentUiStackObj.IsPublished)
                {
                    SetOwnerName(ownerNameStr);
                }
                else
                {
                    SetOwnerToPrivate();
                }
            }
        }
        #endregion


        /// <summary>
        /// Marks the parent window as focused. Nothing happens when the controller or its parent is
        /// missing.
        /// </summary>
        public virtual void OnBtnClickToMakeFocus() 
        {
            if (null != barController && null != barController.ParentUiStackObj)
            {
                barController.ParentUiStackObj.IsFocus = true;
            }
        }


        /// <summary>
        /// The base only flips the publish pair to show the unpublish button; overrides can add the
        /// publishing itself.
        /// </summary>
        public virtual void OnPublishBtnClick() 
        {
            SwitchToUnPublishBtn();
        }
        /// <summary>
        /// Mirror of OnPublishBtnClick: the base only brings back the publish button.
        /// </summary>
        public virtual void OnUnPublishBtnClick() 
        {
            SwitchToPublishBtn();
        }

        /// <summary>
        /// Swaps share for unshare, shows the sub menu and closes the scale menu if it is open. For
        /// a content window it then refreshes each big screen's button. Screens this window already
        /// casts to are skipped and keep their state; every other screen is enabled only when
        /// nobody shares on it. Example with 3 screens: the window casts to screen 0 and another
        /// window shares on screen 1, so screen 0 is left as it is, screen 1 is disabled and screen
        /// 2 is enabled.
        /// </summary>
        public virtual void OnOpenCastToBigScreenSubMenuClick() 
        {
            Debug.Log("[NORVATECStatusBarBaseView][OnOpenCastToBigScreenSubMenuClick][Enter]");

            SwitchToCloseCastToScreenSubMenuBtn();

            if (null != castToScreenSubMenu)
            {
                castToScreenSubMenu.Show();
            }

            // With this check and the matching one in OnOpenTransformBarBtnClick, at most one of
            // the scale menu and the cast sub menu stays open.
            if (null != scaleMenu && scaleMenu.activeSelf)
            {
                OnCloseScaleMenuBtnClick();
            }

            // The per-screen refresh runs only when the parent is a content window controller; any
            // other parent gets the sub menu without a refresh.
            NORVATECContentWindowBaseController tempContentWindowCtrl = barController.ParentUiStackObj as NORVATECContentWindowBaseController;
            if (null != tempContentWindowCtrl)
            {
                // When the manager reports zero or fewer screens, the loop does not run and the
                // sub menu buttons keep their previous state.
                int tempBigScreenNumber = VRMeetingNORVATECBigScreenManager.instance.GetBigScreenNumber();
                for (int i = 0; i < tempBigScreenNumber; i++)
                {
                    if (tempContentWindowCtrl.IsCastingToBigScreen(i))
                    {
                        continue;
                    }
                    bool tempIsBigScreenSharing = VRMeetingNORVATECBigScreenManager.instance.IsBigScreenSharing(i);
                    if (tempIsBigScreenSharing)
                    {
                        // SetCastToScreenBtnEnable forwards to castToScreenSubMenu without a null
                        // check, so the sub menu must be assigned whenever the parent is a content
                        // window.
                        SetCastToScreenBtnEnable(i, false);
                    }
                    else
                    {
                        SetCastToScreenBtnEnable(i, true);
                    }
                }
            }

            Debug.Log("[NORVATECStatusBarBaseView][OnOpenCastToBigScreenSubMenuClick][Leave]");
        }
        /// <summary>
        /// Restores the share button and hides the sub menu. OnOpenTransformBarBtnClick also calls
        /// this when the sub menu is open.
        /// </summary>
        public virtual void OnCloseCastToBigScreenSubMenuClick() 
        { 
            Debug.Log("[NORVATECStatusBarBaseView][OnCloseCastToBigScreenSubMenuClick][Enter]");

            SwitchToOpenCastToScreenSubMenuBtn();
            if (null != castToScreenSubMenu)
            {
                Debug.Log("[NORVATECStatusBarBaseView][OnCloseCastToBigScreenSubMenuClick] Hide the sub menu");
                castToScreenSubMenu.Hide();
            }

            Debug.Log("[NORVATECStatusBarBaseView][OnCloseCastToBigScreenSubMenuClick][Leave]");
        }

        /// <summary>
        /// Goes through OnOpenTransformBarBtnClick, so in non-VR mode with a transform bar the
        /// transform bar opens instead of the scale menu. In both modes an open cast sub menu is
        /// closed.
        /// </summary>
        public virtual void OnOpenScaleMenuBtnClick()
        {
            SwitchToCloseScaleMenuBtn();
            OnOpenTransformBarBtnClick();
        }
        /// <summary>
        /// Restores the open-scale button and closes whichever of the transform bar or the scale
        /// menu SetTransformBarActive picks for the current mode.
        /// </summary>
        public virtual void OnCloseScaleMenuBtnClick()
        {
            SwitchToOpenScaleMenuBtn();
            SetTransformBarActive(false);
        }
        /// <summary>
        /// Shared entry for opening the transform controls, used both by its own button and by
        /// OnOpenScaleMenuBtnClick.
        /// </summary>
        public virtual void OnOpenTransformBarBtnClick()
        {
            // set transform bar active.
            SetTransformBarActive(true);
            //close castToBigScreen Sub Menu if exist
            if(null != castToScreenSubMenu && castToScreenSubMenu.gameObject.activeSelf)
            {
                // Closing the cast sub menu after the transform controls open keeps the two menus
                // from overlapping.
                OnCloseCastToBigScreenSubMenuClick();
            }
        }
        /// <summary>
        /// Closes the transform controls without changing the open/close scale button pair.
        /// </summary>
        public virtual void OnCloseTransformBarBtnClick()
        {
            // set transform bar inactive.
            SetTransformBarActive(false);
        }

        /// <summary>
        /// Marks the selected ratio and closes the menu. The base class only updates which ratio
        /// button shows as selected; applying the scale is left to callers or overrides.
        /// </summary>
        public virtual void On05XBtnClick() 
        {
            SetScaleRatioSelected(UiScaleRatio.ZERO_POINT_FIVE);
            OnCloseScaleMenuBtnClick();
        }
        /// <summary>
        /// Same flow as On05XBtnClick with UiScaleRatio.ONE, which is index 1 in scaleRatioBtns.
        /// </summary>
        public virtual void On1XBtnClick() 
        {
            SetScaleRatioSelected(UiScaleRatio.ONE);
            OnCloseScaleMenuBtnClick();
        }
        /// <summary>
        /// Same flow with UiScaleRatio.TWO, index 2.
        /// </summary>
        public virtual void On2XBtnClick() 
        {
            SetScaleRatioSelected(UiScaleRatio.TWO);
            OnCloseScaleMenuBtnClick();
        }
        /// <summary>
        /// Same flow with UiScaleRatio.FOUR, which is index 3 even though the ratio is four.
        /// </summary>
        public virtual void On4XBtnClick() 
        {
            SetScaleRatioSelected(UiScaleRatio.FOUR);
            OnCloseScaleMenuBtnClick();
        }
        /// <summary>
        /// Same flow with UiScaleRatio.EIGHT, index 4.
        /// </summary>
        public virtual void On8XBtnClick() 
        {
            SetScaleRatioSelected(UiScaleRatio.EIGHT);
            OnCloseScaleMenuBtnClick();
        }

        /// <summary>
        /// Up-sell click handlers do nothing in the base; derived views override them.
        /// </summary>
        public virtual void OnPublishBtnForUpSellClick() {}
        public virtual void OnCastToScreenBtnForUpSellClick() { }

        /// <summary>
        /// The base only swaps request for unrequest; overrides can send the actual control
        /// request.
        /// </summary>
        public virtual void OnRequestControlBtnClick() 
        {
            Debug.Log("[NORVATECStatusBarBaseView][OnRequestControlBtnClick][Enter]");

            SwitchToUnRequestControlBtn();

            Debug.Log("[NORVATECStatusBarBaseView][OnRequestControlBtnClick][Leave]");
        }
        /// <summary>
        /// Goes back to the request button through SwitchToRequestControlBtn, so the owner's
        /// permission setting and the lock-share state are checked again.
        /// </summary>
        public virtual void OnUnRequestControlBtnClick() 
        {
            Debug.Log("[NORVATECStatusBarBaseView][OnUnRequestControlBtnClick][Enter]");

            SwitchToRequestControlBtn();

            Debug.Log("[NORVATECStatusBarBaseView][OnUnRequestControlBtnClick][Leave]");
        }
        /// <summary>
        /// Lock the Transform of All ContentWindows
        /// </summary>
        public virtual void OnLockTransformBtnClick() 
        { 
            Debug.Log("[NORVATECStatusBarBaseView][OnLockTransformBtnClick][Enter]");

            Debug.Log("[NORVATECStatusBarBaseView][OnLockTransformBtnClick][Leave]");
        }
        /// <summary>
        /// Unlock the Transform of All ContentWindows
        /// </summary>
        public virtual void OnUnLockTransformBtnClick() 
        { 
            Debug.Log("[NORVATECStatusBarBaseView][OnUnLockTransformBtnClick][Enter]");

            Debug.Log("[NORVATECStatusBarBaseView][OnUnLockTransformBtnClick][Leave]");
        }

        /// <summary>
        /// Enabling only changes the buttons' enabled state, while disabling also deactivates their
        /// GameObjects. So a later call with true leaves buttons that an earlier call with false
        /// hid still inactive, and the caller must show them again. Null entries are skipped.
        /// </summary>
        public virtual void SetOwnerControlableBtnsEnable(bool inEnable)
        {
            if (null != ownerControlableBtns)
            {
                for (int i = 0; i < ownerControlableBtns.Length; i++)
                {
                    if (null != ownerControlableBtns[i])
                    {
                        Debug.Log("[NORVATECStatusBarBaseView][SetOwnerControlableBtnsEnable] Set btn : " + ownerControlableBtns[i].gameObject.name + " enable : " + inEnable.ToString());
                        ownerControlableBtns[i].SetBtnEnable(inEnable);
                        if (false == inEnable)
                        {
                            ownerControlableBtns[i].gameObject.SetActive(inEnable);
                        }
                    }
                }
            }
        }
        public virtual void ShowOwnerVisibleUis(bool inShow) {}

        /// <summary>
        /// Shows or hides the warning by scaling it to one or zero instead of deactivating it. The
        /// GameObject and its components stay active while it is invisible.
        /// </summary>
        public virtual void CanShowNumberLimitWarn(bool inShow) 
        {
            if (null == numberLimitWarningMsgGo)
            {
                return;
            }
            if (inShow)
            {
                numberLimitWarningMsgGo.transform.localScale = Vector3.one;
            }
            else
            {
                numberLimitWarningMsgGo.transform.localScale = Vector3.zero;
            }
        }

        #region Event handler.
        /// <summary>
        /// When any other window casts to a big screen, this bar goes back to the share button. The
        /// event's goId is compared with the instance ID of the parent window's GameObject, so this
        /// window's own casts are ignored. The sub menu itself is not hidden here.
        /// </summary>
        private void OnNORVATECContentWindowShareToBigScreenEvent(NORVATECContentWindowShareToBigScreenEvent inEvent)
        {
            if (null != barController &&
                null != barController.ParentUiStackObj &&
                barController.ParentUiStackObj.gameObject.GetInstanceID() != inEvent.goId)
            {
                Debug.Log("[NORVATECStatusBarBaseView][OnNORVATECContentWindowShareToBigScreenEvent] Other content window share to big screen, need to switch self to unshare status");
                SwitchToOpenCastToScreenSubMenuBtn();
            }
        }
        #endregion

        #region Inner.
        /// <summary>
        /// Sibling controller that links this view to its parent window. Many methods dereference
        /// it without a check, so it must be set in Awake or in SetRequestControlBtnEnable before
        /// they run.
        /// </summary>
        protected NORVATECStatusBarBaseController barController;
        /// <summary>
        /// Renderer of upperBarMesh, looked up once on the first colour change and reused
        /// afterwards.
        /// </summary>
        private Renderer upperBarRenderer;

        /// <summary>
        /// The pair flips only when both buttons are assigned. In a personal room publishBtn is
        /// hidden again, so neither button shows. The lock publish button is always hidden, whether
        /// or not the pair flipped.
        /// </summary>
        public virtual void SwitchToPublishBtn()
        {
            Debug.Log("[NORVATECStatusBarBaseView][SwitchToPublishBtn]");

            if (null != publishBtn && null != unPublishBtn)
            {
                unPublishBtn.gameObject.SetActive(false);
                publishBtn.gameObject.SetActive(true);
                if (VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.isPersonal)
                {
                    publishBtn.gameObject.SetActive(false);
                }
            }
            if (null != publishBtnLock)
            {
                publishBtnLock.gameObject.SetActive(false);
                Debug.Log("[NORVATECStatusBarBaseView][SwitchToPublishBtnLock] Set publishBtnLock to inactive");
            }
        }

        /// <summary>
        /// Mirror of SwitchToPublishBtn: shows unPublishBtn, except in personal rooms where both
        /// stay hidden, and always hides publishBtnLock.
        /// </summary>
        public virtual void SwitchToUnPublishBtn()
        {
            Debug.Log("[NORVATECStatusBarBaseView][SwitchToUnPublishBtn]");

            if (null != publishBtn && null != unPublishBtn)
            {
                publishBtn.gameObject.SetActive(false);
                unPublishBtn.gameObject.SetActive(true);
                if (VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.isPersonal)
                {
                    unPublishBtn.gameObject.SetActive(false);
                }
            }
            if (null != publishBtnLock)
            {
                publishBtnLock.gameObject.SetActive(false);
                Debug.Log("[NORVATECStatusBarBaseView][SwitchToPublishBtnLock] Set publishBtnLock to inactive");
            }
        }

        /// <summary>
        /// Sets only the unpublish button; publishBtn is left untouched.
        /// </summary>
        public virtual void ShowUnPublishBtn(bool inShow)
        {
            if (null != unPublishBtn)
            {
                unPublishBtn.gameObject.SetActive(inShow);
            }
        }

        /// <summary>
        /// Shows or hides the open-scale button alone. It does nothing once SetOpenTransformBarBtn
        /// has cleared that field.
        /// </summary>
        public virtual void ShowOpenScaleBtn(bool inShow)
        {
            Debug.Log("[NORVATECStatusBarBaseView][ShowOpenScaleBtn][Enter] inShow : " + inShow.ToString());
            if (null != openScaleMenuBtn)
            {
                openScaleMenuBtn.gameObject.SetActive(inShow);
            }
            Debug.Log("[NORVATECStatusBarBaseView][ShowOpenScaleBtn][Leave]");
        }

        /// <summary>
        /// Sets share, unshare and the lock cast button to the same state, unlike the Switch
        /// methods, which keep one of them showing. Only the share button is forced hidden in
        /// personal rooms.
        /// </summary>
        public virtual void ShowCastToBigScreenBtn(bool inShow)
        {
            Debug.Log("[NORVATECStatusBarBaseView][ShowCastToBigScreenBtn][Enter] inShow : " + inShow.ToString());
            if (null != shareBtn)
            {
                shareBtn.gameObject.SetActive(inShow);
                if (VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.isPersonal)
                {
                    shareBtn.gameObject.SetActive(false);
                }
            }
            if (null != unShareBtn)
            {
                unShareBtn.gameObject.SetActive(inShow);
            }
            if (null != castToScreenBtnLock)
            {
                castToScreenBtnLock.gameObject.SetActive(inShow);
            }
            Debug.Log("[NORVATECStatusBarBaseView][ShowCastToBigScreenBtn][Leave]");
        }

        /// <summary>
        /// Hides both normal publish buttons (only when both are assigned) and shows the lock
        /// version, which personal rooms hide again.
        /// </summary>
        public virtual void SwitchToPublishBtnLock()
        {
            Debug.Log("[NORVATECStatusBarBaseView][SwitchToPublishBtnLock][Enter]");
            
            if(null != publishBtn && null != unPublishBtn)
            {
                publishBtn.gameObject.SetActive(false);
                unPublishBtn.gameObject.SetActive(false);
            }

            if(null != publishBtnLock)
            {
                // reset publish Btn
                publishBtnLock.gameObject.SetActive(true);
                Debug.Log("[NORVATECStatusBarBaseView][SwitchToPublishBtnLock] Set publishBtnLock to active");
                if (VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.isPersonal)
                {
                    publishBtnLock.gameObject.SetActive(false);
                    Debug.Log("[NORVATECStatusBarBaseView][SwitchToPublishBtnLock] Set publishBtnLock to inactive");
                }
            }
            Debug.Log("[NORVATECStatusBarBaseView][SwitchToPublishBtnLock][Leave]");

        }


        /// <summary>
        /// Only the share button shows, and not in personal rooms. Both the unshare button and the
        /// lock cast button are hidden.
        /// </summary>
        public virtual void SwitchToOpenCastToScreenSubMenuBtn()
        {
            Debug.Log("[NORVATECStatusBarBaseView][SwitchToOpenCastToScreenSubMenuBtn][Enter]");

            if (null != shareBtn)
            {
                shareBtn.gameObject.SetActive(true);
                if (VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.isPersonal)
                {
                    shareBtn.gameObject.SetActive(false);
                }
            }
            if (null != unShareBtn)
            {
                unShareBtn.gameObject.SetActive(false);
            }
            if (null != castToScreenBtnLock)
            {
                castToScreenBtnLock.gameObject.SetActive(false);
            }

            Debug.Log("[NORVATECStatusBarBaseView][SwitchToOpenCastToScreenSubMenuBtn][Leave]");
        }

        /// <summary>
        /// Only the unshare button shows, and not in personal rooms. Both the share button and the
        /// lock cast button are hidden.
        /// </summary>
        public virtual void SwitchToCloseCastToScreenSubMenuBtn()
        {
            Debug.Log("[NORVATECStatusBarBaseView][SwitchToCloseCastToScreenSubMenuBtn][Enter]");

            if (null != shareBtn)
            {
                shareBtn.gameObject.SetActive(false);
            }
            if (null != unShareBtn)
            {
                unShareBtn.gameObject.SetActive(true);
                if (VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.isPersonal)
                {
                    unShareBtn.gameObject.SetActive(false);
                }
            }
            if (null != castToScreenBtnLock)
            {
                castToScreenBtnLock.gameObject.SetActive(false);
            }

            Debug.Log("[NORVATECStatusBarBaseView][SwitchToCloseCastToScreenSubMenuBtn][Leave]");
        }

        /// <summary>
        /// Only the lock cast button shows, and not in personal rooms. Both share buttons are
        /// hidden.
        /// </summary>
        public virtual void SwitchToOpenCastToScreenSubMenuLock()
        {
            Debug.Log("[NORVATECStatusBarBaseView][SwitchToOpenCastToScreenSubMenuLock][Enter]");

            if (null != shareBtn)
            {
                shareBtn.gameObject.SetActive(false);
            }
            if (null != unShareBtn)
            {
                unShareBtn.gameObject.SetActive(false);
            }
            if (null != castToScreenBtnLock)
            {
                castToScreenBtnLock.gameObject.SetActive(true);
                if (VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.isPersonal)
                {
                    castToScreenBtnLock.gameObject.SetActive(false);
                }
            }

            Debug.Log("[NORVATECStatusBarBaseView][SwitchToOpenCastToScreenSubMenuLock][Leave]");
        }

        /// <summary>
        /// Shows the open-scale button and hides the close one. Each is skipped when null,
        /// including after SetOpenTransformBarBtn has cleared openScaleMenuBtn.
        /// </summary>
        public virtual void SwitchToOpenScaleMenuBtn()
        {
            if (null != closeScaleMenuBtn)
            {
                closeScaleMenuBtn.gameObject.SetActive(false);
            }
            if (null != openScaleMenuBtn)
            {
                openScaleMenuBtn.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Reverse of SwitchToOpenScaleMenuBtn: hides the open-scale button and shows the close
        /// one.
        /// </summary>
        public virtual void SwitchToCloseScaleMenuBtn()
        {
            if (null != openScaleMenuBtn)
            {
                openScaleMenuBtn.gameObject.SetActive(false);
            }
            if (null != closeScaleMenuBtn)
            {
                closeScaleMenuBtn.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Hides only the request button; unRequestControlBtn keeps its current state.
        /// </summary>
        public virtual void DeactiveRequestControlBtn()
        {
            Debug.Log("[NORVATECStatusBarBaseView][DeactiveRequestControlBtn][Enter]");
            if(null != requestControlBtn)
            {
                requestControlBtn.gameObject.SetActive(false);
            }

            Debug.Log("[NORVATECStatusBarBaseView][DeactiveRequestControlBtn][Leave]");
        }
        /// <summary>
        /// Checks whether the window owner allows permission requests. The default is true when
        /// there is no published data, no owner ID or no online user with that ID. If the owner
        /// forbids requests, the request button is hidden and the method returns with the unrequest
        /// button untouched. Otherwise the request button shows, enabled only when share is not
        /// locked, and the unrequest button hides.
        /// </summary>
        public virtual void SwitchToRequestControlBtn()
        {
            Debug.Log("[NORVATECStatusBarBaseView][SwitchToRequestControlBtn][Enter]");

            bool tempOwnerAllowPermissionControl = true;
            if (barController.ParentUiStackObj.MyPublishedContentWindowData != null &&
                !string.IsNullOrEmpty(barController.ParentUiStackObj.MyPublishedContentWindowData.ownerId))
            {
                User tempOwner = VRMeetingDataManager.instance.UsersData.GetOnlineUser(barController.ParentUiStackObj.MyPublishedContentWindowData.ownerId);
                if (null != tempOwner)
                {
                    tempOwnerAllowPermissionControl = tempOwner.AllowPermissionRequest;
                }
            }
            if (!tempOwnerAllowPermissionControl)
            {
                DeactiveRequestControlBtn();
                Debug.Log("[NORVATECStatusBarBaseView][SwitchToRequestControlBtn][Leave] tempOwnerAllowPermissionControl : " + tempOwnerAllowPermissionControl.ToString());
                return;
            }

            if (null != requestControlBtn)
            {
                requestControlBtn.gameObject.SetActive(true);
                // Lock-share wins over showing: with IsLockShare true, the button is visible but
                // disabled.
                requestControlBtn.SetBtnEnable(!barController.IsLockShare);
                Debug.Log("[NORVATECStatusBarBaseView][SwitchToRequestControlBtn] requestControlBtn : " + requestControlBtn.gameObject.activeSelf.ToString());
            }
            if (null != unRequestControlBtn)
            {
                unRequestControlBtn.gameObject.SetActive(false);
                Debug.Log("[NORVATECStatusBarBaseView][SwitchToRequestControlBtn] unRequestControlBtn : " + unRequestControlBtn.gameObject.activeSelf.ToString());
            }

            Debug.Log("[NORVATECStatusBarBaseView][SwitchToRequestControlBtn][Leave]");
        }

        /// <summary>
        /// Shows the unrequest button without checking the owner permission, which only
        /// SwitchToRequestControlBtn does.
        /// </summary>
        public virtual void SwitchToUnRequestControlBtn()
        {
            Debug.Log("[NORVATECStatusBarBaseView][SwitchToUnRequestControlBtn][Enter]");

            if (null != requestControlBtn)
            {
                requestControlBtn.gameObject.SetActive(false);
            }
            if (null != unRequestControlBtn)
            {
                unRequestControlBtn.gameObject.SetActive(true);
            }

            Debug.Log("[NORVATECStatusBarBaseView][SwitchToUnRequestControlBtn][Leave]");
        }

        /// <summary>
        /// Forwards to the mirror view when it is assigned, otherwise does nothing.
        /// </summary>
        public virtual void SwitchToOpenMirrowWindowBtn()
        {
            Debug.Log("[NORVATECStatusBarBaseView][SwitchToOpenMirrowWindowBtn][Enter]");
            if (null != mirrorBtnsView)
            {
                mirrorBtnsView.SwitchToOpenMirrorWindowBtn();
            }
            Debug.Log("[NORVATECStatusBarBaseView][SwitchToOpenMirrowWindowBtn][Leave]");
        }
        /// <summary>
        /// Forwards to the mirror view when it is assigned, otherwise does nothing.
        /// </summary>
        public virtual void SwitchToCloseMirrowWindowBtn()
        {
            Debug.Log("[NORVATECStatusBarBaseView][SwitchToCloseMirrowWindowBtn][Enter]");
            if (null != mirrorBtnsView)
            {
                mirrorBtnsView.SwitchToCloseMirrorWindowBtn();
            }
            Debug.Log("[NORVATECStatusBarBaseView][SwitchToCloseMirrowWindowBtn][Leave]");
        }

        /// <summary>
        /// Shows the lock button and hides the unlock button, only when both are assigned.
        /// </summary>
        public virtual void SwitchToLockTransformBtn()
        {
            Debug.Log("[NORVATECStatusBarBaseView][SwitchToLockTransformBtn][Enter]");

            if (null != lockTransformBtn && null != unlockTransformBtn)
            {
                lockTransformBtn.gameObject.SetActive(true);
                unlockTransformBtn.gameObject.SetActive(false);
            }

            Debug.Log("[NORVATECStatusBarBaseView][SwitchToLockTransformBtn][Leave]");
        }
        /// <summary>
        /// Shows the unlock button and hides the lock button, only when both are assigned.
        /// </summary>
        public virtual void SwitchToUnlockTransformBtn()
        {
            Debug.Log("[NORVATECStatusBarBaseView][SwitchToUnlockTransformBtn][Enter]");

            if (null != lockTransformBtn && null != unlockTransformBtn)
            {
                unlockTransformBtn.gameObject.SetActive(true);
                lockTransformBtn.gameObject.SetActive(false);
            }
            Debug.Log("[NORVATECStatusBarBaseView][SwitchToUnlockTransformBtn][Leave]");
        }

        /// <summary>
        /// Changes only the share button's enabled state, not whether it is visible.
        /// </summary>
        public virtual void SetShareBtnEnable(bool inEnable)
        {
            Debug.Log("[NORVATECStatusBarBaseView][SetShareBtnEnable] inEnable : " + inEnable.ToString());
            if (null != shareBtn)
            {
                shareBtn.SetBtnEnable(inEnable);
                Debug.Log("[NORVATECStatusBarBaseView][SetShareBtnEnable] change shareBtn");
            }
        }

        /// <summary>
        /// Changes only the lock button's enabled state; the unlock button is not touched.
        /// </summary>
        public virtual void SetLockTransformBtnEnable(bool inEnable)
        {
            Debug.Log("[NORVATECStatusBarBaseView][SetLockTransformBtnEnable] inEnable : " + inEnable.ToString());
            if (null != lockTransformBtn)
            {
                lockTransformBtn.SetBtnEnable(inEnable);
            }
        }

        /// <summary>
        /// The enum value cast to int is the array index, so the enum order must match both arrays.
        /// Example: TWO is 2, so scaleRatioBtns[2] hides and scaleRatioSelecteds[2] shows, while
        /// every other index shows its normal button. A pair with a null entry is left unchanged,
        /// and the loop runs over scaleRatioBtns, so scaleRatioSelecteds needs at least as many
        /// entries.
        /// </summary>
        public virtual void SetScaleRatioSelected(UiScaleRatio inScale)
        {
            Debug.Log("[NORVATECStatusBarBaseView][SetScaleRatioSelected] inScale : " + inScale.ToString());
            for (int i = 0; i < scaleRatioBtns.Length; i++)
            {
                if (i == (int)inScale)
                {
                    if (null != scaleRatioBtns[i] && null != scaleRatioSelecteds[i])
                    {
                        scaleRatioBtns[i].SetActive(false);
                        scaleRatioSelecteds[i].SetActive(true);
                    }
                }
                else
                {
                    if (null != scaleRatioBtns[i] && null != scaleRatioSelecteds[i])
                    {
                        scaleRatioBtns[i].SetActive(true);
                        scaleRatioSelecteds[i].SetActive(false);
                    }
                }
            }
        }

        /// <summary>
        /// Shows or hides the flat button; it is skipped when not assigned.
        /// </summary>
        public virtual void ShowFlatBtn(bool inShow)
        {
            Debug.Log("[NORVATECStatusBarBaseView][ShowFlatBtn][Enter] inShow : " + inShow.ToString());
            setFlatBtn?.gameObject.SetActive(inShow);
            Debug.Log("[NORVATECStatusBarBaseView][ShowFlatBtn][Leave]");
        }
        /// <summary>
        /// Shows or hides only the lock button, without keeping the unlock button paired.
        /// </summary>
        public virtual void ShowLockTransformBtn(bool inShow)
        {
            Debug.Log("[NORVATECStatusBarBaseView][ShowLockTransformBtn][Enter] inShow : " + inShow.ToString());
            if (null != lockTransformBtn)
            {
                lockTransformBtn.gameObject.SetActive(inShow);
            }
            Debug.Log("[NORVATECStatusBarBaseView][ShowLockTransformBtn][Leave]");
        }

        /// <summary>
        /// Shows or hides only the unlock button, without keeping the lock button paired.
        /// </summary>
        public virtual void ShowUnlockTransformBtn(bool inShow)
        {
            Debug.Log("[NORVATECStatusBarBaseView][ShowUnlockTransformBtn][Enter] inShow : " + inShow.ToString());
            if (null != unlockTransformBtn)
            {
                unlockTransformBtn.gameObject.SetActive(inShow);
            }
            Debug.Log("[NORVATECStatusBarBaseView][ShowUnlockTransformBtn][Leave]");
        }

        /// <summary>
        /// The raw name without the localized format, or empty while the window is private.
        /// </summary>
        public string OwnerNameStr
        {
            get { return ownerNameStr; }
        }

        /// <summary>
        /// An empty name does not show the background but does not hide it either. The public-hint
        /// string is a format: when it contains {0}, the name is put into it, otherwise the raw
        /// name is used. Example: a format "{0} (public)" with the name "Host" gives "Host
        /// (public)". The label is deactivated and reactivated around the text change, and the raw
        /// name is stored for later language changes.
        /// </summary>
        public virtual void SetOwnerName(string inStr)
        {
            Debug.Log("[NORVATECStatusBarBaseView][SetOwnerName][Enter]");
            if (null != ownerNameBg && !string.IsNullOrEmpty(inStr))
            {
                ownerNameBg.SetActive(true);
            }
            if (null != ownerName)
            {
                ownerName.gameObject.SetActive(false);
                string tempStr = LanguageManager.Instance.GetTextValue("STRING_ContentWindow_Label_Public_Hint");
                if (!string.IsNullOrEmpty(tempStr) && tempStr.Contains("{0}"))
                {
                    ownerName.text = string.Format(tempStr, inStr);
                }
                else
                {
                    ownerName.text = inStr;
                }
                ownerNameStr = inStr;
                ownerName.gameObject.SetActive(true);
            }

            Debug.Log("[NORVATECStatusBarBaseView][SetOwnerName][Leave]");
        }
        
        /// <summary>
        /// The lookup falls back to the key itself when the result is empty, so the label text is
        /// never empty and the background is always shown when assigned. Not virtual, because Awake
        /// and the language handler rely on it.
        /// </summary>
        public void SetOwnerToPrivate()
        {
            Debug.Log("[NORVATECStatusBarBaseView][SetOwnerToPrivate][Enter]");
            ownerNameStr = "";
            string tempStr = LanguageManager.Instance.GetTextValue("STRING_ContentWindow_Label_Private_Only_Hint");
            if (string.IsNullOrEmpty(tempStr))
            {
                tempStr = "STRING_ContentWindow_Label_Private_Only_Hint";
            }
            if (null != ownerNameBg && !string.IsNullOrEmpty(tempStr))
            {
                ownerNameBg.SetActive(true);
            }
            if (null != ownerName)
            {
                ownerName.gameObject.SetActive(false);
                ownerName.text = tempStr;
                ownerName.gameObject.SetActive(true);
            }

            Debug.Log("[NORVATECStatusBarBaseView][SetOwnerToPrivate][Leave]");
        }

        /// <summary>
        /// Turns the text component off and on again without changing its text, the same toggle
        /// SetTitleText applies around its update.
        /// </summary>
        public virtual void ReEnableOwnerName()
        {
            if (null != ownerName)
            {
                ownerName.enabled = false;
                ownerName.enabled = true;
            }
        }

        /// <summary>
        /// The text is changed while the component is disabled, then the component is re-enabled.
        /// </summary>
        public virtual void SetTitleText(string inStr) 
        {
            if (null != titleText)
            {
                titleText.enabled = false;
                titleText.text = inStr;
                titleText.enabled = true;
            }
        }

        public virtual void SetPresentBtnEnable(bool bEnable)
        {

        }

        /// <summary>
        /// Same off-and-on toggle as ReEnableOwnerName, applied to the title.
        /// </summary>
        public virtual void ReEnableTitleText()
        {
            if (null != titleText)
            {
                titleText.enabled = false;
                titleText.enabled = true;
            }
        }

        /// <summary>
        /// Acts on controlBarRootGo only, the root described by its field comment; the controlBars
        /// array is left alone.
        /// </summary>
        public virtual void SetControlBarShow(bool inShow)
        {
            if (null != controlBarRootGo)
            {
                controlBarRootGo.SetActive(inShow);
            }
        }

        /// <summary>
        /// Forwards to the sub menu without a null check, so castToScreenSubMenu must be assigned.
        /// </summary>
        public void SetCastToScreenBtnToNormal(int inScreenIndex)
        {
            castToScreenSubMenu.SetCastToScreenBtnToNormal(inScreenIndex);
        }

        /// <summary>
        /// Forwards to the sub menu without a null check; used by OnOpenCastToBigScreenSubMenuClick
        /// for each screen.
        /// </summary>
        public void SetCastToScreenBtnEnable(int inScreenIndex, bool inEnable)
        {
            castToScreenSubMenu.SetCastToScreenBtnEnable(inScreenIndex, inEnable);
        }

        /// <summary>
        /// The renderer is looked up once and cached. The colour goes into the _BarColor property
        /// of the first material. Renderer.materials returns instances that belong to this
        /// renderer, so other bars sharing the material keep their colour.
        /// </summary>
        public virtual void ChangeBgToPublishedStyle()
        {
            if (null == upperBarMesh)
            {
                Debug.Log("[NORVATECStatusBarBaseView][ChangeBgToPublishedStyle] upperBarMesh is null");
                return;
            }
            if (null == upperBarRenderer)
            {
                upperBarRenderer = upperBarMesh.GetComponent<Renderer>();
            }
            if (null == upperBarRenderer)
            {
                Debug.LogError("[NORVATECUiStackObjView][ChangeBgToPublishedStyle] upperBarRenderer is null and unable to find it");
                return;
            }
            if (null != upperBarRenderer && upperBarRenderer.materials.Length > 0 && null != upperBarRenderer.materials[0])
            {
                upperBarRenderer.materials[0].SetColor("_BarColor", publishedBgColor);
            }
        }

        /// <summary>
        /// Same lookup and caching as ChangeBgToPublishedStyle, setting the private colour instead.
        /// </summary>
        public virtual void ChangeBgToPrivateStyle()
        {
            if (null == upperBarMesh)
            {
                Debug.Log("[NORVATECStatusBarBaseView][ChangeBgToPrivateStyle] upperBarMesh is null");
                return;
            }
            if (null == upperBarRenderer)
            {
                upperBarRenderer = upperBarMesh.GetComponent<Renderer>();
            }
            if (null == upperBarRenderer)
            {
                Debug.LogError("[NORVATECUiStackObjView][ChangeBgToPrivateStyle] upperBarRenderer is null and unable to find it");
                return;
            }
            if (null != upperBarRenderer && upperBarRenderer.materials.Length > 0 && null != upperBarRenderer.materials[0])
            {
                upperBarRenderer.materials[0].SetColor("_BarColor", privateBgColor);
            }
        }

        /// <summary>
        /// The group name must match a colour group configured on the style changer; nothing
        /// happens when the changer is not assigned.
        /// </summary>
        public void ChangeBtnToPublishedStyle()
        {
            if (null != btnStyleChanger)
            {
                btnStyleChanger.SwitchColorGroup("BtnPublishedBg");
            }
        }

        /// <summary>
        /// Switches the same style changer to the private button colour group.
        /// </summary>
        public void ChangeBtnToPrivateStyle()
        {
            if (null != btnStyleChanger)
            {
                btnStyleChanger.SwitchColorGroup("BtnPrivateBg");
            }
        }

        /// <summary>
        /// A request to enable is turned into disable when there are no big screens, while a
        /// disable always passes. Example: with 0 screens, SetCastRootBtnEnable(true) leaves the
        /// button disabled; with 2 screens it becomes enabled.
        /// </summary>
        public virtual void SetCastRootBtnEnable(bool inEnable)
        {
            Debug.Log("[NORVATECStatusBarBaseView][SetCastRootBtnEnable] inEnable : " + inEnable.ToString());

            if (null == castToScreenRootBtn)
            {
                Debug.LogError("[NORVATECStatusBarBaseView][SetCastRootBtnEnable] castToScreenRootBtn is null");
                return;
            }

            if (inEnable && VRMeetingNORVATECBigScreenManager.instance.GetBigScreenNumber() <= 0)
            {
                Debug.LogError("[NORVATECStatusBarBaseView][SetCastRootBtnEnable] Big screen number is smaller than 0, disable share to big screen btn");
                castToScreenRootBtn.SetBtnEnable(false);
                return;
            }
            castToScreenRootBtn.SetBtnEnable(inEnable);
        }

        /// <summary>
        /// Changes only the enabled state of publishBtn; visibility is handled by the Switch
        /// methods.
        /// </summary>
        public virtual void SetPublishBtnEnable(bool inEnable)
        {
            if(null != publishBtn)
            {
                publishBtn.SetBtnEnable(inEnable);
                Debug.Log("[NORVATECStatusBarBaseView][SetPublishBtnEnable] inEnable : " + inEnable.ToString() + ", gameObject : " + base.gameObject.GetInstanceID().ToString());
            }
        }

        /// <summary>
        /// Changes only the enabled state of unPublishBtn. A disabled unpublish button shows the
        /// number-limit hint set in SetupL10nHintTexts.
        /// </summary>
        public virtual void SetUnPublishBtnEnable(bool inEnable)
        {
            if(null != unPublishBtn)
            {
                unPublishBtn.SetBtnEnable(inEnable);
                Debug.Log("[NORVATECStatusBarBaseView][SetUnPublishBtnEnable] inEnable : " + inEnable.ToString() + ", gameObject : " + base.gameObject.GetInstanceID().ToString());
            }
        }

        /// <summary>
        /// Applied only while the button is active in the hierarchy; a hidden button or one under
        /// an inactive parent keeps its old state. After SetOpenTransformBarBtn clears the field,
        /// this does nothing.
        /// </summary>
        public virtual void SetOpenScaleMenuBtnEnable(bool inEnable)
        {
            if (null != openScaleMenuBtn && 
                openScaleMenuBtn.gameObject.activeInHierarchy)
            {
                Debug.Log("[NORVATECStatusBarBaseView][SetOpenScaleMenuBtnEnable] inEnable : " + inEnable.ToString() + ", gameObject : " + base.gameObject.GetInstanceID().ToString());
                openScaleMenuBtn.SetBtnEnable(inEnable);
            }
        }
        /// <summary>
        /// Changes the close-scale button's enabled state whether or not the button is visible.
        /// </summary>
        public virtual void SetCloseScaleMenuBtnEnable(bool inEnable) 
        {
            if (null != closeScaleMenuBtn)
            {
                closeScaleMenuBtn.SetBtnEnable(inEnable);
            }
        }

        /// <summary>
        /// Unlike the scale version, this checks activeSelf, so the button's own active flag
        /// decides and its parents' state does not.
        /// </summary>
        public virtual void SetOpenTransformBarBtnEnable(bool inEnable)
        {
            if (null != openTransformBarBtn && 
                openTransformBarBtn.gameObject.activeSelf)
            {
                Debug.Log("[NORVATECStatusBarBaseView][SetOpenTransformBarBtnEnable] inEnable : " + inEnable.ToString() + ", gameObject : " + base.gameObject.GetInstanceID().ToString());
                openTransformBarBtn.SetBtnEnable(inEnable);
            }
        }

        /// <summary>
        /// Swaps the normal publish and share buttons for the up-sell ones and enables them;
        /// personal rooms hide the up-sell ones again. unShareBtn, publishBtnLock and
        /// castToScreenBtnLock are the ones it does not set; they keep whatever state they had.
        /// </summary>
        public virtual void ShowUpSellBtns()
        {
            Debug.Log("[NORVATECStatusBarBaseView][ShowUpSellBtns][Enter]");
            if (null != publishBtnForUpSell)
            {
                publishBtnForUpSell.gameObject.SetActive(true);
                publishBtnForUpSell.SetBtnEnable(true);
                if (VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.isPersonal)
                {
                    publishBtnForUpSell.gameObject.SetActive(false);
                }
            }
            if (null != publishBtn)
            {
                publishBtn.gameObject.SetActive(false);
            }
            if (null != unPublishBtn)
            {
                unPublishBtn.gameObject.SetActive(false);
            }
            if (null != castToScreenBtnForUpSell)
            {
                castToScreenBtnForUpSell.gameObject.SetActive(true);
                castToScreenBtnForUpSell.SetBtnEnable(true);
                if (VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.isPersonal)
                {
                    castToScreenBtnForUpSell.gameObject.SetActive(false);
                }
            }
            if (null != shareBtn)
            {
                shareBtn.gameObject.SetActive(false);
            }
            if (null != unShareBtn)
            {
                unShareBtn.gameObject.SetActive(false);
            }
            Debug.Log("[NORVATECStatusBarBaseView][ShowUpSellBtns][Leave]");
        }

        /// <summary>
        /// The controller is looked up here as well, so the lock check works even when
        /// barController is still null. Lock-share overrides a true value for the request button
        /// only; the unrequest button always takes inEnable as given.
        /// </summary>
        public virtual void SetRequestControlBtnEnable(bool inEnable)
        {
            if (null != requestControlBtn)
            {
                requestControlBtn.SetBtnEnable(inEnable);
                if (null == barController)
                {
                    barController = GetComponent<NORVATECStatusBarBaseController>();
                }
                if (null != barController && barController.IsLockShare)
                {
                    requestControlBtn.SetBtnEnable(false);
                }
            }
            if (null != unRequestControlBtn)
            {
                unRequestControlBtn.SetBtnEnable(inEnable);
            }
        }

        // Should in inherit class.
        public virtual void SwitchToRequesterBar()
        {
            // Shows the requester bar, refreshes the hints, hides every control bar and enables
            // the request buttons. For a window published by the room creator,
            // ShowRequestControlBarByPermanentStatus may then hide the requester bar, title and
            // owner background again. MyPublishedContentWindowData must be non-null here.
            Debug.Log("[NORVATECUiStackObjView][SwitchToRequesterBar][Enter]");
            if (null != barForRequester && null != controlBars)
            {
                barForRequester.SetActive(true);

                SetupL10nHintTexts();

                for (int i = 0; i < controlBars.Length; i++)
                {
                    controlBars[i]?.SetActive(false);
                }

                SetRequestControlBtnEnable(true);
            }
            else
			{
                Debug.LogError("[NORVATECUiStackObjView][SwitchToRequesterBar] barForRequester or controlBars is missing");
			}

            if (barController.ParentUiStackObj.MyPublishedContentWindowData.isPublishedByRoomCreator)
			{
                ShowRequestControlBarByPermanentStatus();
            }
            
            Debug.Log("[NORVATECUiStackObjView][SwitchToRequesterBar][Leave]");
        }
        // Should in inherit class.
        public virtual void SwitchToControlBar()
        {
            // Reverse of SwitchToRequesterBar for the two bars. Title and owner background hidden
            // by ShowRequestControlBarByPermanentStatus are not shown again here.
            Debug.Log("[NORVATECUiStackObjView][SwitchToControlBar][Enter]");
            if (null != barForRequester && null != controlBars)
            {
                barForRequester.SetActive(false);
                for (int i = 0; i < controlBars.Length; i++)
                {
                    controlBars[i]?.SetActive(true);
                }
            }
            else
			{
                Debug.LogError("[NORVATECUiStackObjView][SwitchToControlBar] barForRequester or controlBars is missing");
            }
            Debug.Log("[NORVATECUiStackObjView][SwitchToControlBar][Leave]");

        }

        /// <summary>
        /// In non-VR mode the button always hides, whatever the caller asked. SetActive runs only
        /// when the state actually changes. barController and its parent must exist, since the
        /// first log line reads them.
        /// </summary>
        public void ShowOpenTutorialCardBtn(bool inShow)
        {
            Debug.Log("[NORVATECUiStackObjView][ShowOpenTutorialCardBtn][Enter] inShow : " + inShow.ToString() + ", go : " + barController.ParentUiStackObj.gameObject.name + ", id : " + barController.ParentUiStackObj.gameObject.GetInstanceID().ToString());

            if (VRSystem.instance.IsNonVRMode)
            {
                Debug.Log("[NORVATECUiStackObjView][ShowOpenTutorialCardBtn] It's viewer mode, no need to show this button");
                inShow = false;
            }

            if (null != openTutorialCardBtnGo && openTutorialCardBtnGo.activeSelf != inShow)
            {
                openTutorialCardBtnGo.SetActive(inShow);
            }

            Debug.Log("[NORVATECUiStackObjView][ShowOpenTutorialCardBtn][Leave]");
        }

        /// <summary>
        /// Runs from Start, on language change and in SwitchToRequesterBar. The open and close cast
        /// hints and the up-sell cast hint share one key, and so do the open and close scale hints.
        /// The mirror view refreshes its own hints.
        /// </summary>
        protected virtual void SetupL10nHintTexts()
        {
            Debug.Log("[NORVATECStatusBarBaseView][SetupL10nHintTexts][Enter]");

            if (null != openCastBtnHintText)
            {
                openCastBtnHintText.text = LanguageManager.Instance.GetTextValue("STRING_ContentWindow_OpenCastBigScreenMenuBtn_HintText");
            }
            if (null != closeCastBtnHintText)
            {
                closeCastBtnHintText.text = LanguageManager.Instance.GetTextValue("STRING_ContentWindow_OpenCastBigScreenMenuBtn_HintText");
            }
            if (null != openCastBtnUpSellHintText)
            {
                openCastBtnUpSellHintText.text = LanguageManager.Instance.GetTextValue("STRING_ContentWindow_OpenCastBigScreenMenuBtn_HintText");
            }
            if (null != publishBtnHintText)
            {
                publishBtnHintText.text = LanguageManager.Instance.GetTextValue("STRING_ContentWindow_PublishBtn_HintText");
            }
            if (null != unPublishBtnHintText)
            {
                unPublishBtnHintText.text = LanguageManager.Instance.GetTextValue("STRING_ContentWindow_UnPublishBtn_HintText");
            }
            if (null != publishBtnUpSellHintText)
            {
                publishBtnUpSellHintText.text = LanguageManager.Instance.GetTextValue("STRING_ContentWindow_PublishBtn_HintText");
            }
            if (null != openScaleMenuBtnHintText)
            {
                openScaleMenuBtnHintText.text = LanguageManager.Instance.GetTextValue("STRING_ContentWindow_OpenScaleMenuBtn_HintText");
            }
            if (null != closeScaleMenuBtnHintText)
            {
                closeScaleMenuBtnHintText.text = LanguageManager.Instance.GetTextValue("STRING_ContentWindow_OpenScaleMenuBtn_HintText");
            }
            if (null != openTransformBarBtnHintText)
            {
                openTransformBarBtnHintText.text = LanguageManager.Instance.GetTextValue("STRING_ContentWindow_OpenTransformBarBtn_HintText");
            }
            if (null != closeBtnHintText)
            {
                closeBtnHintText.text = LanguageManager.Instance.GetTextValue("STRING_ContentWindow_CloseBtn_HintText");
            }
            if (null != unPublishBtn)
            {
                // This text is the hint the unpublish button shows while disabled, which ties a
                // disabled unpublish button to the sharing-number limit.
                string tempNumberLimitHintWhenDisabled = LanguageManager.Instance.GetTextValue("STRING_ContentWin_NumberLimit_Warning_Msg");
                unPublishBtn.SetHintTextWhenDisabled(tempNumberLimitHintWhenDisabled);
            }
            if (null != requestControlBtnHintText)
            {
                requestControlBtnHintText.text = LanguageManager.Instance.GetTextValue("STRING_ContentWindow_RequestControlBtn_HintText");
            }
            if (null != unRequestControlBtnHintText)
            {
                unRequestControlBtnHintText.text = LanguageManager.Instance.GetTextValue("STRING_ContentWindow_UnRequestControlBtn_HintText");
            }
            if (null != openTutorialCardBtnHintText)
            {
                openTutorialCardBtnHintText.text = LanguageManager.Instance.GetTextValue("STRING_SettingsMenu_Help_TutorialsAndGuides_FirstTimeTutorialCards");
            }
            if (null != mirrorBtnsView)
            {
                mirrorBtnsView.SetupL10nHintTexts();
            }

            if (null != lockTransformHintText)
            {
                lockTransformHintText.text = LanguageManager.Instance.GetTextValue("STRING_ContentWindow_LockTransformBtn_HintText");
            }
            if (null != unlockTransformHintText)
            {
                unlockTransformHintText.text = LanguageManager.Instance.GetTextValue("STRING_ContentWindow_UnlockTransformBtn_HintText");
            }
            Debug.Log("[NORVATECStatusBarBaseView][SetupL10nHintTexts][Leave]");
        }

        /// <summary>
        /// Locking disables both request buttons. An unlock event changes nothing here; the buttons
        /// come back through SetRequestControlBtnEnable or SwitchToRequestControlBtn, which read
        /// barController.IsLockShare.
        /// </summary>
        private void OnHostControlBeRequestedToLockShare(HostControlBeRequestedToLockShareEvent inEvent)
        {
            Debug.Log("[NORVATECStatusBarBaseView][OnHostControlBeRequestedToLockShare] lock : " + inEvent.isLock.ToString());
            if (inEvent.isLock)
            {
                if (null != requestControlBtn)
                {
                    requestControlBtn.SetBtnEnable(false);
                }
                if (null != unRequestControlBtn)
                {
                    unRequestControlBtn.SetBtnEnable(false);
                }
            }
        }

        public virtual void SetPageText(int inCurPage, int inTotalPage)
        { 
            
        }

        public virtual string GetPageText()
        {
            return "";
        }

        /// <summary>
        /// Free and Personal paid types lose the mirror buttons and both request-control buttons;
        /// other paid types keep them. The removal is permanent for this object.
        /// </summary>
        public virtual void SetupButtonsByPaidType()
        {
            ESyncPaidType tempUserPaidType = VRMeetingDataManager.instance.UsersData.Me.UserPaidType;
            if (ESyncPaidType.Free == tempUserPaidType ||
                ESyncPaidType.Personal == tempUserPaidType)
            {
                Debug.Log("[NORVATECStatusBarBaseView][SetupButtonsByPaidType] User paid type is " + tempUserPaidType.ToString());
                if (null != mirrorBtnsView)
                {
                    mirrorBtnsView.RemoveMirrorBtns();
                }

                RemoveRequestControlBtns();
            }
        }

        /// <summary>
        /// Destroys the buttons and clears the fields at once, so every later null-guarded method
        /// here skips them. Unity carries out Destroy at the end of the frame, and the fields are
        /// already null before that happens.
        /// </summary>
        private void RemoveRequestControlBtns()
        {
            Debug.Log("[NORVATECStatusBarBaseView][RemoveRequestControlBtns][Enter]");

            if (null != requestControlBtn)
            {
                Destroy(requestControlBtn.gameObject);
                requestControlBtn = null;
            }
            if (null != unRequestControlBtn)
            {
                Destroy(unRequestControlBtn.gameObject);
                unRequestControlBtn = null;
            }

            Debug.Log("[NORVATECStatusBarBaseView][RemoveRequestControlBtns][Leave]");
        }

        /// <summary>
        /// Returns an empty string when no title label is assigned.
        /// </summary>
        public string GetTitleText()
        {
            if (null != titleText)
            {
                return titleText.text;
            }
            else
			{
                return "";
			}
        }

        public virtual void SwitchToOpenPresentationWindowBtn()
        { 
            
        }
        public virtual void SwitchToClosePresentationWindowBtn()
        { 
            
        }

        public virtual void OnClosePresentationWindowBtnClick() 
        {
            
        }

        /// <summary>
        /// Only disables the share buttons when there are no big screens; it never re-enables them
        /// when screens exist.
        /// </summary>
        public virtual void SetOpenCastToBigScrnMenuBtnByBigScrnNum()
        {
            if (0 >= VRMeetingNORVATECBigScreenManager.instance.GetBigScreenNumber())
            {
                shareBtn?.SetBtnEnable(false);
                unShareBtn?.SetBtnEnable(false);
            }
        }

        /// <summary>
        /// Unlike SwitchToRequesterBar, this checks the published data for null first, so windows
        /// without published data ignore the event.
        /// </summary>
        private void OnVRMeetingMultiplayerUpdateMeetingRoomPermanentStatusEvent(VRMeetingMultiplayerUpdateMeetingRoomPermanentStatusEvent inEvent)
        {
            Debug.Log("[NORVATECUiStackObjView][OnVRMeetingMultiplayerUpdateMeetingRoomPermanentStatusEvent][Enter]");
            // Set Request Control Bar by PermanentStatus
            if (null != barController.ParentUiStackObj.MyPublishedContentWindowData &&
                barController.ParentUiStackObj.MyPublishedContentWindowData.isPublishedByRoomCreator)
			{
                ShowRequestControlBarByPermanentStatus();
            }

            Debug.Log("[NORVATECUiStackObjView][OnVRMeetingMultiplayerUpdateMeetingRoomPermanentStatusEvent][Leave]");
        }

        /// <summary>
        /// Decides whether the requester bar shows. It is hidden only in permanent rooms that are
        /// either personal offices or whose window type is one of the listed ones; everything else
        /// shows it. Example: in a permanent public room, type "PDF" becomes "pdf" and hides the
        /// bar, an unlisted type shows it, and any non-permanent room shows it. Title, owner
        /// background and the window's background interact button follow the same flag.
        /// </summary>
        private void ShowRequestControlBarByPermanentStatus()
        {
            Debug.Log("[NORVATECUiStackObjView][ShowRequestControlBarByPermanentStatus][Enter]");
            // Lower-casing lets the comparison ignore case, so the content type must be non-null.
            string tempWinType = barController.ParentUiStackObj.MyPublishedContentWindowData.contentType.ToLower();
            bool tempIsPermanent = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.permanentPublicWindows;
            bool tempIsPersonalOffice = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.isPersonalOffice;

            Debug.Log("[NORVATECUiStackObjView][ShowRequestControlBarByPermanentStatus] tempWinType : " + tempWinType + ", tempIsPermanent : " + tempIsPermanent.ToString() + ", tempIsPersonalOffice : " + tempIsPersonalOffice.ToString());

            bool tempActive = true;
            if (tempIsPermanent)
			{
                if (tempIsPersonalOffice)
				{
                    tempActive = false; // Personal Meeting, will not have RequestControlBar.
                }
                else
				{
                    if ("pic" == tempWinType ||
                        "webpage" == tempWinType ||
                        "ppt" == tempWinType ||
                        "mov" == tempWinType ||
                        "pdf" == tempWinType ||
                        "whiteboard" == tempWinType)
                    {
                        tempActive = false; // Public Meeting, only 3DModel and Video have RequestControlBar.
                    }
                }
            }

            Debug.Log("[NORVATECUiStackObjView][ShowRequestControlBarByPermanentStatus] tempActive : " + tempActive.ToString());

            if (null != barForRequester)
            {
                barForRequester.SetActive(tempActive);
            }
            else 
            { 
                Debug.LogError("[NORVATECUiStackObjView][ShowRequestControlBarByPermanentStatus] barForRequester is null"); 
            }

            titleText?.gameObject.SetActive(tempActive);
            ownerNameBg?.SetActive(tempActive);
            barController.ParentUiStackObj.EnableBgInteractBtn(tempActive);

            // A hidden bar also unfocuses the window and asks for its tutorial cards to be hidden,
            // so nothing keeps pointing at a window that can no longer be controlled.
            if (false == tempActive)
			{
                Debug.Log("[NORVATECUiStackObjView][ShowRequestControlBarByPermanentStatus] Need to un-focus this window, and hide the tutorial cards");
                barController.ParentUiStackObj.IsFocus = false;
                EventBus.TriggerEvent(new NORVATECHideTargetUiTutorialCardEvent(barController.ParentUiStackObj));
            }

            Debug.Log("[NORVATECUiStackObjView][ShowRequestControlBarByPermanentStatus][Leave]");
        }

        /// <summary>
        /// In non-VR mode with a transform bar, the bar shows, targets the parent window's
        /// transform, hides the title and upper bar while open and tells the controller. In any
        /// other case only the scale menu is toggled, when it is assigned.
        /// </summary>
        private void SetTransformBarActive(bool bActive)
        {
            Debug.Log("[NORVATECUiStackObjView][SetTransformBarActive][Enter] bActive: " + bActive.ToString());
            if(VRSystem.instance != null && VRSystem.instance.IsNonVRMode && transformBar != null)
            {
                Debug.Log("[NORVATECUiStackObjView][SetTransformBarActive] transformBar.SetActive " + bActive.ToString());
                transformBar.gameObject.SetActive(bActive);
                transformBar.TargetTransform = barController?.ParentUiStackObj?.transform;
                titleText?.gameObject.SetActive(!bActive);
                upperBarMesh?.SetActive(!bActive);

                barController?.SetTransformBarActive(bActive);
            }
            else if(null != scaleMenu)
            {
                scaleMenu.SetActive(bActive);
            }
            Debug.Log("[NORVATECUiStackObjView][SetTransformBarActive][Leave]");
        }

        /// <summary>
        /// Called from OnDisable. Only the gizmo is turned off; the transform bar's GameObject
        /// keeps its active state.
        /// </summary>
        private void DisableTransformBarGizmo()
        {
            Debug.Log("[NORVATECStatusBarBaseView][DisableTransformBarGizmo][Enter]");
            if(null == transformBar)
            {
                Debug.Log("[NORVATECStatusBarBaseView][DisableTransformBarGizmo] transformBar is null");
            }
            else
            {
                transformBar.SetGizmoActive(false);
            }
            Debug.Log("[NORVATECStatusBarBaseView][DisableTransformBarGizmo][Leave]");
        }

        /// <summary>
        /// In non-VR mode with a transform bar and a visible scale button, shows the transform-bar
        /// button, hides the scale button and clears openScaleMenuBtn. Every later scale-button
        /// method then skips it, and calling this again logs the null-scale-button error.
        /// </summary>
        public void SetOpenTransformBarBtn()
        {
            Debug.Log("[NORVATECStatusBarBaseView][SetOpenTransformBarOrScaleMenuBtn][Enter]");
            if (openTransformBarBtn == null)
            {
                Debug.Log("[NORVATECStatusBarBaseView][SetOpenTransformBarOrScaleMenuBtnActive] openTransformBarBtn is null");
            }
            else if (null == openScaleMenuBtn)
            {
                Debug.LogError("[NORVATECStatusBarBaseView][SetOpenTransformBarOrScaleMenuBtnActive] openScaleMenuBtn is null");
            }
            else if (VRSystem.instance != null && VRSystem.instance.IsNonVRMode && transformBar != null && openScaleMenuBtn.gameObject.activeSelf)
            {
                openTransformBarBtn.gameObject.SetActive(true);
                openScaleMenuBtn.gameObject.SetActive(false);
                openScaleMenuBtn = null;
            }
            Debug.Log("[NORVATECStatusBarBaseView][SetOpenTransformBarOrScaleMenuBtn][Leave]");
        }

        /// <summary>
        /// Sets visibility only; the enabled state is set through SetOpenTransformBarBtnEnable.
        /// </summary>
        public virtual void ShowOpenTransformBarBtn(bool inShow)
        {
            Debug.Log("[NORVATECStatusBarBaseView][ShowOpenTransformBarBtn][Enter] inShow : " + inShow.ToString());
            if (null != openTransformBarBtn)
            {
                openTransformBarBtn.gameObject.SetActive(inShow);
            }
            Debug.Log("[NORVATECStatusBarBaseView][ShowOpenTransformBarBtn][Leave]");
        }

        /// <summary>
        /// Keeps each collider's local x and y and sets only its local z; null entries are skipped.
        /// </summary>
        public virtual void MoveZOfLockTransformBtnColliders(float inZ)
		{
            if(lockTransformBtnColliders != null)
			{
                for(int i = 0; i < lockTransformBtnColliders.Length; i++)
				{
                    if(null != lockTransformBtnColliders[i])
					{
                        lockTransformBtnColliders[i].transform.localPosition = new Vector3(
                            lockTransformBtnColliders[i].transform.localPosition.x, 
                            lockTransformBtnColliders[i].transform.localPosition.y, 
                            inZ
                            );
                    }
				}
			}
		}
        #endregion

        #region Enumerators.
        // The scale ratio.
        // !!! must keep it the same order as scaleRatioBtns defined in this script
        public enum UiScaleRatio
        {
            /// <summary>
            /// Values run from 0 to 4 with no gaps, so each one casts straight to an index into
            /// scaleRatioBtns and scaleRatioSelecteds. Those arrays need five entries for every
            /// value to show as selected.
            /// </summary>
            ZERO_POINT_FIVE = 0,
            ONE = 1,
            TWO = 2,
            FOUR = 3,
            EIGHT = 4
        }
        #endregion
    }
}
