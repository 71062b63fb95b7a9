/*
 * Runs the sharing of one picture from the Genie menu. A share click first claims the presenter
 * role and then saves the big-screen data. Only when both steps succeed is the picture marked
 * shared, announced on the event bus and sent to the other players. The isShared flag gates every
 * stop path: this user's own stops (stop button, back button, destroy, app quit, host lock) also
 * clear the presenter state and send a close message when the managers exist, while another user's
 * actions only reset local state and buttons. A second flag, isHostLockShare, comes from
 * host-control events and keeps the share button disabled while the host has locked sharing.
 */
using CommonComponent;
using System;
using UnityEngine;
using UnityEngine.UI;
using VRMeeting.Events;
using VRMeeting.Events.LaserPen;
using VRMeeting.Events.Multiplayer;
using VRMeeting.Events.RoomControl;
using VRMeeting.Events.UI;
using VRMeeting.Multiplayer;

namespace VRMeeting.Menu
{
    /// <summary>
    /// Pic-media-file-related sharing logic of the Genie menu.
    /// </summary>
    public class GeniePicMenuController : PicMenuController, ISharingMenu
    {
        /// <summary>
        /// Set by casting the view in SetMenuView and used without null checks afterwards, so a
        /// GeniePicMenuView must be supplied before Start runs.
        /// </summary>
        private GeniePicMenuView geniePicMenuView;
        /// <summary>
        /// Written only through SetIsShare, which keeps it paired with the app-quit callback
        /// registration; it becomes true only at the last step of a successful share.
        /// </summary>
        private bool isShared;

        // Make sure only one presenter can share screen at a time.
        // multiple presenters sometimes cause pointer issues.
        private bool isHostLockShare = false;
        #region Initial and Destroy
        /// <summary>
        /// The base class receives the view first; this class keeps a typed reference for its
        /// Genie-specific buttons and cursor calls.
        /// </summary>
        protected override void SetMenuView(MenuView view)
        {
            base.SetMenuView(view);
            geniePicMenuView = view as GeniePicMenuView;
        }

        /// <summary>
        /// Replace the sharing with the same type because the previous sharing conflicts with the current sharing.
        /// </summary>
        public virtual void ReplaceSharing()
        {
            // Does nothing when this picture is not shared, so it is harmless to call on any menu.
            if(isShared == false) { return; }

            Debug.Log("Pic::ReplaceSharing");
            // The pic-file state is cleaned with false, and StopShareByOther then resets only the
            // local state without sending a close message.
            VRMeetingMultiplayerManager.instance.CleanCurrentPicFileState(false);
            StopShareByOther();
        }

        /// <summary>
        /// Handlers are registered before the spawn and share-status events are triggered, so a
        /// reply through HostControlUpdateUiShareStatusEvent finds its listener already in place.
        /// </summary>
        void Start()
        {
            EventBus.StartListeningEvent<VRMeetingMultiplayerScreenCloseEvent>(OnScreenClose);
            EventBus.StartListeningEvent<StopAllMySharingEvent>(OnStopAllMySharing);
            EventBus.StartListeningEvent<VRMeetingMultiplayerClosePicEvent>(OnBeingRequestedToClosePic);
            EventBus.StartListeningEvent<FileShareOverwrittenEvent>(OnShareOverwritten);
            EventBus.StartListeningEvent<HotSpotPlayStopEvent>(OnHotSpotPlayStop);
            EventBus.StartListeningEvent<PresenterClearByOtherEvent>(OnPresenterClearByOther);
            EventBus.StartListeningEvent<PresenterSetByOtherEvent>(OnPresenterSetByOther);
            EventBus.StartListeningEvent<ShareFileCommandEvent>(OnShareFileCommand);
            EventBus.StartListeningEvent<BigScreenStateChangeEvent>(OnBigScreenStateChange);
            EventBus.StartListeningEvent<WaitForRequestEvent>(OnWaitForRequest);
            EventBus.StartListeningEvent<VRMeeting.Events.HostControl.HostControlBeRequestedToLockShareEvent>(OnHostControlBeRequestedToLockShareEvent); // multiple presenters sometimes cause pointer issues.
            EventBus.StartListeningEvent<VRMeeting.Events.HostControl.HostControlUpdateUiShareStatusEvent>(OnHostControlUpdateUiShareStatusEvent); // multiple presenters sometimes cause pointer issues.
            EventBus.StartListeningEvent<MirrorLaserPenCursorEvent>(OnMirrorLaserPenCursorEvent); // handle multiple pointers
            EventBus.StartListeningEvent<DestroyMirrorCursorEvent>(OnLaserPenDestroy); // handle multiple pointers
            // The view gets both callbacks for each button; the inactive-back callback only raises
            // a NonselectableEvent.
            geniePicMenuView.CreateShareBtn(OnShareBtnClick, OnStopShareBtnClick);
            geniePicMenuView.CreateBackBtn(OnBackBtnClicked, OnInactiveBtnClick);

            EventBus.TriggerEvent(new BigScreenSharingMenuSpawnEvent());

            // multiple presenters sometimes cause pointer issues.
            EventBus.TriggerEvent(new VRMeeting.Events.HostControl.HostControlUiRequestShareStatusEvent());
        }

