/*
 * Turns the status bar's button presses into calls on its parent stack object, or on that object
 * as a content window for publishing, closing, casting and co-owner changes, and keeps the view's
 * buttons in step. It tracks the room's share lock from host control events, subscribing in Awake
 * and asking for the current state in Start. It also drags its window: a pointer down starts a
 * drag unless dragging is off or another member is dragging, and the end of a drag records the
 * transform and, for a published window, sends it to the room.
 */
using CommonComponent;
using UnityEngine;
using UnityEngine.EventSystems;
using VRMeeting.Events.HostControl;
using VRMeeting.Multiplayer;
using VRMeeting.NORVATEC.UI.ContentWindow;
using VRMeeting.Users;

namespace VRMeeting.NORVATEC.UI
{
    /// <summary>
    /// The status bar of a window or panel of the UI stack: what its buttons do to the window (publish, cast, scale,
    /// request control, lock the transform, mirror, close), the bar's modes and the owner's buttons, and the bar as the
    /// window's drag handle. Its view (NORVATECStatusBarBaseView or a window type's view) stands beside it.
    /// </summary>
    public class NORVATECStatusBarBaseController : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        [SerializeField]
        private NORVATECStatusBarBaseView statusBarView;
        [SerializeField]
        private NORVATECUiStackObj parentUiStackObj;
        [SerializeField]
        private NORVATECStatusBarCoOwnerIconView coOwnerIcon;

        private bool isWindowCoOwner;
        /// <summary>
        /// Set by other code through IsDraggingByOther; while true, a pointer down starts no drag.
        /// </summary>
        private bool isDraggingByOther;
        private bool isLockShare;
        /// <summary>
        /// Dragging starts enabled; the transform bar and the lock callback switch it.
        /// </summary>
        private bool isEnableDrag = true;
        private bool isDragging;
        /// <summary>
        /// Window position minus bar position, taken at pointer down.
        /// </summary>
        private Vector3 dragGrabPositionOffset;

        public NORVATECStatusBarBaseView StatusBarView
        {
            get
            {
                return statusBarView;
            }
        }

        public NORVATECUiStackObj ParentUiStackObj
        {
            get
            {
                return parentUiStackObj;
            }
        }

        public bool IsWindowCoOwner
        {
            get
            {
                return isWindowCoOwner;
            }
            set
            {
                isWindowCoOwner = value;
            }
        }

        public bool IsDraggingByOther
        {
            get
            {
                return isDraggingByOther;
            }
            set
            {
                isDraggingByOther = value;
            }
        }

        /// <summary>Whether the host locked sharing in the room.</summary>
        public bool IsLockShare
        {
            get
            {
                return isLockShare;
            }
        }

        private NORVATECContentWindowBaseController ContentWindow
        {
            get
            {
                // Null when the parent stack object is not a content window; the members that use
                // it assume one.
                return parentUiStackObj as NORVATECContentWindowBaseController;
            }
        }

        private void Awake()
        {
            // Subscribed in Awake so the answer to the status request that Start triggers has a
            // listener; both are removed in OnDestroy.
            EventBus.StartListeningEvent<HostControlBeRequestedToLockShareEvent>(OnHostControlBeRequestedToLockShare);
            EventBus.StartListeningEvent<HostControlUpdateUiShareStatusEvent>(OnHostControlUpdateUiShareStatus);
        }

        private void Start()
        {
            statusBarView.SetupButtonsByPaidType();
            ESyncPaidType tempPaidType = VRMeetingDataManager.instance.UsersData.Me.UserPaidType;
            // Free and Personal users see up-sell buttons on windows that are unpublished or that
            // they own, not on windows other members published.
            if ((ESyncPaidType.Free == tempPaidType || ESyncPaidType.Personal == tempPaidType) &&
                (null == parentUiStackObj.MyPublishedContentWindowData ||
                 parentUiStackObj.MyPublishedContentWindowData.ownerId == VRMeetingDataManager.instance.UsersData.Me.Profile.Id))
            {
                statusBarView.ShowUpSellBtns();
            }
            EventBus.TriggerEvent(new HostControlUiRequestShareStatusEvent());
        }

        private void OnDestroy()
        {
            EventBus.StopListeningEvent<HostControlBeRequestedToLockShareEvent>(OnHostControlBeRequestedToLockShare);
            EventBus.StopListeningEvent<HostControlUpdateUiShareStatusEvent>(OnHostControlUpdateUiShareStatus);
        }

        private void OnHostControlBeRequestedToLockShare(HostControlBeRequestedToLockShareEvent inEvent)
        {
            Debug.Log("[NORVATECStatusBarBaseController][OnHostControlBeRequestedToLockShare] lock : " + inEvent.isLock);
            SetLockShare(inEvent.isLock);
        }

