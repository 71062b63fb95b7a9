/*
 * Runs the PDF menu on the big screen: it opens a file through pdfViewerModel, shows the page
 * texture through pdfViewerMenuView, and turns sharing on and off. Sharing starts with a chain of
 * callbacks: claim the presenter role, save big-screen data, set isShared, push the PDF status to
 * the server, then broadcast to other users. Unsharing runs in reverse, clearing isShared first.
 * While isShared is true, page changes and camera moves are also pushed to the server and
 * broadcast. Start subscribes to EventBus events and builds the buttons, and OnDestroy
 * unsubscribes the same handlers and then unshares.
 */
using UnityEngine;
using UnityEngine.Events;
using CommonComponent;
using VRMeeting.Events;
using VRMeeting.Multiplayer;
using VRMeeting.Events.UI;
using VRMeeting.Events.RoomDataEvents;
using VRMeeting.Events.RoomControl;
using VRMeeting.Data;
using VRMeeting.Util;

namespace VRMeeting.Menu
{
    public class GeniePdfMenuController : PdfMenuController, ISharingMenu
    {
        /// <summary>
        /// Set by SetMenuView through an `as` cast, so it is null when the view is not a
        /// GeniePdfMenuView. Start dereferences it without a check, so it must be set before Start
        /// runs.
        /// </summary>
        private GeniePdfMenuView pdfViewerMenuView;
        /// <summary>
        /// Last camera position and scale pushed to the server.
        /// OnUserInteractWithScreenContentFinished compares against it to skip unchanged views.
        /// Start seeds it from the live camera, so the (0, 0, 1) default only lasts until then.
        /// </summary>
        private ScaledViewer.CamStatus previousCamStatus = new ScaledViewer.CamStatus(0.0f, 0.0f, 1.0f);
        /// <summary>
        /// Changed only through SetIsShare. It becomes true in OnSaveBigScreenDataComplete and
        /// false on unshare, on a share-status error, or when another user takes over.
        /// </summary>
        private bool isShared;
        /// <summary>
        /// Set by the two host-control handlers and read wherever the share button is re-enabled,
        /// so a host lock keeps that button disabled.
        /// </summary>
        private bool isHostLockShare;

        /// <summary>
        /// Ends sharing only on this client. It closes with isShared false, then StopShareByOther
        /// resets the flag and the button. Unlike UnSharePdf, it does not clear the presenter state
        /// or send an unshare message to others.
        /// </summary>
        public virtual void ReplaceSharing()
        {
            if (isShared)
            {
                Debug.Log("GeniePdfMenuController::ReplaceSharing");
                //Close the file without request to server
                pdfViewerModel.ClosePdf(isShared: false, isImmediately: false, new CallbackDefs.StringDelegate(pdfViewerModel.OnClosePdfComplete), new CallbackDefs.StringDelegate(OnSetPdfUnShareStatusError));
                StopShareByOther();
            }
        }

        /// <summary>
        /// Every handler subscribed here has a matching unsubscribe in OnDestroy. Keep the two
        /// lists in step when adding events.
        /// </summary>
        protected override void Start()
        {
            base.Start();
            // Event listeners
            EventBus.StartListeningEvent<VRMeeting.Events.Multiplayer.VRMeetingMultiplayerScreenCloseEvent>(OnScreenClose);
            EventBus.StartListeningEvent<VRMeeting.Events.StopAllMySharingEvent>(OnStopAllMySharing);
            EventBus.StartListeningEvent<VRMeeting.Events.PresenterClearByOtherEvent>(OnPresenterClearByOther);
            EventBus.StartListeningEvent<VRMeeting.Events.PresenterSetByOtherEvent>(OnPresenterSetByOther);
            EventBus.StartListeningEvent<ScreenContentInteractFinishedEvent>(OnUserInteractWithScreenContentFinished);
            EventBus.StartListeningEvent<ShareFileCommandEvent>(OnShareFileCommand);
            EventBus.StartListeningEvent<PdfPageDownEvent>(OnPageDown);
            EventBus.StartListeningEvent<PdfPageUpEvent>(OnPageUp);
            EventBus.StartListeningEvent<HotSpotPlayStopEvent>(OnHotSpotPlayStop);
            EventBus.StartListeningEvent<BigScreenStateChangeEvent>(OnBigScreenStateChange);
            EventBus.StartListeningEvent<WaitForRequestEvent>(OnWaitForRequest);
            EventBus.StartListeningEvent<VRMeeting.Events.HostControl.HostControlBeRequestedToLockShareEvent>(OnHostControlBeRequestedToLockShareEvent);
            EventBus.StartListeningEvent<VRMeeting.Events.HostControl.HostControlUpdateUiShareStatusEvent>(OnHostControlUpdateUiShareStatusEvent);
            EventBus.StartListeningEvent<VRMeeting.Events.LaserPen.MirrorLaserPenCursorEvent>(OnMirrorLaserPenCursorEvent);
            EventBus.StartListeningEvent<VRMeeting.Events.LaserPen.DestroyMirrorCursorEvent>(OnLaserPenDestroy);

            // The inactive action of the back button is OnPageDownInactiveBtnClick, which only
            // plays the non-selectable sound.
            pdfViewerMenuView.CreateBackBtn(new UnityAction(OnBackBtnClicked), new UnityAction(OnPageDownInactiveBtnClick));
            pdfViewerMenuView.CreatePrevPageBtn(new UnityAction(OnPageUpBtnClick), new UnityAction(OnPageUpInactiveBtnClick));
            pdfViewerMenuView.CreateNextPageBtn(new UnityAction(OnPageDownBtnClick), new UnityAction(OnPageDownInactiveBtnClick));
            pdfViewerMenuView.CreateShareBtn(new UnityAction(OnShareBtnClick), new UnityAction(OnStopShareBtnClick));

            // Tell UI to generate ui helper if not spawned
            EventBus.TriggerEvent(new BigScreenSharingMenuSpawnEvent());

            // The camera status is read three times to fill the existing instance field by field.
            // This means the first interaction is compared against the real starting view.
            previousCamStatus.PositionX = ScaledViewer.instance.GetCameraStatus().PositionX;
            previousCamStatus.PositionY = ScaledViewer.instance.GetCameraStatus().PositionY;
            previousCamStatus.Scale = ScaledViewer.instance.GetCameraStatus().Scale;

            // Request host control share status for UI update
            EventBus.TriggerEvent(new VRMeeting.Events.HostControl.HostControlUiRequestShareStatusEvent());

            Debug.Log("[GeniePdfMenuController][Start] Got initial cam status : " + previousCamStatus.ToString());
        }

