/*
 * Lets the local user share a movie to the meeting's big screen and stop that share, streaming
 * over RTSP or HLS depending on a debug-manager flag. Sharing is a chain of callbacks: claim
 * presenter, save big-screen data, open the file through the model, then broadcast the play
 * message from the open-complete callback. Each link runs only from the previous link's success
 * callback. The isShared flag gates most handlers, and through SetIsShare it also adds or removes
 * an app-quit callback. Event bus listeners are added in Start and removed in OnDestroy, which
 * also unshares and completes any pending wait task.
 */
namespace VRMeeting.Menu
{
    using CommonComponent;
    using UnityEngine;
    using VRMeeting.Events;
    using VRMeeting.Events.HostControl;
    using VRMeeting.Events.LaserPen;
    using VRMeeting.Events.Multiplayer;
    using VRMeeting.Events.RoomControl;
    using VRMeeting.Events.UI;
    using VRMeeting.Multiplayer;

    public class GenieMovieMenuController : MovieMenuController, ISharingMenu
    {
        /// <summary>
        /// Set in SetMenuView with an "as" cast, so it is null when the view is some other MenuView
        /// type; only OnReplayBtnClicked checks it before use.
        /// </summary>
        private GenieMovieMenuView genieMovieMenuView;

        /// <summary>
        /// Written only through SetIsShare; true from a successful big-screen save until any
        /// unshare path clears it.
        /// </summary>
        private bool isShared;

        /// <summary>
        /// Created in OnMovieHlsComplete when a shared HLS movie reports a positive duration; the
        /// user-stop paths and OnDestroy call InformTaskComplete on it.
        /// </summary>
        private WaitMovieHlsFinishTask waitMovieFinishTask;
        /// <summary>
        /// Host lock state; when true, handlers that would re-enable the share button disable it
        /// instead.
        /// </summary>
        private bool isHostLockShare;

        protected override void SetMenuView(MenuView view)
        {
            base.SetMenuView(view);
            genieMovieMenuView = view as GenieMovieMenuView;
        }

        /// <summary>
        /// Does nothing unless sharing. It clears the manager's stored movie state for the active
        /// transport, and on HLS it also stops local playback. It then does the local-only teardown
        /// in StopShareByOther, which sends no close message.
        /// </summary>
        public virtual void ReplaceSharing()
        {
            if (!isShared)
                return;

            Debug.Log("Movie::ReplaceSharing");
            if (VRMeetingDebugManager.instance.UseRtspStreaming)
                VRMeetingMultiplayerManager.instance.CleanCurrentMovieFileRtspState(false);
            else
            {
                genieMovieMenuView.StopMovieHls();
                VRMeetingMultiplayerManager.instance.CleanCurrentMovieFileHlsState(false);
            }
            StopShareByOther();
        }