        /// <summary>
        /// Unsubscribes in the same order Start subscribed, then withdraws any live share with a
        /// non-immediate request before the base teardown.
        /// </summary>
        protected override void OnDestroy()
        {
            EventBus.StopListeningEvent<VRMeetingMultiplayerScreenCloseEvent>(OnScreenClose);
            EventBus.StopListeningEvent<StopAllMySharingEvent>(OnStopAllMySharing);
            EventBus.StopListeningEvent<VRMeetingMultiplayerClosePicEvent>(OnBeingRequestedToClosePic);
            EventBus.StopListeningEvent<FileShareOverwrittenEvent>(OnShareOverwritten);
            EventBus.StopListeningEvent<HotSpotPlayStopEvent>(OnHotSpotPlayStop);
            EventBus.StopListeningEvent<PresenterClearByOtherEvent>(OnPresenterClearByOther);
            EventBus.StopListeningEvent<PresenterSetByOtherEvent>(OnPresenterSetByOther);
            EventBus.StopListeningEvent<ShareFileCommandEvent>(OnShareFileCommand);
            EventBus.StopListeningEvent<BigScreenStateChangeEvent>(OnBigScreenStateChange);
            EventBus.StopListeningEvent<WaitForRequestEvent>(OnWaitForRequest);
            EventBus.StopListeningEvent<VRMeeting.Events.HostControl.HostControlBeRequestedToLockShareEvent>(OnHostControlBeRequestedToLockShareEvent); // multiple presenters sometimes cause pointer issues.
            EventBus.StopListeningEvent<VRMeeting.Events.HostControl.HostControlUpdateUiShareStatusEvent>(OnHostControlUpdateUiShareStatusEvent); // multiple presenters sometimes cause pointer issues.
            EventBus.StopListeningEvent<MirrorLaserPenCursorEvent>(OnMirrorLaserPenCursorEvent); // handle multiple pointers
            EventBus.StopListeningEvent<DestroyMirrorCursorEvent>(OnLaserPenDestroy); // handle multiple pointers
            // A no-op when the picture is not shared.
            UnSharePic(false);

            base.OnDestroy();
        }
        #endregion

        #region UI Events
        /// <summary>
        /// Withdraws a live share before raising the close event, so closing the menu never leaves
        /// the picture on the big screen.
        /// </summary>
        public void OnBackBtnClicked()
        {
            // unshare the pic if it's still sharing.
            if(isShared)
            {
                UnSharePic(false);
                // Overrides the (true, false) that UnSharePic just set with (true, true).
                geniePicMenuView.SetShareButtonActive(true, true);
            }

            // The event carries this menu as its sender.
            EventBus.TriggerEvent(new BigScreenSharingMenuCloseBtnClickedEvent(this));
        }

        public void OnInactiveBtnClick()
        {
            EventBus.TriggerEvent(new NonselectableEvent());
        }

        // shortcut to share file
        private void OnShareFileCommand(ShareFileCommandEvent theEvent)
        {
            // because the event is triggered by all pictures under the class, only 
            // the one active will be allowed to share.
            if(isActiveAndEnabled)
            {
                // The button is turned off before the share chain starts; every failure callback
                // in that chain turns it back on or disables it.
                geniePicMenuView.SetShareButtonActive(false, true);
                OnShareBtnClick();
            }
        }