        /// <summary>The share lock as it stands when the bar comes (the answer to its request): a locked one holds the bar's sharing.</summary>
        private void OnHostControlUpdateUiShareStatus(HostControlUpdateUiShareStatusEvent inEvent)
        {
            Debug.Log("[NORVATECStatusBarBaseController][OnHostControlUpdateUiShareStatus] lock : " + inEvent.isBeLockedShare);
            // Only a changed lock state is applied, so a repeated answer leaves the view
            // untouched.
            if (inEvent.isBeLockedShare != isLockShare)
            {
                SetLockShare(inEvent.isBeLockedShare);
            }
        }

        private void SetLockShare(bool inIsLock)
        {
            // A locked share disables both publishing and the cast root button; unlocking enables
            // them again.
            isLockShare = inIsLock;
            statusBarView.SetPublishBtnEnable(!isLockShare);
            statusBarView.SetCastRootBtnEnable(!isLockShare);
        }

        #region Buttons
        public void OnPublishBtnClick()
        {
            ContentWindow.Publish();
        }

        public void OnUnPublishBtnClick()
        {
            ContentWindow.Unpublish();
        }

        public void OnCloseBtnClick()
        {
            ContentWindow.CloseWindow(true);
        }

        public void On05XBtnClick()
        {
            // Each scale button updates the view first, then scales the window and, if published,
            // tells the room.
            statusBarView.On05XBtnClick();
            ScaleWindow(NORVATECStatusBarBaseView.UiScaleRatio.ZERO_POINT_FIVE);
        }

        public void On1XBtnClick()
        {
            statusBarView.On1XBtnClick();
            ScaleWindow(NORVATECStatusBarBaseView.UiScaleRatio.ONE);
        }

        public void On2XBtnClick()
        {
            statusBarView.On2XBtnClick();
            ScaleWindow(NORVATECStatusBarBaseView.UiScaleRatio.TWO);
        }

        public void On4XBtnClick()
        {
            statusBarView.On4XBtnClick();
            ScaleWindow(NORVATECStatusBarBaseView.UiScaleRatio.FOUR);
        }

        public void On8XBtnClick()
        {
            statusBarView.On8XBtnClick();
            ScaleWindow(NORVATECStatusBarBaseView.UiScaleRatio.EIGHT);
        }

        public void OnRequestControlBtnClick()
        {
            statusBarView.OnRequestControlBtnClick();
            // The owner's device gets the request and shows its request UI; this side waits for an
            // accept or a reject.
            parentUiStackObj.SendRequestControlMessage();
            parentUiStackObj.ShowWaitingRequestControlUi(true);
        }

        /// <summary>Cancels a request that waits for the owner, or gives the co-ownership back.</summary>
        public void OnUnRequestControlBtnClick()
        {
            // While a request still waits, only that request is cancelled and no unrequest message
            // is sent here.
            if (parentUiStackObj.IsShowingWaitingRequestControlUi())
            {
                parentUiStackObj.ForceCancelWaitingRequestControl();
                return;
            }
            statusBarView.OnUnRequestControlBtnClick();
            parentUiStackObj.SendUnrequestControlMessage();
            ContentWindow.SetCoOwner(string.Empty);
        }

        public void OnLockTransformBtnClick()
        {
            statusBarView.OnLockTransformBtnClick();
            // The lock state is applied only in OnLockTransformChanged once the service answers; a
            // failure just logs an error.
            parentUiStackObj.LockTransform(OnLockTransformChanged, OnLockTransformFailed);
        }

        public void OnUnLockTransformBtnClick()
        {
            statusBarView.OnUnLockTransformBtnClick();
            parentUiStackObj.UnlockTransform(OnLockTransformChanged, OnLockTransformFailed);
        }

        public void OnOpenMirrorWindowBtnClick()
        {
            parentUiStackObj.SetMirrorCameraActive(true);
            statusBarView.SwitchToCloseMirrowWindowBtn();
        }

        public void OnCloseMirrorWindowBtnClick()
        {
            parentUiStackObj.SetMirrorCameraActive(false);
            statusBarView.SwitchToOpenMirrowWindowBtn();
        }

        /// <summary>The co-owner icon: the owner takes the co-ownership back.</summary>
        public void OnCoOwnerIconClick()
        {
            parentUiStackObj.ForceRemoveCoOwner();
        }
        #endregion

        /// <summary>The window's data after the web service changed its transform lock: the bar and the drag follow, the room is told.</summary>
        private void OnLockTransformChanged(string inStr)
        {
            Debug.Log("[NORVATECStatusBarBaseController][OnLockTransformChanged] " + inStr);
            // The answer is the window's published data as JSON, and only its isLockTransform is
            // read.
            bool tempLocked = JsonUtility.FromJson<VRMeeting.Data.PublishedContentWindowData>(inStr).isLockTransform;
            parentUiStackObj.UpdateLockTransformData(tempLocked);
            if (tempLocked)
            {
                statusBarView.SwitchToUnlockTransformBtn();
            }
            else
            {
                statusBarView.SwitchToLockTransformBtn();
            }
            // Dragging is switched back on whether the window ended up locked or unlocked.
            parentUiStackObj.SetEnableDrag(true);
            // The whole published data goes to the room, so other members get the lock state
            // through the publish path, which updates a window they already have.
            VRMeetingMultiplayerManager.instance.SendNORVATECPublishContentWindowMessage(parentUiStackObj.MyPublishedContentWindowData);
        }