        /// <summary>
        /// The base view is set first, so base-class code sees the view even when the cast below
        /// fails.
        /// </summary>
        protected override void SetMenuView(MenuView view)
        {
            base.SetMenuView(view);
            if (null == view)
            {
                Debug.Log("[GeniePdfMenuController][SetMenuView] view is null");
                return;
            }
            pdfViewerMenuView = view as GeniePdfMenuView;

            if (null == pdfViewerMenuView)
            {
                Debug.Log("[GeniePdfMenuController][SetMenuView] pdfViewerMenuView is null");
                return;
            }

            // Starts false; from here on SetIsShare keeps this in step with isShared.
            pdfViewerMenuView.SetupWithScaleViewer = false;
        }

        /// <summary>
        /// The camera is reset before loading only when the base display view is set up with the
        /// scaled viewer. The download result goes to OnOpenPdfAndGetTextureComplete.
        /// </summary>
        public void OpenPdfFile(string filename, string underFolder, FileOpUiEvents.FileBlobInfoData inBlobData)
        {
            Debug.Log("[GeniePdfMenuController::OpenPdfFile] file name : " + filename + ", under folder : " + underFolder);

            if (displayScreenMenuView.SetupWithScaleViewer)
            {
                ScaledViewer.instance.ResetMoveCam();
            }

            EventBus.TriggerEvent(new OpenFileRequestEvent(FileType.Pdf));

            pdfViewerModel.OpenPdfFile(filename, underFolder, inBlobData, new WebRequestDownloadComplete(OnOpenPdfAndGetTextureComplete));
        }

        /// <summary>
        /// The page-count request is started before the texture is shown. If it cannot be started,
        /// the method fires PdfStatusCompleteEvent and returns without showing the texture. The
        /// page count arrives later through OnGetPdfTotalPageNumRequestComplete, which refreshes
        /// the buttons a second time.
        /// </summary>
        private void OnOpenPdfAndGetTextureComplete(byte[] inData, string inPath)
        {
            Debug.Log("[GeniePdfMenuController::OnOpenPdfAndGetTextureComplete] Path : " + inPath + ", data : " + inData.Length + " isShared:" + isShared);
            // After getting the pdf texture we are going to ask server to get total page number
            bool result = pdfViewerModel.GetPdfTotalPageNum(new CallbackDefs.StringDelegate(OnGetPdfTotalPageNumRequestComplete));
            if (!result)
            {
                EventBus.TriggerEvent(new PdfStatusCompleteEvent());
                return;
            }

            if (null != pdfViewerMenuView)
            {
                pdfViewerMenuView.SetDisplayTexture(inData);

                // Only when a file is opened while already sharing is the new texture broadcast
                // locally, using the current camera values.
                if (isShared)
                {
                    ScaledViewer.CamStatus cam = ScaledViewer.instance.GetCameraStatus();
                    EventBus.TriggerEvent(new SharePdfFileEvent()
                    {
                        filename = inPath,
                        texture = pdfViewerMenuView.GetTexture(),
                        underFolder = pdfViewerModel.UnderFolder,
                        moveX = cam.PositionX,
                        moveY = cam.PositionY,
                        scale = cam.Scale,
                        screenIndex = 0
                    });
                }
            }
            else
            {
                Debug.LogError("[GeniePdfMenuController::OnOpenPdfAndGetTextureComplete] pdfViewerMenuView is null");
            }

            // Fired on both the success path and the early-return path, so a listener waiting on
            // it is always released once the download completes.
            EventBus.TriggerEvent(new PdfStatusCompleteEvent());

            UpdateButtonStatus();
        }

