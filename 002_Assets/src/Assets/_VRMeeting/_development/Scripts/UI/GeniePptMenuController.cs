/*
 * Drives a slide-viewer menu on the big screen: pages are shown locally as images, and the local
 * user can share the presentation to others over one of two streaming paths, chosen by
 * VRMeetingDebugManager.UseRtspStreaming. Start subscribes to event-bus events and wires the
 * view's buttons, and OnDestroy unsubscribes and unshares. Sharing runs as a chain of callbacks:
 * claim the presenter role, save big-screen data, then open the file for streaming. The isShared
 * flag decides whether page changes, laser-pen mirroring and teardown act on the shared stream or
 * only on the local view, and isHostLockShare keeps the share button disabled while the host has
 * locked sharing.
 */
using ClientCommon;
using CommonComponent;
using JalveVik;
using System;
using UnityEngine;
using UnityEngine.Events;
using VRMeeting.Events;
using VRMeeting.Events.Multiplayer;
using VRMeeting.Events.RoomControl;
using VRMeeting.Events.UI;
using VRMeeting.Multiplayer;

namespace VRMeeting.Menu
{
    public class GeniePptMenuController : PptMenuController, ISharingMenu
    {
        /// <summary>
        /// Typed view, set from SetMenuView by an 'as' cast. Most methods dereference it without a
        /// null check, so the view handed to SetMenuView must be a GeniePptMenuView.
        /// </summary>
        GeniePptMenuView pptViewerMenuView = null;

        /// <summary>
        /// True from the end of the share chain (OnSaveBigScreenDataComplete) until an unshare. It
        /// is changed only through SetIsShare, so the quit-callback registration stays in step with
        /// it.
        /// </summary>
        private bool isShared = false;

        /// <summary>
        /// Host lock state, written only by the two host-control handlers. OnBigScreenStateChange
        /// and OnPresenterClearByOther read it so that re-enabling the share button never overrides
        /// a lock.
        /// </summary>
        private bool isHostLockShare = false;

        protected override void SetMenuView(MenuView view)
        {
            base.SetMenuView(view);

            // The 'as' cast yields null for any other view type instead of throwing.
            pptViewerMenuView = view as GeniePptMenuView;
        }

        /// <summary>
        /// Tears down this menu's share when another share takes the screen. It is a no-op unless
        /// sharing. On the second streaming path the close success goes straight to the model's
        /// OnClosePptComplete, not OnClosePptHlsRequestComplete, so the local page is not reloaded
        /// here.
        /// </summary>
        public virtual void ReplaceSharing()
        {
            if (!isShared)
            {
                return;
            }
            Debug.Log("Ppt::ReplaceSharing");
            VRMeetingMultiplayerManager.instance.CleanCurrentPresentationState(false);
            if (VRMeetingDebugManager.instance.UseRtspStreaming)
            {
                pptViewerModel.ClosePptRtsp();
            }
            else
            {
                var movieTexture = ManagerComponent<MovieTextureManager>.Instance.Get(MovieTextureDefRestricted.BigScreen);
                if (movieTexture)
                {
                    Debug.Log("Ppt::ReplaceSharing::MovieTexture::Stop");
                    movieTexture.Stop();
                    // The texture is detached only when the display object exists.
                    if (pptViewerMenuView.GetDisplayGameObj() != null)
                    {
                        movieTexture.RemoveVideoTexture(pptViewerMenuView.GetDisplayGameObj());
                    }
                }

                pptViewerModel.ClosePptHls(false, new CallbackDefs.StringDelegate(pptViewerModel.OnClosePptComplete), new CallbackDefs.StringDelegate(OnClosePptHlsRequestError));
            }

            // isShared is still true at this point, so StopShareByOtherUser raises
            // UnShareFileEvent, clears the flag and restores the share button.
            StopShareByOtherUser();
        }