        protected override void Start()
        {
            base.Start();

            // Listeners are registered before the spawn and status-request events below are
            // triggered, so a reply delivered during those triggers is still handled.
            EventBus.StartListeningEvent<VRMeetingMultiplayerScreenCloseEvent>(OnScreenClose);
            EventBus.StartListeningEvent<StopAllMySharingEvent>(OnStopAllMySharing);
            EventBus.StartListeningEvent<VRMeetingMultiplayerCloseMovEvent>(OnBeingRequestedToCloseMovie);
            EventBus.StartListeningEvent<FileShareOverwrittenEvent>(OnShareOverwritten);
            EventBus.StartListeningEvent<HotSpotPlayStopEvent>(OnHotSpotPlayStop);
            EventBus.StartListeningEvent<MovieHlsFinishEvent>(OnMovieHlsFinished);
            EventBus.StartListeningEvent<PresenterClearByOtherEvent>(OnPresenterClearByOther);
            EventBus.StartListeningEvent<PresenterSetByOtherEvent>(OnPresenterSetByOther);
            EventBus.StartListeningEvent<ShareFileCommandEvent>(OnShareFileCommand);
            EventBus.StartListeningEvent<BigScreenStateChangeEvent>(OnBigScreenStateChange);
            EventBus.StartListeningEvent<WaitForRequestEvent>(OnWaitForRequest);
            EventBus.StartListeningEvent<HostControlBeRequestedToLockShareEvent>(OnHostControlBeRequestedToLockShareEvent);
            EventBus.StartListeningEvent<HostControlUpdateUiShareStatusEvent>(OnHostControlUpdateUiShareStatusEvent);
            EventBus.StartListeningEvent<MirrorLaserPenCursorEvent>(OnMirrorLaserPenCursorEvent);
            EventBus.StartListeningEvent<DestroyMirrorCursorEvent>(OnLaserPenDestroy);

            // The back and replay buttons get OnInactiveBtnClick as their second callback, which
            // only fires NonselectableEvent.
            genieMovieMenuView.CreateShareBtn(OnShareBtnClick,OnStopShareBtnClick);
            genieMovieMenuView.CreateBackBtn(OnBackBtnClicked,OnInactiveBtnClick);
            genieMovieMenuView.CreateReplayBtn(OnReplayBtnClicked,OnInactiveBtnClick);

            EventBus.TriggerEvent(new BigScreenSharingMenuSpawnEvent());
            // Asks for the current host lock state; the answer comes back through
            // OnHostControlUpdateUiShareStatusEvent and may disable the share button.
            EventBus.TriggerEvent(new HostControlUiRequestShareStatusEvent());
        }

        protected override void OnDestroy()
        {
            EventBus.StopListeningEvent<VRMeetingMultiplayerScreenCloseEvent>(OnScreenClose);
            EventBus.StopListeningEvent<StopAllMySharingEvent>(OnStopAllMySharing);
            EventBus.StopListeningEvent<VRMeetingMultiplayerCloseMovEvent>(OnBeingRequestedToCloseMovie);
            EventBus.StopListeningEvent<FileShareOverwrittenEvent>(OnShareOverwritten);
            EventBus.StopListeningEvent<HotSpotPlayStopEvent>(OnHotSpotPlayStop);
            EventBus.StopListeningEvent<MovieHlsFinishEvent>(OnMovieHlsFinished);
            EventBus.StopListeningEvent<PresenterClearByOtherEvent>(OnPresenterClearByOther);
            EventBus.StopListeningEvent<PresenterSetByOtherEvent>(OnPresenterSetByOther);
            EventBus.StopListeningEvent<ShareFileCommandEvent>(OnShareFileCommand);
            EventBus.StopListeningEvent<BigScreenStateChangeEvent>(OnBigScreenStateChange);
            EventBus.StopListeningEvent<WaitForRequestEvent>(OnWaitForRequest);
            EventBus.StopListeningEvent<HostControlBeRequestedToLockShareEvent>(OnHostControlBeRequestedToLockShareEvent);
            EventBus.StopListeningEvent<HostControlUpdateUiShareStatusEvent>(OnHostControlUpdateUiShareStatusEvent);
            EventBus.StopListeningEvent<MirrorLaserPenCursorEvent>(OnMirrorLaserPenCursorEvent);
            EventBus.StopListeningEvent<DestroyMirrorCursorEvent>(OnLaserPenDestroy);

            // Non-immediate unshare; a no-op when nothing is shared.
            UnShareMovie();

            if (null != waitMovieFinishTask)
            {
                //force to informComplete
                waitMovieFinishTask.InformTaskComplete();
                // The task is completed before it is destroyed, so nothing is left waiting on a
                // destroyed object.
                Destroy(waitMovieFinishTask.gameObject);
                waitMovieFinishTask = null;
            }

            base.OnDestroy();
        }