        /// <summary>
        /// After the base stores the total page count, the buttons are refreshed so the next-page
        /// button reflects the real page count.
        /// </summary>
        protected override void OnGetPdfTotalPageNumRequestComplete(string inStr)
        {
            base.OnGetPdfTotalPageNumRequestComplete(inStr);
            UpdateButtonStatus();
        }

        /// <summary>
        /// Clearing isShared first makes a second call before the server replies a no-op. It also
        /// removes the quit callback. The presenter is cleared with empty ids, then ClosePdf is
        /// called with isShared true so the server is told. Other users are only notified in
        /// OnSetPdfUnShareStatusComplete.
        /// </summary>
        private void UnSharePdf(bool immediatelyRequest = false)
        {
            Debug.Log("[GeniePdfMenuController::UnSharePdf] isShared: " + isShared);
            if (isShared)
            {
                HideAllMirrorCursor();
                SetIsShare(false);

                VRMeetingMultiplayerManager.instance.SaveCurrentPresenterState(string.Empty, string.Empty, immediatelyRequest);

                pdfViewerModel.ClosePdf(true, immediatelyRequest, new CallbackDefs.StringDelegate(OnSetPdfUnShareStatusComplete), new CallbackDefs.StringDelegate(OnSetPdfUnShareStatusError));
            }
            else
            {
                Debug.Log("[GeniePdfMenuController::UnSharePdf] PDF is not shared, do nothing");
            }
        }

        /// <summary>
        /// The back button unshares and re-enables sharing before the close event fires. The close
        /// event fires whether or not the PDF was shared.
        /// </summary>
        public void OnBackBtnClicked()
        {
            if (isShared)
            {
                UnSharePdf();
                pdfViewerMenuView.SetShareButtonActive(true, true);
            }

            // let twin panel menu controller change state immediately
            EventBus.TriggerEvent(new BigScreenSharingMenuCloseBtnClickedEvent(this));
        }

        /// <summary>
        /// Only computes a camera status; ShowPdf applies it. In any fit mode other than FitFree,
        /// it returns the viewer bound's top-left with the current scale. For example, a bound
        /// top-left of (-0.5, 0.8) at scale 2 gives (-0.5, 0.8, 2). FitFree returns (0, 0, 1).
        /// </summary>
        private ScaledViewer.CamStatus ResetViewerPositionIfFitWidthMode()
        {
            ScaledViewer.FitMode fitMode = ScaledViewer.instance.GetFitMode();
            if (fitMode != ScaledViewer.FitMode.FitFree)
            {
                ScaledViewer.CamStatus cam = ScaledViewer.instance.GetCameraStatus();
                ScaledViewer.CamStatus newCam = new ScaledViewer.CamStatus(ScaledViewer.instance.CurrentViewerBound.topLeft.x, ScaledViewer.instance.CurrentViewerBound.topLeft.y, cam.Scale);
                return newCam;
            }
            else
            {
                return new ScaledViewer.CamStatus(0.0f, 0.0f, 1.0f);
            }
        }

        /// <summary>
        /// The model moves the page index first, so the log and ShowPdf both use the new page.
        /// PdfPageUpEvent calls this directly, so the inactive button does not gate it; any bound
        /// on the index is up to UpdatePageInfo.
        /// </summary>
        public void OnPageUpBtnClick()
        {
            pdfViewerModel.UpdatePageInfo(PdfMenuModel.PageAct.PagePrev);

            // Trigger UI sound
            EventBus.TriggerEvent(new ClickEvent());

            Debug.Log("[GeniePdfMenuController::OnPageUpBtnClick] Try to get pdf image file, filename : " + pdfViewerModel.Filename + "  index : " + pdfViewerModel.CurrentPageIndex);

                // While sharing, the server update runs as ShowPdf's completion. That update reads
                // the camera and page at that moment, and its success rebroadcasts the share with
                // the new page. When not sharing, the view resets to origin at scale 1 and nothing
                // is sent.
                if (isShared)
                {
                    ScaledViewer.CamStatus cam = ResetViewerPositionIfFitWidthMode();
                    ShowPdf(pdfViewerModel.Filename, pdfViewerModel.UnderFolder, pdfViewerModel.CurrentPageIndex, cam.PositionX, cam.PositionY, cam.Scale,
                        delegate { UpdatePdfStatusToServer(new CallbackDefs.StringDelegate(OnSetPdfShareStatusComplete), new CallbackDefs.StringDelegate(OnSetPdfShareStatusError)); });
                }
                else
                {
                    ShowPdf(pdfViewerModel.Filename, pdfViewerModel.UnderFolder, pdfViewerModel.CurrentPageIndex, 0, 0, 1.0f, null);
                }

                // update button status
                UpdateButtonStatus();
        }