        /// <summary>
        /// Every subscription made here has a matching StopListeningEvent in OnDestroy. The menu
        /// handlers therefore stop firing once this component is destroyed.
        /// </summary>
        protected override void Start()
        {
            Debug.Log("[GeniePptMenuController][Start]");

            base.Start();

            EventBus.StartListeningEvent<VRMeetingMultiplayerScreenCloseEvent>(OnScreenClose);
            EventBus.StartListeningEvent<StopAllMySharingEvent>(OnStopAllMySharing);
            EventBus.StartListeningEvent<VRMeetingMultiplayerClosePptEvent>(OnBeingRequestedToClosePpt);
            EventBus.StartListeningEvent<FileShareOverwrittenEvent>(OnShareOverwritten);
            EventBus.StartListeningEvent<HotSpotPlayStopEvent>(OnHotSpotPlayStop);
            EventBus.StartListeningEvent<WaitForRequestEvent>(OnWaitForRequest);
            EventBus.StartListeningEvent<PresenterClearByOtherEvent>(OnPresenterClearByOther);
            EventBus.StartListeningEvent<PresenterSetByOtherEvent>(OnPresenterSetByOther);
            EventBus.StartListeningEvent<ShareFileCommandEvent>(OnShareFileCommand);
            EventBus.StartListeningEvent<PptPageChangeEvent>(OnPptPageChangeCommand);
            EventBus.StartListeningEvent<BigScreenStateChangeEvent>(OnBigScreenStateChange);
            EventBus.StartListeningEvent<Events.HostControl.HostControlBeRequestedToLockShareEvent>(OnHostControlBeRequestedToLockShareEvent);
            EventBus.StartListeningEvent<Events.HostControl.HostControlUpdateUiShareStatusEvent>(OnHostControlUpdateUiShareStatusEvent);
            EventBus.StartListeningEvent<Events.LaserPen.MirrorLaserPenCursorEvent>(OnMirrorLaserPenCursorEvent);
            EventBus.StartListeningEvent<Events.LaserPen.DestroyMirrorCursorEvent>(OnLaserPenDestroy);

            // register button events
            pptViewerMenuView.CreateBackBtn(OnBackBtnClicked, OnPageDownInactiveBtnClick);
            // Each button takes an active callback and an inactive callback. All the inactive
            // callbacks only raise NonselectableEvent.
            pptViewerMenuView.CreatePrevPageBtn(OnPageUpBtnClick, OnPageUpInactiveBtnClick);
            pptViewerMenuView.CreateNextPageBtn(OnPageDownBtnClick, OnPageDownInactiveBtnClick);
            pptViewerMenuView.CreateReplayPageBtn(OnPageReplayBtnClick, OnPageDownInactiveBtnClick);
            pptViewerMenuView.CreateShareBtn(OnHlsShareBtnClick, OnStopShareBtnClick);

            // register return hotspot image
            EventBus.StartListeningEvent<ReturnHotSpotImgEvent>(OnReturnHotSpotImg);

            // Both triggers follow the subscriptions above. A share-status reply raised while this
            // runs is therefore already handled by OnHostControlUpdateUiShareStatusEvent, which
            // sets isHostLockShare.
            EventBus.TriggerEvent(new BigScreenSharingMenuSpawnEvent());
            EventBus.TriggerEvent(new Events.HostControl.HostControlUiRequestShareStatusEvent());
        }

        /// <summary>
        /// Reverses the page-change path, which detaches the video texture and raises
        /// DuplicateHotSpotImgEvent. Here the scale is reset to 1 and the big-screen movie texture
        /// is bound back to the display object.
        /// </summary>
        private void OnReturnHotSpotImg(ReturnHotSpotImgEvent inEvent)
        {
            Debug.Log("[GeniePptMenuController::OnReturnHotSpotImg]");

            pptViewerMenuView.SetScreenScale(new Vector3(1, 1, 1));
            MovieTexture movieTexture = ManagerComponent<MovieTextureManager>.Instance.Get(MovieTextureDefRestricted.BigScreen);
            if (null != movieTexture)
            {
                movieTexture.SetTextureToVideoTexture(pptViewerMenuView.GetDisplayGameObj());
            }
        }