        private void OnLockTransformFailed(string inErr)
        {
            Debug.LogError("[NORVATECStatusBarBaseController][OnLockTransformFailed] " + inErr);
        }

        private void ScaleWindow(NORVATECStatusBarBaseView.UiScaleRatio inScale)
        {
            // The scale sent is the window's local scale after scaling; receivers apply it with
            // UpdateScale and record it.
            parentUiStackObj.ScaleUiSize(inScale);
            // Unpublished windows scale only on this device.
            if (parentUiStackObj.IsPublished)
            {
                VRMeetingMultiplayerManager.instance.SendNORVATECChangeContentWindowScaleMessage(
                    parentUiStackObj.MyPublishedContentWindowData.guid, parentUiStackObj.transform.localScale);
            }
        }

        public void CastToBigScreen(int inScreenIndex)
        {
            // Assumes the bar belongs to a content window, as the cast sub menu does.
            ContentWindow.CastToBigScreen(inScreenIndex);
        }

        public void UncastFromBigScreen()
        {
            ContentWindow.UncastFromBigScreen();
        }

        public void SetOwnerControlableBtns(bool inEnable)
        {
            statusBarView.SetOwnerControlableBtnsEnable(inEnable);
        }

        public void ShowOwnerVisibleUis(bool inShow)
        {
            statusBarView.ShowOwnerVisibleUis(inShow);
        }

        /// <summary>A window on a big screen takes the screen's size: no scaling or moving of it by the bar.</summary>
        public void SetToCastToBigScreenMode()
        {
            statusBarView.ShowOpenScaleBtn(false);
            statusBarView.ShowOpenTransformBarBtn(false);
        }

        public void OnClosePresentationWindowBtnClick()
        {
            statusBarView.OnClosePresentationWindowBtnClick();
        }

        public void ShowOpenTutorialCardBtn(bool inShow)
        {
            statusBarView.ShowOpenTutorialCardBtn(inShow);
        }

        /// <summary>Shows the co-owner on the bar (its icon removes the co-owner), or hides the icon.</summary>
        public void ShowCoOwnerIcon(User inCoOwner)
        {
            // Bars without a co-owner icon ignore this; a null user hides the icon.
            if (null == coOwnerIcon)
            {
                return;
            }
            coOwnerIcon.gameObject.SetActive(null != inCoOwner);
            if (null != inCoOwner)
            {
                coOwnerIcon.SetUserName(inCoOwner.Profile.Name);
                coOwnerIcon.SetupL10n();
                coOwnerIcon.LoadAndShowAvatarIcon(inCoOwner);
            }
        }

        public void ForceRemoveCoOwner()
        {
            ContentWindow.RemoveCoOwner();
        }

        /// <summary>The transform bar (viewer mode) moves the window: the bar does not drag it meanwhile.</summary>
        public void SetTransformBarActive(bool inActive)
        {
            // Opening the transform bar turns dragging off, which also ends a drag in progress.
            SetEnableDrag(!inActive);
        }

        #region Drag
        public void SetEnableDrag(bool inEnable)
        {
            isEnableDrag = inEnable;
            // Turning dragging off in the middle of a drag ends it through StopDragging, so the
            // window's place is still recorded and sent.
            if (!inEnable && isDragging)
            {
                StopDragging();
            }
        }

        public bool IsDragging()
        {
            return isDragging;
        }

        public Vector3 GetDragGrabPositionOffset()
        {
            return dragGrabPositionOffset;
        }

        public void ReAssignDragOffset(Vector3 inOffset)
        {
            // Overwrites the offset taken at pointer down; the next pointer down takes a fresh
            // one.
            dragGrabPositionOffset = inOffset;
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            // While another member drags the window, or dragging is off, a pointer down is
            // ignored.
            if (isEnableDrag && !isDraggingByOther)
            {
                isDragging = true;
                // A window at (0, 1.2, 2) with its bar at (0, 1.5, 2) gives an offset of (0, -0.3,
                // 0), the window's place relative to the bar at the grab.
                dragGrabPositionOffset = parentUiStackObj.transform.position - transform.position;
            }
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            // A pointer up without a drag started here changes nothing.
            if (isDragging)
            {
                StopDragging();
            }
        }

        /// <summary>Ends a drag: the window's place is kept in its data and sent to the room.</summary>
        public void StopDragging()
        {
            isDragging = false;
            // Recorded even for an unpublished window; only a published one sends position,
            // rotation and scale, which each device applies to the window with that guid.
            parentUiStackObj.RecordTransformAndUpdateToPublishedContentWindowData();
            if (parentUiStackObj.IsPublished)
            {
                Transform tempWindow = parentUiStackObj.transform;
                VRMeetingMultiplayerManager.instance.SendNORVATECChangeContentWindowTransformMessage(
                    parentUiStackObj.MyPublishedContentWindowData.guid, tempWindow.position, tempWindow.rotation, tempWindow.localScale);
            }
        }
        #endregion
    }
}