        #region GenieMovieMenu button clicked
        /// <summary>
        /// Handler that respond back to lobby button on Details Menu clicked.
        /// This function will close Details Menu
        /// </summary>
        public void OnBackBtnClicked()
        {
            if (isShared)
            {
                // Unshare first, then restore the share button; UnShareMovie itself sets it with
                // different arguments.
                UnShareMovie();
                genieMovieMenuView.SetShareButtonActive(true, true);
            }

            //User stop this movie, stop the coroutine that waits movie finish.
            if (null != waitMovieFinishTask)
            {
                Debug.Log("[GenieMovieMenuController::OnBackBtnClicked] User stop the movie, need to stop the waiting movie finish coroutine");
                waitMovieFinishTask.InformTaskComplete();
            }

            // The event carries this controller so listeners can tell which menu asked to close.
            EventBus.TriggerEvent(new BigScreenSharingMenuCloseBtnClickedEvent(this));
        }

        public void OnReplayBtnClicked()
        {
            Debug.Log("[GenieMovieMenuController::OnReplayBtnClicked]");

            // Replay only makes sense for a movie this user is currently sharing.
            if (!isShared)
                return;

            if (null != genieMovieMenuView)
            {
                // Replays locally first, then tells the other players through the multiplayer
                // manager.
                genieMovieMenuView.ReplayMovieHls();
                SendReplayMovieHls();
            }
        }

        /// <summary>
        /// Handler that respond share button on Details Menu clicked.
        /// </summary>
        public void OnShareBtnClick()
        {
            // First link of the share chain; on success the big-screen data is saved next, on
            // failure the button state is restored or locked.
            MenuUtil.SaveMeAsPresenter(OnSaveMeAsPresenterSuceed, OnSaveMeAsPresenterFail);
        }

        private void OnSaveMeAsPresenterSuceed()
        {
            string dataValue = VRMeetingDataManager.instance.UsersData.Me.Profile.Id;
            // Records this user's profile id in the big-screen data; its completion callback opens
            // the movie.
            VRMeetingMultiplayerManager.instance.SaveBigScreenData(1, dataValue, OnSaveBigScreenDataComplete, OnSaveBigScreenDataError);
        }

        private void OnSaveMeAsPresenterFail(string data)
        {
            // If another presenter already exists, sharing is blocked by disabling the button; any
            // other error leaves the button usable for a retry.
            if (data == "ERROR_SET_PRESENTER_DATA_PRESENTER_ALREADY_EXISTED")
            {
                genieMovieMenuView.DisableShareBtn();
            }
            else
            {
                genieMovieMenuView.SetShareButtonActive(true, true);
            }
        }


        private void OnSaveBigScreenDataComplete()
        {
            // Announces the pending share before the file is opened.
            EventBus.TriggerEvent(new ScreenPreShareEvent(movieMenuModel.Filename, movieMenuModel.UnderFolder));
            Debug.Log("Movie::SetIsShare(true);");

            // isShared must be set before the open call, because the completion callbacks
            // broadcast only when isShared is true.
            SetIsShare(true);
            if (VRMeetingDebugManager.instance.UseRtspStreaming)
                OpenMovieFileRtsp(movieMenuModel.Filename, movieMenuModel.UnderFolder);
            else
                OpenMovieFileHls(movieMenuModel.Filename, movieMenuModel.UnderFolder);
        }

        private void OnSaveBigScreenDataError(string data)
        {
            Debug.LogError("[GenieMovieMenu][OnSaveBigScreenDataError] ret: " + data);
            genieMovieMenuView.SetShareButtonActive(true, true);
        }

        /// <summary>
        /// Handler that respond stop share button on Details Menu clicked.
        /// </summary>
        public void OnStopShareBtnClick()
        {
            UnShareMovie();

            //User stop this movie, stop the coroutine that waits movie finish.
            if (null != waitMovieFinishTask)
            {
                Debug.Log("[GenieMovieMenuController::OnStopShareBtnClick] User stop the movie, need to stop the waiting movie finish coroutine");
                waitMovieFinishTask.InformTaskComplete();
            }
        }
        #endregion

        #region file share