        /// <summary>
        /// Listeners are removed first, then UnSharePpt runs, so a menu destroyed while sharing
        /// still tells the others and closes its stream before base.OnDestroy.
        /// </summary>
        protected override void OnDestroy()
        {
            Debug.Log("GeniePptMenuController::OnDestroy");

            EventBus.StopListeningEvent<VRMeetingMultiplayerScreenCloseEvent>(OnScreenClose);
            EventBus.StopListeningEvent<StopAllMySharingEvent>(OnStopAllMySharing);
            EventBus.StopListeningEvent<VRMeetingMultiplayerClosePptEvent>(OnBeingRequestedToClosePpt);
            EventBus.StopListeningEvent<FileShareOverwrittenEvent>(OnShareOverwritten);
            EventBus.StopListeningEvent<HotSpotPlayStopEvent>(OnHotSpotPlayStop);
            EventBus.StopListeningEvent<WaitForRequestEvent>(OnWaitForRequest);
            EventBus.StopListeningEvent<PresenterClearByOtherEvent>(OnPresenterClearByOther);
            EventBus.StopListeningEvent<PresenterSetByOtherEvent>(OnPresenterSetByOther);
            EventBus.StopListeningEvent<ShareFileCommandEvent>(OnShareFileCommand);
            EventBus.StopListeningEvent<PptPageChangeEvent>(OnPptPageChangeCommand);
            EventBus.StopListeningEvent<BigScreenStateChangeEvent>(OnBigScreenStateChange);
            EventBus.StopListeningEvent<Events.HostControl.HostControlBeRequestedToLockShareEvent>(OnHostControlBeRequestedToLockShareEvent);
            EventBus.StopListeningEvent<Events.HostControl.HostControlUpdateUiShareStatusEvent>(OnHostControlUpdateUiShareStatusEvent);
            EventBus.StopListeningEvent<Events.LaserPen.MirrorLaserPenCursorEvent>(OnMirrorLaserPenCursorEvent);
            EventBus.StopListeningEvent<Events.LaserPen.DestroyMirrorCursorEvent>(OnLaserPenDestroy);

            UnSharePpt();

            if (!VRMeetingDebugManager.instance.UseRtspStreaming)
            {
                EventBus.StopListeningEvent<ReturnHotSpotImgEvent>(OnReturnHotSpotImg);
            }

            base.OnDestroy();
        }
        
        // callbacks
        // EventBus 事件的處理 func
        private void OnPptPageChangeCommand(PptPageChangeEvent theEvent)
        {
            // Page commands from the event bus take the same path as local button clicks.
            OnPageChangeBtnClick(theEvent.pageAct);
        }

        // UI 事件的處理 func

        public void OnBackBtnClicked()
        {
            // When sharing, the share is stopped and the share button restored before the close
            // event is raised. The event carries this controller so the receiver knows which menu
            // to close.
            if (isShared)
            {
                UnSharePpt();
                pptViewerMenuView.SetShareButtonActive(true);
            }
            EventBus.TriggerEvent(new BigScreenSharingMenuCloseBtnClickedEvent(this));
        }