        public void OnPageUpInactiveBtnClick()
        {
            // Trigger UI sound
            EventBus.TriggerEvent(new NonselectableEvent());
        }

        /// <summary>
        /// Same flow as OnPageUpBtnClick but moves to the next page. PdfPageDownEvent also reaches
        /// it directly.
        /// </summary>
        public void OnPageDownBtnClick()
        {
            pdfViewerModel.UpdatePageInfo(PdfMenuModel.PageAct.PageNext);

            // Trigger UI sound
            EventBus.TriggerEvent(new ClickEvent());

            Debug.Log("[GeniePdfMenuController::OnPageDownBtnClick] Try to get pdf image file, filename : " + pdfViewerModel.Filename + "  index : " + pdfViewerModel.CurrentPageIndex);

            if (isShared)
            {
                ScaledViewer.CamStatus cam = ResetViewerPositionIfFitWidthMode();
                ShowPdf(pdfViewerModel.Filename, pdfViewerModel.UnderFolder, pdfViewerModel.CurrentPageIndex, cam.PositionX, cam.PositionY, cam.Scale,
                    delegate{UpdatePdfStatusToServer(new CallbackDefs.StringDelegate(OnSetPdfShareStatusComplete), new CallbackDefs.StringDelegate(OnSetPdfShareStatusError));});
            }
            else
            {
                ShowPdf(pdfViewerModel.Filename, pdfViewerModel.UnderFolder, pdfViewerModel.CurrentPageIndex, 0, 0, 1.0f, null);
            }

            // update button status
            UpdateButtonStatus();
        }

        public void OnPageDownInactiveBtnClick()
        {
            // Trigger UI sound
            EventBus.TriggerEvent(new NonselectableEvent());
        }

        /// <summary>
        /// First link of the share chain: presenter claim, then big-screen data save, then
        /// OnSaveBigScreenDataComplete. Each failure along the way puts the share button back.
        /// </summary>
        public void OnShareBtnClick()
        {
            Debug.Log("[GeniePdfMenuController::OnShareBtnClick]");
            MenuUtil.SaveMeAsPresenter(new CallbackDefs.VoidDelegate(OnSaveMeAsPresenterSuceed), new CallbackDefs.StringDelegate(OnSaveMeAsPresenterFail));
        }

        /// <summary>
        /// Passes 1 and the local user's profile id to SaveBigScreenData.
        /// </summary>
        private void OnSaveMeAsPresenterSuceed()
        {
            string myself = VRMeetingDataManager.instance.UsersData.Me.Profile.Id;
            VRMeetingMultiplayerManager.instance.SaveBigScreenData(1, myself, OnSaveBigScreenDataComplete, OnSaveBigScreenDataError);
        }

        private void OnSaveMeAsPresenterFail(string data)
        {
            // This exact error string disables the share button outright, because another
            // presenter already holds the role. Any other error restores the button so the user
            // can retry.
            if (data == "ERROR_SET_PRESENTER_DATA_PRESENTER_ALREADY_EXISTED")
            {
                pdfViewerMenuView.DisableShareBtn();
            }
            else
            {
                pdfViewerMenuView.SetShareButtonActive(true, true);
            }
        }

        /// <summary>
        /// SetIsShare(true) must run before UpdatePdfStatusToServer, because that method copies
        /// isShared into the request's IsShare field.
        /// </summary>
        private void OnSaveBigScreenDataComplete()
        {
            EventBus.TriggerEvent(new ScreenPreShareEvent(pdfViewerModel.Filename, pdfViewerModel.UnderFolder));
            Debug.Log("Pdf::SetIsShare(true);");
            SetIsShare(true);

            EventBus.TriggerEvent(new ClickEvent());

            pdfViewerMenuView.SetShareButtonActive(false, false);

            UpdatePdfStatusToServer(new CallbackDefs.StringDelegate(OnSetPdfShareStatusComplete), new CallbackDefs.StringDelegate(OnSetPdfShareStatusError));
        }

        private void OnSaveBigScreenDataError(string data)
        {
            Debug.LogError("[GeniePdfMenu][OnSaveBigScreenDataError] ret: " + data);
            pdfViewerMenuView.SetShareButtonActive(true, true);
        }