        private void SetIsShare(bool isShared)
        {
            this.isShared = isShared;
            if (isShared)
            {
                // While sharing, quitting the app runs UnShareMovieImmediately, so the close
                // request goes out with the immediate flag.
                VRMeetingAppLifeCycleManager.instance.RegisterApplicationQuitCallback(VRMeetingAppLifeCyclePriority.GenieMovieMenuController, UnShareMovieImmediately);
            }
            else
            {
                //stop thumbnail
                waitingForMonitor = false;
                //unregister app quit event
                if (null != VRMeetingAppLifeCycleManager.instance)
                    VRMeetingAppLifeCycleManager.instance.UnregisterApplicationQuitCallback(VRMeetingAppLifeCyclePriority.GenieMovieMenuController, UnShareMovieImmediately);
            }
        }

        void OnStopAllMySharing(StopAllMySharingEvent theEvent)
        {
            // Passes the event's immediate flag through to the network requests.
            UnShareMovie(theEvent.immediately);
        }

        private void OnScreenClose(VRMeetingMultiplayerScreenCloseEvent theEvent)
        {
            if (isShared)
            {
                UnShareMovie();
                genieMovieMenuView.SetShareButtonActive(true, true);
            }
            // After a screen close the share button follows the host lock: disabled when locked,
            // enabled otherwise.
            if (isHostLockShare)
            {
                genieMovieMenuView.DisableShareBtn();
            }
            else
            {
                genieMovieMenuView.EnableShareBtn();
            }
        }

        private void OnBigScreenStateChange(BigScreenStateChangeEvent theEvent)
        {
            //Enable share button when movie playing finish
            if (theEvent.stateToTransit == (int)BigScreenState.Idle)
            {
                // A return to Idle re-enables sharing, but the lock check after it runs last so a
                // host lock still wins.
                genieMovieMenuView.EnableShareBtn();
            }

            if (isHostLockShare)
            {
                genieMovieMenuView.DisableShareBtn();
            }
        }

        private void OnPresenterClearByOther(PresenterClearByOtherEvent theEvent)
        {
            // Another user cleared the presenter, so local sharing state is dropped and the button
            // follows the host lock.
            StopShareByOther();

            if (isHostLockShare)
            {
                genieMovieMenuView.DisableShareBtn();
            }
            else
            {
                genieMovieMenuView.EnableShareBtn();
            }
        }

        private void OnPresenterSetByOther(PresenterSetByOtherEvent theEvent)
        {
            Debug.Log("OnPresenterSetBy: " + theEvent.id);
            StopShareByOther();
            // Another user is now presenter, so the share button is disabled whatever the lock
            // state.
            genieMovieMenuView.DisableShareBtn();
        }

        private void OnBeingRequestedToCloseMovie(VRMeetingMultiplayerCloseMovEvent theEvent)
        {
            // A close request this user sent is ignored; only requests from other players tear
            // down the local share.
            if (!string.Equals(theEvent.senderPlayerId, VRMeetingDataManager.instance.UsersData.Me.Profile.Id))
            {          
                StopShareByOther();
            }
        }

        private void OnShareOverwritten(FileShareOverwrittenEvent theEvent)
        {
            StopShareByOther();
        }

        /// <summary>
        /// Stop sharing because of being overwritten by others
        /// </summary>
        private void StopShareByOther()
        {
            // Local-only teardown. Unlike UnShareMovie, it sends no close or presenter-state
            // messages, does not stop HLS playback and does not hide mirror cursors.
            if (isShared)
            {
                EventBus.TriggerEvent(new UnShareFileEvent(FileType.Movie));
                SetIsShare(false);
                genieMovieMenuView.SetShareButtonActive(true, true);
                genieMovieMenuView.ShowThumbnail();
            }
        }

        /// <summary>
        /// Un share immedately
        /// </summary>
        private void UnShareMovieImmediately()
        {
            UnShareMovie(true);
        }