        // other btn click callbacks
        public void OnPageUpBtnClick()
        {
            OnPageChangeBtnClick(PptMenuModel.PageAct.PagePrev);

        }
        public void OnPageUpInactiveBtnClick()
        {
            EventBus.TriggerEvent(new NonselectableEvent());
        }
        public void OnPageDownBtnClick()
        {
            OnPageChangeBtnClick(PptMenuModel.PageAct.PageNext);
        }
        public void OnPageDownInactiveBtnClick()
        {
            EventBus.TriggerEvent(new NonselectableEvent());
        }
        public void OnPageReplayBtnClick()
        {
            OnPageChangeBtnClick(PptMenuModel.PageAct.PageReplay);
        }
        public void OnPageReplayInactiveBtnClick()
        {
            EventBus.TriggerEvent(new NonselectableEvent());
        }
        /// <summary>
        /// The model updates the page index first, and both branches read that new index. While
        /// shared, the new page is requested on the stream, the video texture is detached and the
        /// hotspot image is duplicated. OnPptChangePageHlsComplete handles the reply. When not
        /// shared, ShowPpt loads the image for the new index.
        /// </summary>
        private void OnPageChangeBtnClick(PptMenuModel.PageAct pageAct)
        {
            Debug.Log("[GeniePptMenuController::onPageChangeBtnClick] Act:" + pageAct.ToString());

            pptViewerModel.UpdatePageInfo(pageAct);
            EventBus.TriggerEvent(new ClickEvent());

            if (isShared)
            {
                EventBus.TriggerEvent(new RequestPptPageEvent());
                pptViewerModel.RequestPptPageIndexHls(new CallbackDefs.StringDelegate(OnPptChangePageHlsComplete));
                var movieTexture = ManagerComponent<MovieTextureManager>.Instance.Get(MovieTextureDefRestricted.BigScreen);
                if (null != movieTexture)
                {
                    movieTexture.RemoveVideoTexture(pptViewerMenuView.GetDisplayGameObj());
                }
                EventBus.TriggerEvent(new DuplicateHotSpotImgEvent());
            }
            else
            {
                Debug.Log("[GeniePptMenuController::onPageChangeBtnClick] Try to get ppt image file, filename : " + pptViewerModel.Filename + "  index : " + pptViewerModel.CurrentPageIndex.ToString());
                ShowPpt(pptViewerModel.Filename, pptViewerModel.CurrentPageIndex);
            }
        }

        /// <summary>
        /// Page indices are 1-based. For example, page 1 of 5 disables Previous and enables Next.
        /// Page 5 of 5 enables Previous and disables Next. Page 1 of 1 disables both. The view
        /// check is Unity's lifetime check, so this does nothing after the view is destroyed.
        /// </summary>
        private void UpdateButtonStatus()
        {
            if (pptViewerMenuView)
            {
                pptViewerMenuView.UpdatePageNumText(pptViewerModel.CurrentPageIndex, pptViewerModel.TotalPageNum);
                pptViewerMenuView.SetPreviousPageButtonActive(pptViewerModel.CurrentPageIndex > 1);
                pptViewerMenuView.SetNextPageButtonActive(pptViewerModel.CurrentPageIndex < pptViewerModel.TotalPageNum);
                pptViewerMenuView.SetReloadPageButtonActive(true);
                pptViewerMenuView.SetBackButtonActive(true);
            }
        }

        /// <summary>
        /// Remote share commands are honored only while this component is active and enabled. The
        /// button is hidden before the share chain starts.
        /// </summary>
        private void OnShareFileCommand(ShareFileCommandEvent theEvent)
        {
            if (isActiveAndEnabled)
            {
                pptViewerMenuView.SetShareButtonActive(false);
                OnHlsShareBtnClick();
            }
        }

        // other btn click callbacks
        public void OnHlsShareBtnClick()
        {
            // Step one of sharing: claim the presenter role. On success the chain goes on to
            // OnSaveMeAsPresenterSuceed, and on failure to OnSaveMeAsPresenterFail.
            MenuUtil.SaveMeAsPresenter(OnSaveMeAsPresenterSuceed, OnSaveMeAsPresenterFail);
        }

        private void OnSaveMeAsPresenterSuceed()
        {
            // Step two: store big-screen data with the local user's profile id as presenter. On
            // success OnSaveBigScreenDataComplete runs.
            string presenterId = VRMeetingDataManager.instance.UsersData.Me.Profile.Id;
            VRMeetingMultiplayerManager.instance.SaveBigScreenData(1, presenterId, OnSaveBigScreenDataComplete, OnSaveBigScreenDataError);
        }

        private void OnSaveMeAsPresenterFail(string data)
        {
            // This error string means someone else already holds the presenter role, so the button
            // is disabled instead of restored. Any other failure restores the button so the user
            // can retry.
            if (data == "ERROR_SET_PRESENTER_DATA_PRESENTER_ALREADY_EXISTED")
            {
                pptViewerMenuView.DisableShareBtn();
            }
            else
            {
                pptViewerMenuView.SetShareButtonActive(true);
            }
        }