        /// <summary>
        /// Also the success callback for the server updates made on page changes. The reply is
        /// parsed twice: first as RequestRoomDataEvent, then its data string as PdfFileData. An
        /// empty reply, "null", or an empty JSON string leaves ret null. In that case the method
        /// returns without broadcasting, and isShared stays true.
        /// </summary>
        private void OnSetPdfShareStatusComplete(string inStr)
        {
            Debug.Log("[GeniePdfMenuController][OnSetPdfShareStatusComplete]");

            PdfFileData ret = null;
            if(!string.IsNullOrEmpty(inStr))
            {
                if(inStr == "null" || inStr == "\"\"")
                {
                    Debug.Log("[GeniePdfMenuController][OnSetPdfShareStatusComplete] Server return null pdf data");
                }
                else
                {
                    // The returned value with PDF move X and Y
                    RequestRoomDataEvent parseData = JsonUtility.FromJson<RequestRoomDataEvent>(inStr);
                    ret = JsonUtility.FromJson<PdfFileData>(parseData.data);
                }
            }

            if (ret == null)
            {
                Debug.LogError("[GeniePdfMenuController][OnSetPdfShareStatusComplete] Server return null or invalid pdf data");
                return;
            }

            // The move and scale broadcast below come from the server reply, not from the local
            // camera.
            Debug.Log("[GeniePdfMenuController][OnSetPdfShareStatusComplete] PDF move X: " + ret.moveX + ", Y: " + ret.moveY + ", scale : " + ret.scale);
            EventBus.TriggerEvent(new SharePdfFileEvent()
            {
                filename = pdfViewerModel.Filename,
                texture = pdfViewerMenuView.GetTexture(),
                pageIndex = pdfViewerModel.CurrentPageIndex,
                underFolder = pdfViewerModel.UnderFolder,
                moveX = ret.moveX,
                moveY = ret.moveY,
                scale = ret.scale,
                screenIndex = 0
            });

            EventBus.TriggerEvent(new ShareFileEvent(FileType.Pdf));

            // Tell other users that I clicked the share button
            string pdfBlobUrl = pdfViewerModel.GetUrlByPageIndex(pdfViewerModel.CurrentPageIndex);

            Debug.Log("[GeniePdfMenuController][OnSetPdfShareStatusComplete] inform other users, PDF move X: " + ret.moveX + ", Y: " + ret.moveY + ", scale : " + ret.scale + ", blob url : " + pdfBlobUrl);
            VRMeetingMultiplayerManager.instance.SendSharePdfMessage(pdfViewerModel.Filename, pdfViewerModel.UnderFolder, pdfViewerModel.CurrentPageIndex, ret.moveX, ret.moveY, ret.scale, pdfBlobUrl);

            EventBus.TriggerEvent(new UpdatePdfStatusRequestCompleteEvent());
        }

        /// <summary>
        /// Also the error callback for page-change updates. A failed update while sharing clears
        /// isShared locally, without closing on the server or clearing the presenter.
        /// </summary>
        private void OnSetPdfShareStatusError(string inStr)
        {
            Debug.LogError("[GeniePdfMenuController::OnSetPdfShareStatusError] Err: " + inStr);

            if (isShared)
            {
                SetIsShare(false);
            }

            pdfViewerMenuView.SetShareButtonActive(true, true);

            EventBus.TriggerEvent(new UpdatePdfStatusRequestErrorEvent());
        }

        /// <summary>
        /// Runs after the server accepts the close. It raises local unshare events for screen index
        /// 0, tells other users, and then hands the reply to the model's own close handler.
        /// </summary>
        private void OnSetPdfUnShareStatusComplete(string inStr)
        {
            Debug.Log("[GeniePdfMenuController::OnSetPdfUnShareStatusComplete] str : " + inStr);

            EventBus.TriggerEvent(new UnsharePdfFileEvent(0));
            EventBus.TriggerEvent(new UnShareFileEvent(FileType.Pdf));
            pdfViewerMenuView.SetShareButtonActive(true, false);
            VRMeetingMultiplayerManager.instance.SendUnSharePdfMessage();
            pdfViewerModel.OnClosePdfComplete(inStr);
        }

        /// <summary>
        /// isShared is already false by this point, so only the model is told about the failure.
        /// </summary>
        private void OnSetPdfUnShareStatusError(string inStr)
        {
            Debug.LogError("[GeniePdfMenuController::OnSetPdfUnShareStatusError] str : " + inStr);
            pdfViewerModel.OnClosePdfError(inStr);
        }

        public void OnStopShareBtnClick()
        {
            Debug.Log("[GeniePdfMenuController::OnStopShareBtnClick]");

            EventBus.TriggerEvent(new ClickEvent());

            UnSharePdf();
        }

        /// <summary>
        /// Ignored while this component is inactive or disabled. Otherwise it sets the share
        /// button's state and then runs the same path as a click.
        /// </summary>
        private void OnShareFileCommand(ShareFileCommandEvent theEvent)
        {
            if (isActiveAndEnabled)
            {
                pdfViewerMenuView.SetShareButtonActive(false, true);
                OnShareBtnClick();
            }
        }

        private void OnPageDown(PdfPageDownEvent theEvent)
        {
            OnPageDownBtnClick();
        }

        private void OnPageUp(PdfPageUpEvent theEvent)
        {
            OnPageUpBtnClick();
        }