        public void OnShareBtnClick()
        {
            // First link of a chain: presenter claim, then OnSaveMeAsPresenterSuceed, then
            // SaveBigScreenData, then OnSaveBigScreenDataComplete. isShared changes only in the
            // last link, so a failure at either stage leaves nothing to unshare.
            MenuUtil.SaveMeAsPresenter(OnSaveMeAsPresenterSuceed, OnSaveMeAsPresenterFail);
        }

        private void OnSaveMeAsPresenterSuceed()
        {
            var myPlayerId = VRMeetingDataManager.instance.UsersData.Me.Profile.Id;
            // The big-screen data is saved under this user's own profile id.
            VRMeetingMultiplayerManager.instance.SaveBigScreenData(1, myPlayerId, OnSaveBigScreenDataComplete, OnSaveBigScreenDataError);
        }

        private void OnSaveMeAsPresenterFail(string data)
        {
            // We need to present presenter information directly
            // when another one presenting a share.
            if(data == "ERROR_SET_PRESENTER_DATA_PRESENTER_ALREADY_EXISTED")
            {
                geniePicMenuView.DisableShareBtn();
                return;
            }

            // Any failure other than the presenter-exists string brings the button back so the
            // user can retry.
            geniePicMenuView.SetShareButtonActive(true, true);
        }

        /// <summary>
        /// Steps run in order: pre-share event, shared state, local share events, button update,
        /// and the network play message last.
        /// </summary>
        private void OnSaveBigScreenDataComplete()
        {
            // Enable the pre-share status if the file has not been shared yet.
            EventBus.TriggerEvent(new ScreenPreShareEvent(picMenuModel.Filename, picMenuModel.UnderFolder));

            Debug.Log("Pic::SetIsShare(true);");
            // Marking the picture shared also registers UnSharePicImmediately, so quitting the app
            // withdraws the share with an immediate request.
            SetIsShare(true);
            EventBus.TriggerEvent(new SharePictureFileEvent()
            {
                filename = picMenuModel.Filename,
                underFolder = picMenuModel.UnderFolder,
                blobInfoData = picMenuModel.BlobInfoData,

                // 한글 이미지 파일명이 깨지는 문제 확인 및 수정 요청
                texture = geniePicMenuView.GetTexture()
            });
            EventBus.TriggerEvent(new ShareFileEvent(FileType.Picture));
            EventBus.TriggerEvent(new ClickEvent());
            geniePicMenuView.SetShareButtonActive(false, false);

            // We don't save them because we want those data to be recorded in the server's history log data.
            VRMeetingMultiplayerManager.instance.SendPlayPicFileMessage(picMenuModel.Filename, picMenuModel.UnderFolder, picMenuModel.BlobInfoData);
        }

        /// <summary>
        /// Nothing was marked shared, so restoring the button is the only recovery needed.
        /// </summary>
        private void OnSaveBigScreenDataError(string data)
        {
            Debug.LogError("[GeniePicMenu][OnSaveBigScreenDataError] ret: " + data);

            geniePicMenuView.SetShareButtonActive(true, true);
        }

        /// <summary>
        /// Uses the default non-immediate request.
        /// </summary>
        public void OnStopShareBtnClick()
        {
            EventBus.TriggerEvent(new ClickEvent());
            UnSharePic();
        }

        /// <summary>
        /// True registers the quit callback and false unregisters it, so the callback exists only
        /// while a share is live.
        /// </summary>
        private void SetIsShare(bool isShared)
        {
            this.isShared = isShared;

            if(isShared == true)
            {
                VRMeetingAppLifeCycleManager.instance.RegisterApplicationQuitCallback(VRMeetingAppLifeCyclePriority.GeniePicMenuController, UnSharePicImmediately);
            }
            // VRMeetingAppLifeCycleManager could destroy itself at OnApplicationQuit(). So with checking the null above, we haven't need to do again.
            else if(VRMeetingAppLifeCycleManager.instance != null)
            {
                VRMeetingAppLifeCycleManager.instance.UnregisterApplicationQuitCallback(VRMeetingAppLifeCyclePriority.GeniePicMenuController, UnSharePicImmediately);
            }
        }