        private void OnSaveBigScreenDataComplete()
        {
            Debug.Log("[GeniePptMenuController::OnHlsShareBtnClick]");

            // Step three: raise ScreenPreShareEvent, then set the flag, which registers the quit
            // callback. Then open the file for streaming at the current page index, with the
            // result going to OnSharePptHlsComplete.
            EventBus.TriggerEvent(new ScreenPreShareEvent(pptViewerModel.Filename, pptViewerModel.UnderFolder));

            Debug.Log("Ppt::SetIsShare(true);");
            SetIsShare(true);
            EventBus.TriggerEvent(new ShareFileRequestEvent());
            pptViewerModel.OpenPptFileHls(pptViewerModel.Filename, pptViewerModel.UnderFolder, pptViewerModel.CurrentPageIndex, new CallbackDefs.StringDelegate(OnSharePptHlsComplete));
            EventBus.TriggerEvent(new ClickEvent());
            EventBus.TriggerEvent(new ShareFileEvent(FileType.PowerPoint));
            pptViewerMenuView.SetShareButtonActive(false, false);
        }
        
        private void OnSaveBigScreenDataError(string data)
        {
            Debug.LogError("[GeniePptMenu][OnSaveBigScreenDataError] ret: " + data);
            // The button comes back so the user can try sharing again.
            pptViewerMenuView.SetShareButtonActive(true);
        }
        
        public void OnStopShareBtnClick()
        {
            EventBus.TriggerEvent(new ClickEvent());
            UnSharePpt();
        }

        /// <summary>
        /// While sharing, UnSharePptImmediately is registered as a quit callback so an app exit
        /// still unshares. Unregistering checks for a null lifecycle manager because the instance
        /// may be gone during teardown.
        /// </summary>
        private void SetIsShare(bool inIsShared)
        {
            isShared = inIsShared;
            if (inIsShared)
            {
                VRMeetingAppLifeCycleManager.instance.RegisterApplicationQuitCallback(VRMeetingAppLifeCyclePriority.GeniePptMenuController, UnSharePptImmediately);
            }
            else if (null != VRMeetingAppLifeCycleManager.instance)
            {
                VRMeetingAppLifeCycleManager.instance.UnregisterApplicationQuitCallback(VRMeetingAppLifeCyclePriority.GeniePptMenuController, UnSharePptImmediately);
            }
        }
        void OnStopAllMySharing(StopAllMySharingEvent theEvent)
        {
            // The event's immediately flag is passed through to the close request.
            UnSharePpt(theEvent.immediately);
        }
        /// <summary>
        /// An active share is stopped without the immediate flag, and the share button is enabled
        /// afterwards in every case.
        /// </summary>
        private void OnScreenClose(VRMeetingMultiplayerScreenCloseEvent theEvent)
        {
            Debug.Log("[GeniePptMenuController::OnScreenClose]");
            if (isShared)
            {
                UnSharePpt(false);
                pptViewerMenuView.SetShareButtonActive(true);
            }
            pptViewerMenuView.EnableShareBtn();
        }
        private void OnBigScreenStateChange(BigScreenStateChangeEvent theEvent)
        {
            // State 2 enables the share button. The host-lock check comes after it, so a lock
            // always wins.
            if (theEvent.stateToTransit == 2)
            {
                pptViewerMenuView.EnableShareBtn();
            }

            if (isHostLockShare)
            {
                pptViewerMenuView.DisableShareBtn();
            }
        }
        private void OnPresenterClearByOther(PresenterClearByOtherEvent theEvent)
        {
            // Another user cleared the presenter, so the local share state is reset. The button is
            // enabled again unless the host has locked sharing.
            StopShareByOtherUser();
            if (isHostLockShare)
            {
                pptViewerMenuView.DisableShareBtn();
            }
            else
            {
                pptViewerMenuView.EnableShareBtn();
            }
        }
        private void OnPresenterSetByOther(PresenterSetByOtherEvent theEvent)
        {
            Debug.Log("OnPresenterSetBy: " + theEvent.id);
            // Another user is now presenter, so any local share is dropped. The share button stays
            // disabled until the presenter is cleared or the screen is closed.
            StopShareByOtherUser();
            pptViewerMenuView.DisableShareBtn();
        }
        private void OnBeingRequestedToClosePpt(VRMeetingMultiplayerClosePptEvent inEvent)
        {
            Debug.Log("[GeniePptMenuController::OnBeingRequestedToClosePpt], sender player id : " + inEvent.senderPlayerId + " self id : " + VRMeetingDataManager.instance.UsersData.Me.Profile.Id);
            // Close requests sent by the local user are ignored. String.Equals compares ordinally.
            if (!String.Equals(inEvent.senderPlayerId, VRMeetingDataManager.instance.UsersData.Me.Profile.Id))
            {
                StopShareByOtherUser();
            }
        }
        private void OnShareOverwritten(FileShareOverwrittenEvent theEvent)
        {
            StopShareByOtherUser();
        }
        /// <summary>
        /// Resets local sharing state only. Unlike UnSharePpt, it sends no network message, saves
        /// no presenter state and closes no stream. It does nothing when not sharing.
        /// </summary>
        private void StopShareByOtherUser()
        {
            Debug.Log("[GeniePptMenuController::StopShareByOtherUser]");
            if (isShared)
            {
                EventBus.TriggerEvent(new UnShareFileEvent(FileType.PowerPoint));
                SetIsShare(false);
                pptViewerMenuView.SetShareButtonActive(true);
            }
        }