        /// <summary>
        /// The parameter shadows the field, hence `this.`. Only while sharing is a quit callback
        /// registered, so quitting sends an immediate unshare. Unregistering checks the lifecycle
        /// manager instance for null first; registering does not.
        /// </summary>
        private void SetIsShare(bool isShared)
        {
            this.isShared = isShared;
            pdfViewerMenuView.SetupWithScaleViewer = isShared;
            if (isShared)
            {
                VRMeetingAppLifeCycleManager.instance.RegisterApplicationQuitCallback(
                    VRMeetingAppLifeCyclePriority.GeniePdfMenuController, UnSharePdfImmediately);
            }
            else
            {
                if(null != VRMeetingAppLifeCycleManager.instance)
                {
                    VRMeetingAppLifeCycleManager.instance.UnregisterApplicationQuitCallback(
                        VRMeetingAppLifeCyclePriority.GeniePdfMenuController, UnSharePdfImmediately);
                }
            }
        }

        /// <summary>
        /// The page index is compared as one-based. For example, with a total of 5, page 1 disables
        /// previous and page 5 disables next. While the total is still 0, page 1 leaves next
        /// disabled until the count arrives.
        /// </summary>
        private void UpdateButtonStatus()
        {
            Debug.Log("[GeniePdfMenuController::UpdateButtonStatus], current page : " + pdfViewerModel.CurrentPageIndex + ", total page : " + pdfViewerModel.TotalPageNum);
            if (null != pdfViewerMenuView)
            {
                pdfViewerMenuView.UpdatePageNumText(pdfViewerModel.CurrentPageIndex, pdfViewerModel.TotalPageNum);
                pdfViewerMenuView.SetPreviousPageButtonActive(pdfViewerModel.CurrentPageIndex > 1);
                pdfViewerMenuView.SetNextPageButtonActive(pdfViewerModel.CurrentPageIndex < pdfViewerModel.TotalPageNum);
                pdfViewerMenuView.SetBackButtonActive(true);

            }
        }

        /// <summary>
        /// Local reset for when another user or a replacement ends this share. It raises only
        /// UnShareFileEvent and makes no server call. It does nothing when not sharing.
        /// </summary>
        private void StopShareByOther()
        {
            Debug.Log("[GeniePdfMenuController::StopShareByOther]");
            if (isShared)
            {
                EventBus.TriggerEvent(new UnShareFileEvent(FileType.Pdf));
                SetIsShare(false);
                pdfViewerMenuView.SetShareButtonActive(true, true);
            }
        }

        /// <summary>
        /// Registered as the quit callback in SetIsShare. It passes immediatelyRequest true to both
        /// the presenter save and the close request.
        /// </summary>
        private void UnSharePdfImmediately()
        {
            Debug.Log("[GeniePdfMenuController::UnSharePdfImmediately]");
            if (isShared)
            {
                UnSharePdf(immediatelyRequest: true);
            }
        }

        /// <summary>
        /// Unshares using the event's own immediately flag. UnSharePdf ignores the call when not
        /// sharing.
        /// </summary>
        private void OnStopAllMySharing(VRMeeting.Events.StopAllMySharingEvent theEvent)
        {
            UnSharePdf(theEvent.immediately);
        }

        /// <summary>
        /// After any unshare, the share button follows the host lock: disabled when locked, enabled
        /// otherwise.
        /// </summary>
        private void OnScreenClose(VRMeeting.Events.Multiplayer.VRMeetingMultiplayerScreenCloseEvent theEvent)
        {
            if (isShared)
            {
                UnSharePdf();
                pdfViewerMenuView.SetShareButtonActive(true, true);
            }

            if (isHostLockShare)
            {
                pdfViewerMenuView.DisableShareBtn();
            }
            else
            {
                pdfViewerMenuView.EnableShareBtn();
            }
        }

        /// <summary>
        /// Only the Waiting state enables the button. The host-lock check runs after it so a lock
        /// always wins. Other states leave the button as it was.
        /// </summary>
        private void OnBigScreenStateChange(BigScreenStateChangeEvent theEvent)
        {
            if (theEvent.stateToTransit == (int)BigScreenState.Waiting)
            {
                pdfViewerMenuView.EnableShareBtn();
            }

            // if locked share by host, keep share button disable
            if (isHostLockShare)
            {
                pdfViewerMenuView.DisableShareBtn();
            }
        }

        private void OnPresenterClearByOther(VRMeeting.Events.PresenterClearByOtherEvent theEvent)
        {
            StopShareByOther();

            if (isHostLockShare)
            {
                pdfViewerMenuView.DisableShareBtn();
            }
            else
            {
                pdfViewerMenuView.EnableShareBtn();
            }
        }

        /// <summary>
        /// Another user is now presenting, so the local share is dropped and the button stays
        /// disabled regardless of the host lock.
        /// </summary>
        private void OnPresenterSetByOther(VRMeeting.Events.PresenterSetByOtherEvent theEvent)
        {
            Debug.Log("OnPresenterSetBy: " + theEvent.id);
            StopShareByOther();
            pdfViewerMenuView.DisableShareBtn();
        }