        /// <summary>
        /// Un Share movie.
        /// </summary>
        /// <param name="immediatelyRequest">If set to <c>true</c> immediately request.</param>
        private void UnShareMovie(bool immediatelyRequest = false)
        {
            // A no-op when not shared, so repeated calls from several handlers are harmless.
            if (isShared)
            {
                HideAllMirrorCursor();
                // Clearing the flag first also unregisters the app-quit callback, so
                // UnShareMovieImmediately cannot call back into this during teardown.
                SetIsShare(false);
                Debug.Log("[GenieMovieMenuController::UnShareMovie] UseRtspStreaming : " + VRMeetingDebugManager.instance.UseRtspStreaming);
                if (VRMeetingDebugManager.instance.UseRtspStreaming)
                {
                    // Network messages are skipped if either manager instance is gone; the local
                    // events and UI reset below still run.
                    if (VRMeetingMultiplayerManager.instance && VRMeetingDataManager.instance)
                    {
                        // RTSP path: a close message with a fixed placeholder name goes to all
                        // targets.
                        VRMeetingMultiplayerManager.instance.SendCloseMovieMessage("NoFileNameInfo", NetworkTargets.ALL, immediatelyRequest);
                    }
                    EventBus.TriggerEvent(new UnShareFileEvent(FileType.Movie));
                    genieMovieMenuView.SetShareButtonActive(true, false);
                    genieMovieMenuView.ShowThumbnail();

                    genieMovieMenuView.StopMovieHls();
                }
                else
                {
                    if (VRMeetingMultiplayerManager.instance && VRMeetingDataManager.instance)
                    {
                        // HLS path: the saved presenter state is cleared with empty strings, then
                        // the close-HLS message is sent to all targets.
                        VRMeetingMultiplayerManager.instance.SaveCurrentPresenterState(string.Empty, string.Empty, immediatelyRequest, null, null);
                        VRMeetingMultiplayerManager.instance.SendCloseMovieHlsMessage("", "", NetworkTargets.ALL, immediatelyRequest);
                    }

                    // Both branches finish with the same local steps: the unshare event, a button
                    // reset, the thumbnail, and stopped HLS playback.
                    EventBus.TriggerEvent(new UnShareFileEvent(FileType.Movie));
                    genieMovieMenuView.SetShareButtonActive(true, false);
                    genieMovieMenuView.ShowThumbnail();

                    genieMovieMenuView.StopMovieHls();
                }
            }
        }
        #endregion

        #region Load movie and send network messages
        /// <summary>
        /// Opens the movie file.
        /// </summary>
        /// <param name="inFilename">In filename.</param>
        /// <param name="inUnderFolder">In under folder.</param>
        public void OpenMovieFileRtsp(string inFilename, string inUnderFolder)
        {
            // Unlike the HLS variant, this open request event is raised without a file type.
            EventBus.TriggerEvent(new OpenFileRequestEvent());
            movieMenuModel.OpenMovieFileRtsp(inFilename, inUnderFolder, OnMovieRtspComplete);
        }

        public void OpenMovieFileHls(string inFilename, string inUnderFolder)
        {
            EventBus.TriggerEvent(new OpenFileRequestEvent(FileType.Movie));
            // PauseForMonitor is set before the open call starts loading.
            movieMenuModel.PauseForMonitor = true;
            movieMenuModel.OpenMovieFileHls(inFilename, inUnderFolder, OnMovieHlsComplete);
        }

        /// <summary>
        /// Prepares the thumbnail only; it neither shares nor opens a stream.
        /// </summary>
        public void OpenThumbnail(string inFilename, string inUnderFolder)
        {
            movieMenuModel.Filename = inFilename;
            movieMenuModel.UnderFolder = inUnderFolder;
            genieMovieMenuView.ShowThumbnail();
        }