        /// <summary>
        /// This is the registered quit callback. It forces an immediate close request because the
        /// app is exiting.
        /// </summary>
        private void UnSharePptImmediately()
        {
            Debug.Log("[GeniePptMenuController::UnSharePptImmediately]");
            UnSharePpt(true);
        }

        /// <summary>
        /// Success path of the stream close started in UnSharePpt. The model is notified, the
        /// unshare events are raised and the UI is reset. Then the current page is reloaded as a
        /// local image, so viewing goes on from the page that was last shared.
        /// </summary>
        private void OnClosePptHlsRequestComplete(string in_str)
        {
            pptViewerModel.OnClosePptComplete(in_str);

            EventBus.TriggerEvent(new UnsharePptHlsEvent(0));
            EventBus.TriggerEvent(new UnShareFileEvent(FileType.PowerPoint));
            SetIsShare(false);
            pptViewerMenuView.SetShareButtonActive(true, false);
            pptViewerMenuView.SetScreenScale(new Vector3(1, 1, 1));
            Debug.Log("[GeniePptMenuController::OnClosePptHlsRequestComplete] current page index : " + pptViewerModel.CurrentPageIndex.ToString());
            ShowPpt(pptViewerModel.Filename, pptViewerModel.CurrentPageIndex);
        }

        /// <summary>
        /// isShared was already cleared in UnSharePpt, so this only notifies the model and raises
        /// UnShareFileEvent.
        /// </summary>
        private void OnClosePptHlsRequestError(string inErr)
        {
            Debug.LogError("[GeniePptMenuContrller::OnClosePptHlsRequestError] Error: " + inErr);
            pptViewerModel.OnClosePptError(inErr);
            EventBus.TriggerEvent(new UnShareFileEvent(FileType.PowerPoint));
        }