        /// <summary>
        /// Forwards the event's immediately flag unchanged to the close and presenter requests.
        /// </summary>
        private void OnStopAllMySharing(StopAllMySharingEvent theEvent)
        {
            UnSharePic(theEvent.immediately);
        }

        /// <summary>
        /// Ends a local share first, then lets the host lock decide the final button state. For
        /// example, with isHostLockShare true the button ends disabled, even though
        /// SetShareButtonActive just re-activated it.
        /// </summary>
        private void OnScreenClose(VRMeetingMultiplayerScreenCloseEvent theEvent)
        {
            if(isShared)
            {
                UnSharePic();
                geniePicMenuView.SetShareButtonActive(true, true);
            }

            // After the screen on the server had closed.

            if(isHostLockShare == true)
            {
                geniePicMenuView.DisableShareBtn();
            }
            else
            {
                geniePicMenuView.EnableShareBtn();
            }
        }

        /// <summary>
        /// The lock check runs after the state check, so it wins: a state of 2 with the lock set
        /// still ends with the share button disabled.
        /// </summary>
        private void OnBigScreenStateChange(BigScreenStateChangeEvent theEvent)
        {
            if(theEvent.stateToTransit == 2)
            {
                geniePicMenuView.EnableShareBtn();
            }

            if(isHostLockShare == true)
            {
                geniePicMenuView.DisableShareBtn();
            }
        }

        /// <summary>
        /// Someone else cleared the presenter: the local share is dropped and the share button
        /// follows the host lock.
        /// </summary>
        private void OnPresenterClearByOther(PresenterClearByOtherEvent theEvent)
        {
            StopShareByOther();

            if(isHostLockShare == true)
            {
                geniePicMenuView.DisableShareBtn();
            }
            else
            {
                geniePicMenuView.EnableShareBtn();
            }
        }

        /// <summary>
        /// The button is disabled whatever the host lock says, because another user now holds the
        /// presenter role.
        /// </summary>
        private void OnPresenterSetByOther(PresenterSetByOtherEvent theEvent)
        {
            Debug.Log("OnPresenterSetBy: " + theEvent.id);
            // Disable the share button if someone shares the application.
            StopShareByOther();
            geniePicMenuView.DisableShareBtn();
        }

        /// <summary>
        /// A close request with this user's own profile id as sender is ignored; only another
        /// player's request stops the local share.
        /// </summary>
        private void OnBeingRequestedToClosePic(VRMeetingMultiplayerClosePicEvent theEvent)
        {
            if(string.Equals(theEvent.senderPlayerId, VRMeetingDataManager.instance.UsersData.Me.Profile.Id) == false)
            {
                StopShareByOther();
            }
        }

        private void OnShareOverwritten(FileShareOverwrittenEvent theEvent)
        {
            StopShareByOther();
        }

        /// <summary>
        /// Stop sharing when another user shares something. (ie. picture, video, screen)
        /// </summary>
        private void StopShareByOther()
        {
            // Unlike UnSharePic, this saves no presenter state, sends no close message and leaves
            // mirror cursors alone; it only resets local state, since the screen now belongs to
            // someone else.
            if(isShared)
            {
                EventBus.TriggerEvent(new UnShareFileEvent(FileType.Picture));
                SetIsShare(false);
                geniePicMenuView.SetShareButtonActive(true, true);
            }
        }

        #region VRMeetingSaveBigScreenData
        /// <summary>
        /// Used as the app-quit callback, so the close is requested immediately.
        /// </summary>
        private void UnSharePicImmediately()
        {
            UnSharePic(true);
        }

        /// <summary>
        /// Cursors are hidden while still shared. The presenter state and close message go out only
        /// when both managers exist, which may not hold during shutdown. The local unshare event
        /// and state reset happen in every case. Empty strings clear the saved presenter, and
        /// immediatelyRequest is forwarded to both network calls.
        /// </summary>
        private void UnSharePic(bool immediatelyRequest = false)
        {
            if(isShared)
            {
                HideAllMirrorCursor(); // clear all mirror cursors with laser pointer

                if(VRMeetingMultiplayerManager.instance && VRMeetingDataManager.instance)
                {
                    VRMeetingMultiplayerManager.instance.SaveCurrentPresenterState(string.Empty, string.Empty, immediatelyRequest);
                    VRMeetingMultiplayerManager.instance.SendClosePicMessage("NoFileNameInfo", "NoUnderFolder", NetworkTargets.ALL, immediatelyRequest);
                }

                EventBus.TriggerEvent(new UnShareFileEvent(FileType.Picture));
                SetIsShare(false);
                geniePicMenuView.SetShareButtonActive(true, false);
            }
        }
        #endregion
        #endregion