        /// <summary>
        /// Floats are compared exactly, so any change pushes an update. The check does not depend
        /// on isShared, and the request carries IsShare = isShared. previousCamStatus is updated as
        /// soon as the request starts, so a failed request is not resent for the same view.
        /// </summary>
        private void OnUserInteractWithScreenContentFinished(ScreenContentInteractFinishedEvent inEvent)
        {
            ScaledViewer.CamStatus cam = ScaledViewer.instance.GetCameraStatus();

            Debug.Log("[GeniePdfMenuController][OnUserInteractWithScreenContentFinished] Cur cam status : " + cam.ToString() + ", prev cam status : " + previousCamStatus.ToString());
            if (cam.PositionX != previousCamStatus.PositionX ||
                cam.PositionY != previousCamStatus.PositionY ||
                cam.Scale != previousCamStatus.Scale)
            {
                Debug.Log("[GeniePdfMenuController][OnUserInteractWithScreenContentFinished] OnUserInteractWithScreenContentFinished, try to send info to web");
                UpdatePdfStatusToServer(new CallbackDefs.StringDelegate(OnSetPdfCamStatusComplete), new CallbackDefs.StringDelegate(OnSetPdfCamStatusError));

                // Saved
                previousCamStatus.PositionX = cam.PositionX;
                previousCamStatus.PositionY = cam.PositionY;
                previousCamStatus.Scale = cam.Scale;
            }
        }

        /// <summary>
        /// Broadcasts the camera as it is when the reply arrives, which can differ from the values
        /// sent if the view moved in between.
        /// </summary>
        private void OnSetPdfCamStatusComplete(string inStr)
        {
            Debug.Log("[GeniePdfMenuController][OnSetPdfCamStatusComplete]");

            float newMoveX = ScaledViewer.instance.GetCameraStatus().PositionX;
            float newMoveY = ScaledViewer.instance.GetCameraStatus().PositionY;
            float newScale = ScaledViewer.instance.GetCameraStatus().Scale;
            ScaledViewer.instance.UpdateMinMaps();

            Debug.Log("[GeniePdfMenuController][OnSetPdfCamStatusComplete] inform other users, PDF move X: " + newMoveX + ", Y: " + newMoveY + ", scale : " + newScale);
            VRMeetingMultiplayerManager.instance.SendScaledViewerChangeMessage(newMoveX, newMoveY, newScale);

            EventBus.TriggerEvent(new UpdatePdfStatusRequestCompleteEvent());
        }

        private void OnSetPdfCamStatusError(string inStr)
        {
            Debug.LogError("[GeniePdfMenuController][OnSetPdfCamStatusError] Err: " + inStr);

            EventBus.TriggerEvent(new UpdatePdfStatusRequestErrorEvent());
        }

        /// <summary>
        /// Fires UpdatePdfStatusRequestEvent before building the request. The caller's callbacks
        /// fire the matching Complete or Error event. All camera values are read here, at send
        /// time. If the local user is unknown, Uid falls back to "1".
        /// </summary>
        private void UpdatePdfStatusToServer(CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrorCb)
        {
            EventBus.TriggerEvent(new UpdatePdfStatusRequestEvent());

            Debug.Log("[GeniePdfMenuController][UpdatePdfStatusToServer]");

            ScaledViewer.CamStatus cam = ScaledViewer.instance.GetCameraStatus();

            FilePdfInputData inputData = new FilePdfInputData();
            inputData.version = Version.GetFullVersion();
            inputData.filepath = pdfViewerModel.Filename;
            inputData.underFolder = pdfViewerModel.UnderFolder;
            inputData.token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
            inputData.IsShare = isShared;
            inputData.moveX = cam.PositionX;
            inputData.moveY = cam.PositionY;
            inputData.scale = cam.Scale;

            if (VRMeetingDataManager.instance.UsersData.Me != null)
            {
                inputData.Uid = VRMeetingDataManager.instance.UsersData.Me.Profile.Id;
            }
            else
            {
                Debug.LogError("Unable to get user ID");
                inputData.Uid = "1";
            }

            inputData.PageIndex = pdfViewerModel.CurrentPageIndex;

            VrMeetingWebServiceHelper parser = new VrMeetingWebServiceHelper();
            parser.SetPdfShareStatusRequest(inputData, bNeedResponse:false, inCb, inErrorCb);
        }