        /// <summary>
        /// Guarded by isShared, so calling it again is a no-op. Cursors are hidden and the flag is
        /// cleared before any network call. The first path clears the presenter state, sends a
        /// close message to ALL and resets the UI at once. The second path clears the presenter
        /// state, sends an unshare message to OTHERS, detaches the video texture and closes the
        /// stream; its callbacks finish the UI reset.
        /// </summary>
        private void UnSharePpt(bool immediatelyRequest = false)
        {
            Debug.Log("[GeniePptMenuController::UnSharePpt] isShared: " + isShared);
            if (isShared)
            {
                HideAllMirrorCursor();

                SetIsShare(false);
                if (VRMeetingDebugManager.instance.UseRtspStreaming)
                {
                    // On this path, missing managers are skipped without logging, but the local UI
                    // is still reset.
                    if (VRMeetingMultiplayerManager.instance && VRMeetingDataManager.instance)
                    {
                        VRMeetingMultiplayerManager.instance.SaveCurrentPresenterState(string.Empty, string.Empty, immediatelyRequest);
                        VRMeetingMultiplayerManager.instance.SendClosePptMessage("NoFileNameInfo", NetworkTargets.ALL, immediatelyRequest);
                    }
                    
                    EventBus.TriggerEvent(new UnShareFileEvent(FileType.PowerPoint));
                    pptViewerMenuView.SetShareButtonActive(true, false);
                    pptViewerModel.ClosePptRtsp();
                }
                else
                {
                    if (null != VRMeetingMultiplayerManager.instance && null != VRMeetingDataManager.instance)
                    {
                        Debug.Log("[GeniePptMenuController::UnSharePpt] Try to send message to other users that the PPT unshared");
                        VRMeetingMultiplayerManager.instance.SaveCurrentPresenterState(string.Empty, string.Empty, immediatelyRequest);
                        VRMeetingMultiplayerManager.instance.SendUnSharePptHlsMessage(NetworkTargets.OTHERS);
                    }
                    else
                    {
                        Debug.LogError("[GeniePptMenuController::UnSharePpt] The VRMeetingMultiplayerManager or VRMeetingDataManager is null");
                    }

                    MovieTexture movieTexture = ManagerComponent<MovieTextureManager>.Instance.Get(MovieTextureDefRestricted.BigScreen);
                    if (null != movieTexture)
                    {
                        movieTexture.RemoveVideoTexture(pptViewerMenuView.GetDisplayGameObj());
                    }
                    pptViewerModel.ClosePptHls(immediatelyRequest, new CallbackDefs.StringDelegate(OnClosePptHlsRequestComplete), new CallbackDefs.StringDelegate(OnClosePptHlsRequestError));
                }
            }
        }

        /// <summary>
        /// Entry point for opening a file. It raises OpenFileRequestEvent and downloads the first
        /// page image, which arrives in OnOpenPptAndGetTextureComplete.
        /// </summary>
        public void OpenPptFile(string filename, string underFolder)
        {
            Debug.Log("[GeniePptMenuController::OpenPptFile] file name : " + filename + "   under folder : " + underFolder);
            EventBus.TriggerEvent(new OpenFileRequestEvent(FileType.PowerPoint));
            pptViewerModel.OpenPptFile(filename, underFolder, new WebRequestDownloadComplete(OnOpenPptAndGetTextureComplete));
        }

        /// <summary>
        /// The page image arrives: it is shown and the buttons are recomputed. While shared, the
        /// page index is then requested on the stream. Otherwise the status-complete event closes
        /// the request. PptStatusCompleteEvent is still raised when the view is null, so listeners
        /// waiting on it are released.
        /// </summary>
        void OnPptChangePageImageComplete(byte[] inData, string inPath)
        {
            if (pptViewerMenuView != null)
            {
                pptViewerMenuView.SetDisplayTexture(inData);
                UpdateButtonStatus();

                if (!isShared)
                {
                    EventBus.TriggerEvent(new PptStatusCompleteEvent());
                }
                else
                {
                    pptViewerModel.RequestPptPageIndexHls(new CallbackDefs.StringDelegate(OnPptChangePageHlsComplete));
                }

            }
            else
            {
                EventBus.TriggerEvent(new PptStatusCompleteEvent());
                Debug.LogError("PPT menu view is null");
            }
        }

        /// <summary>
        /// UpdateButtonStatus depends on TotalPageNum, so the buttons are refreshed once the page
        /// count reply has been applied by the base class.
        /// </summary>
        protected override void OnGetPptTotalPageNumRequestComplete(string str)
        {
            base.OnGetPptTotalPageNumRequestComplete(str);

            UpdateButtonStatus();
        }