        protected override void OnMovieRtspComplete(string inStr)
        {
            // Surrounding quotes are stripped, so a response of "abc" in quotes becomes abc before
            // the base class and the checks see it.
            string url = inStr.Replace("\"", "");
            base.OnMovieRtspComplete(url);
            // Broadcasts only if still sharing and the URL starts with "rtsp". An empty or other
            // response leaves isShared true with nothing broadcast.
            if (isShared && !string.IsNullOrEmpty(url) && url.StartsWith("rtsp"))
            {
                SendSharingMovieUrl();
            }
        }

        protected override void OnMovieHlsComplete(string inStr)
        {
            Debug.Log("[GenieMovieMenuController][OnMovieHlsComplete] " + inStr);
            base.OnMovieHlsComplete(inStr);

            // The broadcast needs HLS data with a non-empty full URL and a share that is still
            // active; the user may have stopped sharing while the file was loading.
            if (isShared && null != movieMenuModel.CurrentMovieHlsData && !string.IsNullOrEmpty(movieMenuModel.CurrentMovieHlsData.GetHlsFullUrl()))
            {
                SendSharingMovieHlsUrl();

                // A wait task is created only for a positive duration; a duration of 0 creates
                // none.
                if(null != movieMenuModel.CurrentMovieHlsData && movieMenuModel.CurrentMovieHlsData.totalVideoDuration > 0)
                {
                    Debug.Log("[GenieMovieMenuController::OnMovieHlsComplete] The duration of movie is :" + movieMenuModel.CurrentMovieHlsData.totalVideoDuration + ", try to start a coroutine to wait the movie finish");

                    // The task comes from the shared GameTaskManager; this field keeps it so stop
                    // paths and OnDestroy can complete it.
                    waitMovieFinishTask = ManagerComponent<GameTaskManager>.Instance.AddGameTask<WaitMovieHlsFinishTask>();
                }

            }
        }

        private void SendSharingMovieUrl()
        {
            Debug.Log("SendPlayMovieFileRtspMessage: " + movieMenuModel.CurrentRtspUrl);
            // Local events and UI changes (share button off, thumbnail hidden) happen before the
            // network play message is sent.
            EventBus.TriggerEvent(new ShareMovieFileEvent() { filename = movieMenuModel.Filename, texture = genieMovieMenuView.GetTexture() });
            EventBus.TriggerEvent(new ShareFileEvent(FileType.Movie));
            EventBus.TriggerEvent(new ClickEvent());
            genieMovieMenuView.SetShareButtonActive(false, false);
            genieMovieMenuView.HideThumbnail();

            VRMeetingMultiplayerManager.instance.SendPlayMovieFileRtspMessage(movieMenuModel.Filename, movieMenuModel.UnderFolder, movieMenuModel.CurrentRtspUrl);
        }

        private void SendSharingMovieHlsUrl()
        {
            Debug.Log("[GenieMovieMenuController:SendSharingMovieHlsUrl] Url : " + movieMenuModel.CurrentMovieHlsData.GetHlsFullUrl());
            EventBus.TriggerEvent(new ShareMovieFileEvent() { filename = movieMenuModel.Filename, texture = genieMovieMenuView.GetTexture() });
            EventBus.TriggerEvent(new ShareFileEvent(FileType.Movie));
            EventBus.TriggerEvent(new ClickEvent());
            genieMovieMenuView.SetShareButtonActive(false, false);
            genieMovieMenuView.HideThumbnail();

            // The filename and folder come from the HLS data rather than from the model's Filename
            // and UnderFolder fields.
            VRMeetingMultiplayerManager.instance.SendPlayMovieFileHlsMessage(movieMenuModel.CurrentMovieHlsData.filename, movieMenuModel.CurrentMovieHlsData.underFolder, movieMenuModel.CurrentMovieHlsData.hlsFilePath, movieMenuModel.CurrentMovieHlsData.GetHlsFullUrl());

        }