        /// <summary>
        /// Unsubscribes every handler from Start. UnSharePdf then ends any active share before the
        /// base class tears down.
        /// </summary>
        protected override void OnDestroy()
        {
            Debug.Log("[GeniePdfMenuController::OnDestroy]");
            EventBus.StopListeningEvent<VRMeeting.Events.Multiplayer.VRMeetingMultiplayerScreenCloseEvent>(OnScreenClose);
            EventBus.StopListeningEvent<VRMeeting.Events.StopAllMySharingEvent>(OnStopAllMySharing);
            EventBus.StopListeningEvent<VRMeeting.Events.PresenterClearByOtherEvent>(OnPresenterClearByOther);
            EventBus.StopListeningEvent<VRMeeting.Events.PresenterSetByOtherEvent>(OnPresenterSetByOther);
            EventBus.StopListeningEvent<ScreenContentInteractFinishedEvent>(OnUserInteractWithScreenContentFinished);
            EventBus.StopListeningEvent<ShareFileCommandEvent>(OnShareFileCommand);
            EventBus.StopListeningEvent<PdfPageDownEvent>(OnPageDown);
            EventBus.StopListeningEvent<PdfPageUpEvent>(OnPageUp);
            EventBus.StopListeningEvent<HotSpotPlayStopEvent>(OnHotSpotPlayStop);
            EventBus.StopListeningEvent<BigScreenStateChangeEvent>(OnBigScreenStateChange);
            EventBus.StopListeningEvent<WaitForRequestEvent>(OnWaitForRequest);
            EventBus.StopListeningEvent<VRMeeting.Events.HostControl.HostControlBeRequestedToLockShareEvent>(OnHostControlBeRequestedToLockShareEvent);
            EventBus.StopListeningEvent<VRMeeting.Events.HostControl.HostControlUpdateUiShareStatusEvent>(OnHostControlUpdateUiShareStatusEvent);
            EventBus.StopListeningEvent<VRMeeting.Events.LaserPen.MirrorLaserPenCursorEvent>(OnMirrorLaserPenCursorEvent);
            EventBus.StopListeningEvent<VRMeeting.Events.LaserPen.DestroyMirrorCursorEvent>(OnLaserPenDestroy);

            UnSharePdf();

            base.OnDestroy();
        }

        /// <summary>
        /// A hotspot starting playback disables sharing unless a share is already running. Stopping
        /// playback does not re-enable it here.
        /// </summary>
        private void OnHotSpotPlayStop(HotSpotPlayStopEvent theEvent)
        {
            if (!isShared &&
                theEvent.toPlay)
            {
                pdfViewerMenuView.DisableShareBtn();
            }
        }

        /// <summary>
        /// When the wait ends, only the page buttons are restored through UpdateButtonStatus. The
        /// share button is left as it is.
        /// </summary>
        private void OnWaitForRequest(WaitForRequestEvent theEvent)
        {
            if (theEvent.startWaiting)
            {
                pdfViewerMenuView.OnWaitForRequest();
            }
            else
            {
                UpdateButtonStatus();
            }
        }

        /// <summary>
        /// A lock forces an unshare and restores the button before disabling it, so it stays
        /// disabled while locked. An unlock enables the button.
        /// </summary>
        private void OnHostControlBeRequestedToLockShareEvent(VRMeeting.Events.HostControl.HostControlBeRequestedToLockShareEvent inEvent)
        {
            Debug.Log("[GeniePdfMenuController][OnHostControlBeRequestedToLockShareEvent] lock : " + inEvent.isLock);
            isHostLockShare = inEvent.isLock;
            if (inEvent.isLock)
            {
                if (isShared)
                {
                    UnSharePdf();
                    pdfViewerMenuView.SetShareButtonActive(true, true);
                }
                pdfViewerMenuView.DisableShareBtn();
            }
            else
            {
                pdfViewerMenuView.EnableShareBtn();
            }
        }

        /// <summary>
        /// Only a locked status changes the button. An unlocked status updates the flag but leaves
        /// the button as it is.
        /// </summary>
        private void OnHostControlUpdateUiShareStatusEvent(VRMeeting.Events.HostControl.HostControlUpdateUiShareStatusEvent inEvent)
        {
            Debug.Log("[GeniePdfMenuController][OnHostControlUpdateUiShareStatusEvent] lock :" + inEvent.isBeLockedShare);

            isHostLockShare = inEvent.isBeLockedShare;
            if (isHostLockShare)
            {
                pdfViewerMenuView.DisableShareBtn();
            }
        }

        private void OnLaserPenDestroy(VRMeeting.Events.LaserPen.DestroyMirrorCursorEvent theEvent)
        {
            pdfViewerMenuView.OnLaserPenDestroy(theEvent);
        }

        /// <summary>
        /// Mirrored laser-pen cursors are drawn only while sharing. Destroy events are forwarded
        /// whether or not a share is active.
        /// </summary>
        private void OnMirrorLaserPenCursorEvent(VRMeeting.Events.LaserPen.MirrorLaserPenCursorEvent theEvent)
        {
            if (isShared)
            {
                pdfViewerMenuView.OnMirrorLaserPenCursorEvent(theEvent);
            }
        }

        /// <summary>
        /// Called by UnSharePdf before clearing isShared, so no mirrored cursor stays on screen
        /// after a share ends.
        /// </summary>
        private void HideAllMirrorCursor()
        {
            pdfViewerMenuView.HideAllMirrorCursor();
        }
    }
}