        /// <summary>
        /// Starts the total-page request, shows the first image and, while shared, sends the
        /// filename and texture in SharePptRtspEvent. The buttons are updated here with whatever
        /// total the model holds now, and again when the page count arrives.
        /// </summary>
        void OnOpenPptAndGetTextureComplete(byte[] inData, string inPath)
        {
            Debug.Log("[GeniePptMenuController::OnOpenPptAndGetTextureComplete] Path : " + inPath);
            pptViewerModel.GetPptTotalPageNum(new CallbackDefs.StringDelegate(OnGetPptTotalPageNumRequestComplete));

            if (pptViewerMenuView != null)
            {
                pptViewerMenuView.SetDisplayTexture(inData);
                if (isShared)
                {
                    EventBus.TriggerEvent(new SharePptRtspEvent()
                    {
                        filename = inPath,
                        texture = pptViewerMenuView.GetTexture()
                    });
                }
            }

            EventBus.TriggerEvent(new PptStatusCompleteEvent());
            UpdateButtonStatus();
        }

        /// <summary>
        /// Hotspot changes are ignored while sharing. Otherwise a hotspot that starts playing
        /// disables the share button. Stopping one does not re-enable it here.
        /// </summary>
        private void OnHotSpotPlayStop(HotSpotPlayStopEvent theEvent)
        {
            Debug.Log("[GeniePptMenuController::OnHotSpotPlayStop] isShared : " + isShared);
            if (isShared)
            {
                return;
            }
            if (theEvent.toPlay)
            {
                pptViewerMenuView.DisableShareBtn();
            }
        }

        /// <summary>
        /// The view switches to its waiting state when a wait starts. When the wait ends, the
        /// buttons are recomputed from the model's page numbers.
        /// </summary>
        private void OnWaitForRequest(WaitForRequestEvent theEvent)
        {
            if (theEvent.startWaiting)
            {
                pptViewerMenuView.OnWaitForRequest();
            }
            else
            {
                UpdateButtonStatus();
            }
        }

        /// <summary>
        /// A lock stops any local share first, then disables the button. An unlock enables the
        /// button without checking other state.
        /// </summary>
        private void OnHostControlBeRequestedToLockShareEvent(Events.HostControl.HostControlBeRequestedToLockShareEvent inEvent)
        {
            Debug.Log("[GeniePptMenuController][OnHostControlBeRequestedToLockShareEvent] lock : " + inEvent.isLock);
            isHostLockShare = inEvent.isLock;
            if (inEvent.isLock)
            {
                if (isShared)
                {
                    UnSharePpt();
                    pptViewerMenuView.SetShareButtonActive(true);
                }
                pptViewerMenuView.DisableShareBtn();
            }
            else
            {
                pptViewerMenuView.EnableShareBtn();
            }
        }

        /// <summary>
        /// This handler only disables. A false value updates the flag but leaves the button as it
        /// is.
        /// </summary>
        private void OnHostControlUpdateUiShareStatusEvent(Events.HostControl.HostControlUpdateUiShareStatusEvent inEvent)
        {
            Debug.Log("[GeniePptMenuController][OnHostControlUpdateUiShareStatusEvent] lock :" + inEvent.isBeLockedShare);
            isHostLockShare = inEvent.isBeLockedShare;
            if (isHostLockShare)
            {
                pptViewerMenuView.DisableShareBtn();
            }
        }

        void OnLaserPenDestroy(Events.LaserPen.DestroyMirrorCursorEvent theEvent)
        {
            pptViewerMenuView.OnLaserPenDestroy(theEvent);
        }
        /// <summary>
        /// Mirrored laser-pen cursors are shown only while sharing. Destroy events are always
        /// passed on so that no stale cursors remain.
        /// </summary>
        void OnMirrorLaserPenCursorEvent(Events.LaserPen.MirrorLaserPenCursorEvent theEvent)
        {
            if (isShared)
            {
                pptViewerMenuView.OnMirrorLaserPenCursorEvent(theEvent);
            }
        }
        void HideAllMirrorCursor()
        {
            pptViewerMenuView.HideAllMirrorCursor();
        }
    }
}