        private void SendReplayMovieHls()
        {

            // The URL is only logged; the replay message itself carries no URL.
            Debug.Log("[GenieMovieMenuController:SendReplayMovieHls] Replay Url : " + movieMenuModel.CurrentMovieHlsData.GetHlsFullUrl());
            EventBus.TriggerEvent(new ClickEvent());

            // Other players replay whatever HLS movie they were last told to play.
            VRMeetingMultiplayerManager.instance.SendReplayMovieFileHlsMessage();
        }

        #endregion

        private void OnHotSpotPlayStop(HotSpotPlayStopEvent theEvent)
        {
            // While sharing, hotspot playback is ignored; otherwise a hotspot starting to play
            // disables the share button, and a stop changes nothing here.
            if (isShared)
                return;
            if (theEvent.toPlay)
            {
                genieMovieMenuView.DisableShareBtn();
            }
        }

        private void OnMovieHlsFinished(MovieHlsFinishEvent inEvent)
        {
            Debug.Log("[GenieMovieMenuController::OnMovieHlsFinished]");

            //Do Nothing if this menu is not shared
            if (!isShared)
                return;

            // When playback ends, the share is withdrawn and the button is made available again.
            UnShareMovie();
            genieMovieMenuView.SetShareButtonActive(true, true);
        }

        public void OnInactiveBtnClick()
        {
            EventBus.TriggerEvent(new NonselectableEvent());
        }

        void OnShareFileCommand(ShareFileCommandEvent theEvent)
        {
            // The command is honoured only by an active and enabled menu; it sets the button
            // state, then runs the same chain as a click.
            if (isActiveAndEnabled)
            {
                genieMovieMenuView.SetShareButtonActive(false, true);
                OnShareBtnClick();
            }
        }

        private void OnWaitForRequest(WaitForRequestEvent theEvent)
        {
            // A start of waiting is handed to the view; an end of waiting re-enables the back
            // button.
            if (theEvent.startWaiting)
            {
                genieMovieMenuView.OnWaitForRequest();
            }
            else
            {
                genieMovieMenuView.SetBackButtonActive(true);
            }
        }
        private void OnHostControlBeRequestedToLockShareEvent(HostControlBeRequestedToLockShareEvent inEvent)
        {
            Debug.Log("[GenieMovieMenuController][OnHostControlBeRequestedToLockShareEvent] lock : " + inEvent.isLock);

            // The flag is stored before acting so later handlers such as OnScreenClose and
            // OnBigScreenStateChange see the new lock.
            isHostLockShare = inEvent.isLock;

            if (inEvent.isLock)
            {
                // A lock while sharing forces an unshare before the button is disabled.
                if (isShared)
                {
                    UnShareMovie();
                    genieMovieMenuView.SetShareButtonActive(true, true);
                }

                genieMovieMenuView.DisableShareBtn();
            }
            else
            {
                genieMovieMenuView.EnableShareBtn();
            }
        }

        private void OnHostControlUpdateUiShareStatusEvent(HostControlUpdateUiShareStatusEvent inEvent)
        {
            Debug.Log("[GenieMovieMenuController][OnHostControlUpdateUiShareStatusEvent] lock :" + inEvent.isBeLockedShare);

            // Only the locked case updates the button here; an unlocked status leaves it as it is,
            // unlike OnHostControlBeRequestedToLockShareEvent.
            isHostLockShare = inEvent.isBeLockedShare;
            if (isHostLockShare)
            {
                genieMovieMenuView.DisableShareBtn();
            }
        }

        void OnLaserPenDestroy(DestroyMirrorCursorEvent theEvent)
        {
            // Cursor destruction is forwarded whether or not a share is active.
            genieMovieMenuView.OnLaserPenDestroy(theEvent);
        }

        void OnMirrorLaserPenCursorEvent(MirrorLaserPenCursorEvent theEvent)
        {
            // Mirrored laser pen cursors are drawn only on a movie this user is sharing.
            if (isShared)
                genieMovieMenuView.OnMirrorLaserPenCursorEvent(theEvent);
        }

        void HideAllMirrorCursor()
        {
            genieMovieMenuView.HideAllMirrorCursor();
        }
    }
}