        #region OnScreenShareFileRequested
        /// <summary>
        /// Shows the picture with this user's id but does not share it; sharing still needs the
        /// share button or command.
        /// </summary>
        public void OpenPicFile(string inFilename, string inUnderFolder, FileOpUiEvents.FileBlobInfoData inBlobInfoData)
        {
            // Pre-share to MyTablet and moniter the pic menu focused
            ShowPic(inFilename, inUnderFolder, inBlobInfoData, VRMeetingDataManager.instance.UsersData.Me.Profile.Id);
        }
        #endregion

        /// <summary>
        /// Ignored while this picture is shared. Otherwise a starting hotspot disables the share
        /// button, and toPlay false does not re-enable it here.
        /// </summary>
        private void OnHotSpotPlayStop(HotSpotPlayStopEvent theEvent)
        {
            if(isShared)
            {
                // Allow share pic while on going hot spot video playing.
                return;
            }

            // Stop sharing while hi-speed player is going to start playing.
            // When playing a Hotspot, pictures cannot be shared.
            if(theEvent.toPlay)
            {
                geniePicMenuView.DisableShareBtn();
            }
        }

        /// <summary>
        /// Leaving the waiting state only re-activates the back button; the view handles what
        /// starting to wait does.
        /// </summary>
        private void OnWaitForRequest(WaitForRequestEvent theEvent)
        {
            if(theEvent.startWaiting)
            {
                geniePicMenuView.OnWaitForRequest();
            }
            else
            {
                geniePicMenuView.SetBackButtonActive(true);
            }
        }

        /// <summary>
        /// The flag is stored first so later button handlers see it. Locking withdraws a live share
        /// and disables the button. Unlocking enables it without checking whether someone else is
        /// presenting.
        /// </summary>
        private void OnHostControlBeRequestedToLockShareEvent(VRMeeting.Events.HostControl.HostControlBeRequestedToLockShareEvent inEvent)
        {
            Debug.Log("[GeniePicMenuController][OnHostControlBeRequestedToLockShareEvent] lock : " + inEvent.isLock);
            isHostLockShare = inEvent.isLock;

            // If isShared status , change status to 'unshared'
            if(inEvent.isLock == true)
            {
                if(isShared == true)
                {
                    UnSharePic();
                    geniePicMenuView.SetShareButtonActive(true, true);
                }

                geniePicMenuView.DisableShareBtn();
            }
            else
            {
                geniePicMenuView.EnableShareBtn();
            }
        }

        /// <summary>
        /// Only ever disables: an unlocked status updates the flag but leaves the button as it is.
        /// </summary>
        private void OnHostControlUpdateUiShareStatusEvent(VRMeeting.Events.HostControl.HostControlUpdateUiShareStatusEvent inEvent)
        {
            Debug.Log("[GeniePicMenuController][OnHostControlUpdateUiShareStatusEvent] lock :" + inEvent.isBeLockedShare);
            isHostLockShare = inEvent.isBeLockedShare;

            if(isHostLockShare == true)
            {
                geniePicMenuView.DisableShareBtn();
            }
        }

        /// <summary>
        /// Passed to the view whether or not the picture is shared.
        /// </summary>
        private void OnLaserPenDestroy(DestroyMirrorCursorEvent theEvent)
        {
            geniePicMenuView.OnLaserPenDestroy(theEvent);
        }

        /// <summary>
        /// Another user's laser-pen cursor is mirrored only while this picture is shared.
        /// </summary>
        private void OnMirrorLaserPenCursorEvent(MirrorLaserPenCursorEvent theEvent)
        {
            if(isShared)
            {
                geniePicMenuView.OnMirrorLaserPenCursorEvent(theEvent);
            }
        }

        /// <summary>
        /// Called from UnSharePic before the shared flag is cleared.
        /// </summary>
        private void HideAllMirrorCursor()
        {
            geniePicMenuView.HideAllMirrorCursor();
        }
    }
}
