/*
 * Keeps a content window in a UI stack in step with its shared window data and drives its status
 * bar and view from that data. Other code calls SetupPublishedContentWindowData first.
 * SetupStatusBar then compares the data's owner id with the local profile id to pick the buttons
 * for an owner, a co-owner or a plain viewer. Lock, flat and lock-transform changes are sent as
 * web service requests. Scale changes go straight to the transform and are written back with
 * RecordTransformAndUpdateToPublishedContentWindowData. Request-control prompts are created as
 * children of this window on first use and then reused. While enabled, name-change events refresh
 * the owner name on the status bar.
 */
using UnityEngine;

namespace VRMeeting.NORVATEC.UI
{
    /// <summary>
    /// Base component for stackable content windows. The virtual hooks that do nothing here
    /// (GenerateFlatUi, DestroyFlatUi, SwitchToDecoLock, SwitchToDecoUnlock,
    /// MakeTransformAlignWithFlatUi, UpdateContentImageZoomAndMovement,
    /// SetAllowInnerContentDragging, UpdateRequesterDataToServer) are left for subclasses. The
    /// shared state lives here: published data, focus, publish flag, the lazily created
    /// request-control prompts and the destroyed flag.
    /// </summary>
    public class NORVATECUiStackObj : MonoBehaviour
    {
        /// <summary>
        /// Most methods use the status bar without a null check, including the IsPublished setter,
        /// SetEnableDrag, the scale code and the name-change handlers. So this reference has to be
        /// assigned before those run.
        /// </summary>
        [SerializeField]
        protected NORVATECStatusBarBaseController statusBar;
        /// <summary>
        /// Every use of the view is behind a null check, so a window without a view still works and
        /// simply skips the frame, blocker, collider and camera calls.
        /// </summary>
        [SerializeField]
        protected NORVATECUiStackObjView uiView;
        /// <summary>
        /// Set through SetupDeviceRef. Until that happens, SearchUiInWhichStack returns null
        /// instead of asking the device's stack handler.
        /// </summary>
        private NORVATECStackUiDevice stackUiDeviceRef;
        /// <summary>
        /// Prompt shown to this client when another user asks for control. It is created on the
        /// first request to show it and then kept and reused as a child of this window.
        /// </summary>
        private NORVATECRequestWindowControlUiController requestControlUi;
        /// <summary>
        /// Prompt shown while this client waits for its own control request. Like requestControlUi,
        /// it is created once on the first show and reused afterwards.
        /// </summary>
        private NORVATECWaitingRequestWindowControlUiController waitingRequestControllerUi;
        private bool isPublished;
        /// <summary>
        /// Holds the same object passed to SetupPublishedContentWindowData, not a copy. The
        /// transform recording, lock, flat and name updates all write into that shared instance, so
        /// the caller sees these changes.
        /// </summary>
        protected VRMeeting.Data.PublishedContentWindowData myPublishedContentWindowData;
        private bool isFocus;
        /// <summary>
        /// This class only stores this flag and exposes it through IsUnPublishing; no code here
        /// changes behaviour based on it.
        /// </summary>
        private bool isUnPublishing;
        /// <summary>
        /// Holds a single listener. Each RegisterSetFocusCallback call replaces the previous one,
        /// and the IsFocus setter calls it with the new value whether focus is gained or lost.
        /// </summary>
        private UnityEngine.Events.UnityAction<bool> setFocusCallback;
        /// <summary>
        /// Becomes true in OnDestroy, so code that still holds a reference can check IsDestroyed
        /// before using this window.
        /// </summary>
        private bool isDestroyed;

        public NORVATECStatusBarBaseController StatusBar
        {
            get
            {
                return statusBar;
            }
        }

        public bool IsPublished
        {
            get
            {
                return isPublished;
            }
            set
            {
                isPublished = value;
                // The publish flag is stored first, so it changes even when there is no view. The
                // status bar is restyled only when a view exists. True applies the published
                // background and button style; false applies the private style.
                if (null != uiView)
                {
                    if (isPublished)
                    {
                        statusBar.StatusBarView.ChangeBgToPublishedStyle();
                        statusBar.StatusBarView.ChangeBtnToPublishedStyle();
                    }
                    else
                    {
                        statusBar.StatusBarView.ChangeBgToPrivateStyle();
                        statusBar.StatusBarView.ChangeBtnToPrivateStyle();
                    }
                }
            }
        }

        public VRMeeting.Data.PublishedContentWindowData MyPublishedContentWindowData
        {
            get
            {
                return myPublishedContentWindowData;
            }
        }

        public bool IsFocus
        {
            get
            {
                return isFocus;
            }
            set
            {
                // Every assignment reruns all steps, even when the value is unchanged. The steps
                // run in order: focus frame on the view, tutorial card button on the bar, a focus
                // event only when focusing, and finally the registered callback.
                isFocus = value;
                if (null != uiView)
                {
                    uiView.SetFocusFrameActive(isFocus);
                }
                if (null != statusBar)
                {
                    statusBar.ShowOpenTutorialCardBtn(isFocus);
                }
                // The bus event is raised only when the window gains focus. Losing focus notifies
                // just the view, the bar and the registered callback.
                if (isFocus)
                {
                    CommonComponent.EventBus.TriggerEvent(new VRMeeting.Events.NORVATEC.UI.NORVATECSetFocusUiEvent(this));
                }
                if (null != setFocusCallback)
                {
                    setFocusCallback(isFocus);
                }
            }
        }

        public bool IsUnPublishing
        {
            get
            {
                return isUnPublishing;
            }
            set
            {
                isUnPublishing = value;
            }
        }

        /// <summary>
        /// The subscriptions are paired with OnDisable, so a disabled window stops updating its
        /// owner name. Subclasses overriding these methods need to call the base versions to keep
        /// the name refresh.
        /// </summary>
        protected virtual void OnEnable()
        {
            /// [NORVATEC][UI] Check if ui window should update the window name
            CommonComponent.EventBus.StartListeningEvent<VRMeeting.Events.Multiplayer.VRMeetingMultiplayerUpdateUserNameEvent>(OnVRMeetingMultiplayerUpdateUserNameEvent);
            CommonComponent.EventBus.StartListeningEvent<VRMeeting.Events.UserName.UpdateUserNameEvent>(OnUpdateUserNameEvent);
        }

        protected virtual void OnDisable()
        {
            /// [NORVATEC][UI] Check if ui window should update the window name
            CommonComponent.EventBus.StopListeningEvent<VRMeeting.Events.Multiplayer.VRMeetingMultiplayerUpdateUserNameEvent>(OnVRMeetingMultiplayerUpdateUserNameEvent);
            CommonComponent.EventBus.StopListeningEvent<VRMeeting.Events.UserName.UpdateUserNameEvent>(OnUpdateUserNameEvent);
        }

        /// <summary>
        /// Passing null clears the callback, because the IsFocus setter skips a null listener.
        /// </summary>
        public void RegisterSetFocusCallback(UnityEngine.Events.UnityAction<bool> inCb)
        {
            setFocusCallback = inCb;
        }

        /// <summary>
        /// Only stores the reference. The status bar and transform are not refreshed here, so
        /// SetupStatusBar or SetupOwnerButtons has to be called afterwards for the UI to match the
        /// new data.
        /// </summary>
        public virtual void SetupPublishedContentWindowData(VRMeeting.Data.PublishedContentWindowData inData)
        {
            myPublishedContentWindowData = inData;
        }

        /// <summary>
        /// Copies world position, world rotation as Euler angles and local scale into the shared
        /// data; with no data it does nothing. Unity reports Euler angles in the 0 to 360 range, so
        /// a yaw of -90 is stored as 270.
        /// </summary>
        public virtual void RecordTransformAndUpdateToPublishedContentWindowData()
        {
            if (null != myPublishedContentWindowData)
            {
                myPublishedContentWindowData.posX = transform.position.x;
                myPublishedContentWindowData.posY = transform.position.y;
                myPublishedContentWindowData.posZ = transform.position.z;
                myPublishedContentWindowData.rotEulerX = transform.rotation.eulerAngles.x;
                myPublishedContentWindowData.rotEulerY = transform.rotation.eulerAngles.y;
                myPublishedContentWindowData.rotEulerZ = transform.rotation.eulerAngles.z;
                myPublishedContentWindowData.scaleX = transform.localScale.x;
                myPublishedContentWindowData.scaleY = transform.localScale.y;
                myPublishedContentWindowData.scaleZ = transform.localScale.z;
            }
        }

        /// <summary>
        /// Moves and rotates the window without touching the stored data. Call
        /// RecordTransformAndUpdateToPublishedContentWindowData afterwards if the data must follow.
        /// </summary>
        public virtual void UpdateTransform(Vector3 inPos, Quaternion inRot)
        {
            transform.position = inPos;
            transform.rotation = inRot;
        }

        /// <summary>
        /// Same as UpdateTransform but also sets local scale. It also does not write back to the
        /// published data.
        /// </summary>
        public virtual void UpdateTransformWithScale(Vector3 inPos, Quaternion inRot, Vector3 inScale)
        {
            transform.position = inPos;
            transform.rotation = inRot;
            transform.localScale = inScale;
        }

        /// <summary>
        /// Since changing scale does not need to be step by step, we can directly set the scale here.
        /// </summary>
        public virtual void UpdateScale(Vector3 inScale)
        {
            // The new scale is applied at once and is not written into the published data. The
            // event fires only when the data has a non-empty owner that is not the local user. For
            // example, with owner "a" and local id "b", the guid, lossy scale and local scale are
            // sent; with owner "b", nothing is sent.
            transform.localScale = inScale;
            if (null != myPublishedContentWindowData &&
                !string.IsNullOrEmpty(myPublishedContentWindowData.ownerId) &&
                myPublishedContentWindowData.ownerId != VRMeetingDataManager.instance.UsersData.Me.Profile.Id)
            {
                CommonComponent.EventBus.TriggerEvent(new VRMeeting.Events.NORVATEC.UI.ContentWindow.NORVATECOtherUserChangeUiScaleEvent(
                    myPublishedContentWindowData.guid,
                    transform.lossyScale,
                    transform.localScale
                ));
            }
        }

        /// <summary>
        /// Changes only the local copy of the lock flag. LockTransform and UnlockTransform are the
        /// calls that send the change to the server.
        /// </summary>
        public virtual void UpdateLockTransformData(bool inLockTransform)
        {
            if (null != myPublishedContentWindowData)
            {
                myPublishedContentWindowData.isLockTransform = inLockTransform;
            }
        }

        /// <summary>
        /// Chooses the status bar layout from ownership. Owner: all owner buttons, with big-screen
        /// mode if the scale matches a slot. Non-owner on a published window: a requester bar if
        /// there is no co-owner; control buttons if this client is a co-owner; a disabled request
        /// button if someone else is co-owner. Non-owner on an unpublished window: control bar with
        /// owner buttons disabled.
        /// </summary>
        public virtual void SetupOwnerButtons()
        {
            /// [NORVATEC][RequestControl] Reset the flag to false in order to prevent the UI enters local window mode incorrectly.
            statusBar.IsWindowCoOwner = false;

            // Without data or owner id, none of the branches run, so the bar keeps whatever state
            // it had, apart from the co-owner flag cleared above.
            if (null != myPublishedContentWindowData &&
                !string.IsNullOrEmpty(myPublishedContentWindowData.ownerId))
            {
                if (VRMeetingDataManager.instance.UsersData.Me.Profile.Id == myPublishedContentWindowData.ownerId)
                {
                    Debug.Log(
                        string.Format(
                            "[NORVATECUiStackObj][SetupOwnerButtons] Local client is owner, enable buttons on the status bar"
                        )
                    );
                    statusBar.SetOwnerControlableBtns(true);
                    statusBar.ShowOwnerVisibleUis(true);
                    // The cast menu button is set from the number of big screens every time the
                    // owner layout is rebuilt.
                    statusBar.StatusBarView.SetOpenCastToBigScrnMenuBtnByBigScrnNum();
                    // Only the local scale is compared with the big screen slots, so a window
                    // scaled like a slot counts as a big screen window wherever it is placed.
                    if (IsSizeAsBigScreen())
                    {
                        Debug.Log(
                            string.Format(
                                "[NORVATECUiStackObj][SetupOwnerButtons] The window size is for big screen, need to setup the bar status as big screen."
                            )
                        );
                        statusBar.SetToCastToBigScreenMode();
                        statusBar.StatusBarView.SwitchToUnPublishBtn();
                    }
                    Debug.Log(string.Format(
                        "[NORVATECUiStackObj][SetupOwnerButtons] IsPublished : {0}",
                        IsPublished
                    ));
                    // A published window also shows the unpublish button. When the big screen
                    // branch has already switched to it, this call repeats the same switch.
                    if (IsPublished)
                    {
                        statusBar.StatusBarView.SwitchToUnPublishBtn();
                    }
                }
                else
                {
                    Debug.Log(
                        string.Format(
                            "[NORVATECUiStackObj][SetupOwnerButtons] Local client is NOT owner"
                        )
                    );
                    // The three cases below read co-owners from the data. They go in order: no
                    // co-owner, local user is co-owner, someone else is co-owner.
                    if (IsPublished)
                    {
                        /// [NORVATEC][RequestControl] Check if other user is owner or co-owner.
                        if (myPublishedContentWindowData.IsCoOwnerEmpty())
                        {
                            /// No co-owner, so I show the request control UI
                            statusBar.SetOwnerControlableBtns(false);
                            statusBar.ShowOwnerVisibleUis(false);
                            statusBar.StatusBarView.SwitchToRequesterBar();
                            statusBar.StatusBarView.SetRequestControlBtnEnable(true);
                            statusBar.StatusBarView.SwitchToRequestControlBtn();
                            // The presentation window is closed first and the open button is then
                            // switched in, so this viewer is left with the open button and not the
                            // close one.
                            statusBar.OnClosePresentationWindowBtnClick();
                            statusBar.StatusBarView.SwitchToOpenPresentationWindowBtn();   /// Force show the open window btn.
                        }
                        else if (myPublishedContentWindowData.HasCoOwnerId(VRMeetingDataManager.instance.UsersData.Me.Profile.Id)) /// Check if self is co_owner
                        {
                            Debug.Log(
                                string.Format(
                                    "[NORVATECUiStackObj][SetupOwnerButtons] Local client is co-owner, enable buttons on the status bar"
                                )
                            );
                            // A co-owner gets the owner controls. The cast-to-big-screen button is
                            // hidden and the request button turns into the unrequest button, so
                            // the co-owner can give control back.
                            statusBar.SetOwnerControlableBtns(true);
                            statusBar.ShowOwnerVisibleUis(true);
                            statusBar.StatusBarView.SwitchToControlBar();
                            statusBar.StatusBarView.ShowCastToBigScreenBtn(false);
                            statusBar.StatusBarView.SetRequestControlBtnEnable(true);
                            statusBar.StatusBarView.SwitchToUnRequestControlBtn();
                            // Marks the bar as belonging to a co-owner. This flag was cleared at
                            // the start of the method, so every other path leaves it false.
                            statusBar.IsWindowCoOwner = true;
                            statusBar.StatusBarView.SwitchToOpenPresentationWindowBtn();      /// Force show the open window btn.
                            statusBar.StatusBarView.SetOpenCastToBigScrnMenuBtnByBigScrnNum();
                            statusBar.StatusBarView.MoveZOfLockTransformBtnColliders(-31.0f);
                        }
                        else
                        {
                            /// I am regular user and co-owner is other users
                            Debug.Log(
                                string.Format(
                                    "[NORVATECUiStackObj][SetupOwnerButtons] Local client is NOT owner or co-owner, other user is co-owner, disable buttons on the status bar"
                                )
                            );
                            // The requester bar is shown, but its request button is disabled
                            // because control is already held by another co-owner.
                            statusBar.SetOwnerControlableBtns(false);
                            statusBar.ShowOwnerVisibleUis(false);
                            statusBar.StatusBarView.SwitchToRequesterBar();
                            statusBar.StatusBarView.SetRequestControlBtnEnable(false);
                        }
                    }
                    else
                    {
                        // This case is logged as an error but still configures the bar: control
                        // layout with owner buttons hidden and the request button disabled.
                        Debug.LogError(
                            string.Format(
                                "[NORVATECUiStackObj][SetupOwnerButtons] Local client is NOT owner and this window is not published!"
                            )
                        );

                        statusBar.StatusBarView.SwitchToControlBar();
                        statusBar.SetOwnerControlableBtns(false);
                        statusBar.ShowOwnerVisibleUis(false);
                        statusBar.StatusBarView.SetRequestControlBtnEnable(false);
                    }
                }
            }
            else
            {
                // Nothing on the status bar is changed here except the co-owner flag cleared at
                // the top.
                Debug.LogError(
                    string.Format(
                        "[NORVATECUiStackObj][SetupOwnerButtons] myPublishedContentWindowData is null or owner id is empty"
                    )
                );
            }
        }

        /// <summary>
        /// Sends the new locked flag for this window's guid to the server. On success it parses the
        /// response as window data and copies only isLocked into the shared data, then calls inCb.
        /// Failures go to inErrCb. With no data, inErrCb is called right away with a fixed message
        /// and no request is made.
        /// </summary>
        public virtual void SetDecoLocked(bool inLocked, CallbackDefs.VoidDelegate inCb, CallbackDefs.StringDelegate inErrCb)
        {
            Debug.Log(string.Format(
                "[NORVATECUiStackObj][SetDecoLocked][Enter]"
            ));

            if (null != myPublishedContentWindowData)
            {
                VRMeeting.Data.UpdateContentWindowLockedInputData tempDataIn =
                    new VRMeeting.Data.UpdateContentWindowLockedInputData();
                tempDataIn.guid = myPublishedContentWindowData.guid;
                tempDataIn.isLocked = inLocked;

                VrMeetingWebServiceHelper tempWebService =
                    new VrMeetingWebServiceHelper();

                /// If server change is done, the rest of the behavior will be handled by multiplayer.
                tempWebService.UpdateContentWindowLockedRequest(
                    tempDataIn,
                    (string inStr) =>
                    {
                        Debug.Log(string.Format(
                            "[NORVATECUiStackObj][SetDecoLocked] UpdateContentWindowLockedRequest complete"
                        ));
                        // The response is expected to be window data JSON. If parsing yields null,
                        // the local flag is left unchanged and only an error is logged.
                        VRMeeting.Data.PublishedContentWindowData tempWinData =
                            JsonUtility.FromJson<VRMeeting.Data.PublishedContentWindowData>(inStr);
                        if (null != tempWinData)
                        {
                            Debug.Log(string.Format(
                                "[NORVATECUiStackObj][SetDecoLocked] Set isLocked from : {0} to : {1}",
                                myPublishedContentWindowData.isLocked.ToString(),
                                tempWinData.isLocked.ToString()
                            ));
                            myPublishedContentWindowData.isLocked = tempWinData.isLocked;
                        }
                        else
                        {
                            Debug.LogError(string.Format(
                                "[NORVATECUiStackObj][SetDecoLocked] tempWinData is null, raw string : {0}",
                                inStr
                            ));
                        }
                        // The success callback runs whether or not the response could be parsed,
                        // so callers cannot tell from it alone whether isLocked was updated.
                        if (null != inCb)
                        {
                            inCb();
                        }
                    },
                    (string inErr) =>
                    {
                        Debug.Log(string.Format(
                            "[NORVATECUiStackObj][SetDecoLocked] UpdateContentWindowFlatRequest failed, inErr : {0}",
                            inErr
                        ));
                        if (null != inErrCb)
                        {
                            inErrCb(inErr);
                        }
                    },
                    /// Explicitly remind the user to sign in, unless for debug situation
                    false
                );
            }
            else
            {
                Debug.LogError(
                    string.Format(
                        "[NORVATECUiStackObj][SetDecoLocked] myPublishedContentWindowData is null"
                    )
                );

                // This error is reported synchronously, before the method returns, unlike request
                // failures, which come through the web service's error callback.
                if (null != inErrCb)
                {
                    inErrCb("myPublishedContentWindowData is null");
                }
            }

            Debug.Log(string.Format(
                "[NORVATECUiStackObj][SetDecoLocked][Leave]"
            ));
        }

        /// <summary>
        /// Mirrors SetDecoLocked for the flat flag: the request carries guid and isFlat, and
        /// success copies only isFlat from the parsed response before calling inCb.
        /// </summary>
        public virtual void SetFlat(bool inFlat, CallbackDefs.VoidDelegate inCb, CallbackDefs.StringDelegate inErrCb)
        {
            Debug.Log(string.Format(
                "[NORVATECUiStackObj][SetFlat][Enter]"
            ));

            if (null != myPublishedContentWindowData)
            {
                VRMeeting.Data.UpdateContentWindowFlatInputData tempDataIn =
                    new VRMeeting.Data.UpdateContentWindowFlatInputData();
                tempDataIn.guid = myPublishedContentWindowData.guid;
                tempDataIn.isFlat = inFlat;

                VrMeetingWebServiceHelper tempWebService =
                    new VrMeetingWebServiceHelper();

                /// If server change is done, the rest of the behavior will be handled by multiplayer.
                tempWebService.UpdateContentWindowFlatRequest(
                    tempDataIn,
                    (string inStr) =>
                    {
                        Debug.Log(string.Format(
                            "[NORVATECUiStackObj][SetFlat] UpdateContentWindowFlatRequest complete"
                        ));
                        VRMeeting.Data.PublishedContentWindowData tempWinData =
                            JsonUtility.FromJson<VRMeeting.Data.PublishedContentWindowData>(inStr);
                        // When the response does not parse, isFlat keeps its old value, but inCb
                        // below still runs.
                        if (null != tempWinData)
                        {
                            Debug.Log(string.Format(
                                "[NORVATECUiStackObj][SetFlat] Set isFlat from : {0} to : {1}",
                                myPublishedContentWindowData.isFlat.ToString(),
                                tempWinData.isFlat.ToString()
                            ));
                            myPublishedContentWindowData.isFlat = tempWinData.isFlat;
                        }
                        else
                        {
                            Debug.LogError(string.Format(
                                "[NORVATECUiStackObj][SetFlat] tempWinData is null, raw string : {0}",
                                inStr
                            ));
                        }
                        if (null != inCb)
                        {
                            inCb();
                        }
                    },
                    (string inErr) =>
                    {
                        Debug.Log(string.Format(
                            "[NORVATECUiStackObj][SetFlat] UpdateContentWindowFlatRequest failed, inErr : {0}",
                            inErr
                        ));
                        if (null != inErrCb)
                        {
                            inErrCb(inErr);
                        }
                    },
                    /// Explicitly remind the user to sign in, unless for debug situation
                    false
                );
            }
            else
            {
                Debug.LogError(
                    string.Format(
                        "[NORVATECUiStackObj][SetFlat] myPublishedContentWindowData is null"
                    )
                );

                if (null != inErrCb)
                {
                    inErrCb("myPublishedContentWindowData is null");
                }
            }

            Debug.Log(string.Format(
                "[NORVATECUiStackObj][SetFlat][Leave]"
            ));
        }

        /// <summary>
        /// Rebuilds the whole status bar from the published data. It runs ownership buttons first,
        /// then the owner name (preferring the online user's current name), then the scale
        /// selector, then the lock buttons. Last, it hides the lock buttons for a non-owner when
        /// the window sits on a big screen. Without data or owner id, it only resets the scale
        /// selector to ONE.
        /// </summary>
        public virtual void SetupStatusBar()
        {
            Debug.Log(
                string.Format(
                    "[NORVATECUiStackObj][SetupStatusBar][Enter]"
                )
            );

            if (null != myPublishedContentWindowData &&
                !string.IsNullOrEmpty(myPublishedContentWindowData.ownerId)
            )
            {
                if (null != statusBar)
                {
                    /// First, check if this window is owned by self or other users
                    SetupOwnerButtons();

                    /// Check if online user name exist
                    if (!string.IsNullOrEmpty(myPublishedContentWindowData.ownerId))
                    {
                        // If the owner is online, the stored owner name is overwritten with their
                        // current profile name. An offline owner keeps the stored name.
                        VRMeeting.Users.User tempUpdatedOwnerUser =
                            VRMeetingDataManager.instance.UsersData.GetOnlineUser(myPublishedContentWindowData.ownerId);
                        if (null != tempUpdatedOwnerUser)
                        {
                            Debug.Log(string.Format(
                                "[NORVATECUiStackObj][SetupStatusBar] Use online user name"
                            ));
                            myPublishedContentWindowData.ownerName = tempUpdatedOwnerUser.Profile.Name;
                        }
                    }

                    /// Setup the ui views
                    statusBar.StatusBarView.SetOwnerName(myPublishedContentWindowData.ownerName);
                    // Only scaleX is read, and cases match exact float values. For example, 2.0
                    // selects TWO, while 3.0, 0.25 or 1.9999 fall to the default and show ONE.
                    float tempScale = myPublishedContentWindowData.scaleX;
                    switch (tempScale)
                    {
                        case (0.5f):
                            statusBar.StatusBarView.SetScaleRatioSelected(
                                NORVATECStatusBarBaseView.UiScaleRatio.ZERO_POINT_FIVE
                            );
                            break;
                        case (1.0f):
                            statusBar.StatusBarView.SetScaleRatioSelected(
                                NORVATECStatusBarBaseView.UiScaleRatio.ONE
                            );
                            break;
                        case (2.0f):
                            statusBar.StatusBarView.SetScaleRatioSelected(
                                NORVATECStatusBarBaseView.UiScaleRatio.TWO
                            );
                            break;
                        case (4.0f):
                            statusBar.StatusBarView.SetScaleRatioSelected(
                                NORVATECStatusBarBaseView.UiScaleRatio.FOUR
                            );
                            break;
                        case (8.0f):
                            statusBar.StatusBarView.SetScaleRatioSelected(
                                NORVATECStatusBarBaseView.UiScaleRatio.EIGHT
                            );
                            break;
                        default:
                            statusBar.StatusBarView.SetScaleRatioSelected(
                                NORVATECStatusBarBaseView.UiScaleRatio.ONE
                            );
                            break;
                    }

                    Debug.Log(
                        string.Format(
                            "[NORVATECUiStackObj][SetupStatusBar] isLockTransform : {0}",
                            myPublishedContentWindowData.isLockTransform
                        )
                    );
                    // A locked transform shows the unlock button, and an unlocked one shows the
                    // lock button, so the button always offers the opposite action.
                    if (myPublishedContentWindowData.isLockTransform)
                    {
                        statusBar.StatusBarView.SwitchToUnlockTransformBtn();
                    }
                    else
                    {
                        statusBar.StatusBarView.SwitchToLockTransformBtn();
                    }

                    /// Check if the window is on any Big Screen
                    if (null != myPublishedContentWindowData &&
                        myPublishedContentWindowData.ownerId != VRMeetingDataManager.instance.UsersData.Me.Profile.Id)
                    {
                        // The big screen manager checks position, Euler rotation and local scale
                        // together. A match hides both lock buttons for this non-owner, so they
                        // cannot lock or unlock a window placed on a big screen.
                        bool tempOnBigScreen = VRMeeting.NORVATECBigScreen.VRMeetingNORVATECBigScreenManager.instance.IsTransformMatchAnyBigScreen(
                            this.transform.position,
                            this.transform.rotation.eulerAngles,
                            this.transform.localScale
                        );
                        if (tempOnBigScreen)
                        {
                            Debug.Log(
                                string.Format(
                                    "[NORVATECUiStackObj][SetupStatusBar] The window is no owned by self, and it is on big screen, hide lock transform button"
                                )
                            );
                            statusBar.StatusBarView.ShowLockTransformBtn(false);
                            statusBar.StatusBarView.ShowUnlockTransformBtn(false);
                        }
                    }
                }
                else
                {
                    Debug.LogError(
                        string.Format(
                            "[NORVATECUiStackObj][SetupStatusBar] This UI has no status bar! UI : {0}",
                            this.gameObject.name
                        )
                    );
                }
            }
            else
            {
                Debug.Log(
                    string.Format(
                        "[NORVATECUiStackObj][SetupStatusBar] No myPublishedContentWindowData"
                    )
                );

                // With no data, the scale selector is reset to ONE so it does not keep a value
                // from earlier data.
                statusBar.StatusBarView.SetScaleRatioSelected(
                    NORVATECStatusBarBaseView.UiScaleRatio.ONE
                );
            }

            Debug.Log(
                string.Format(
                    "[NORVATECUiStackObj][SetupStatusBar][Leave]"
                )
            );
        }

        /// <summary>
        /// Both getter and setter forward straight to the status bar; this component keeps no copy
        /// of the flag.
        /// </summary>
        public bool IsDraggingByOther
        {
            get
            {
                return statusBar.IsDraggingByOther;
            }
            set
            {
                statusBar.IsDraggingByOther = value;
            }
        }

        /// <summary>
        /// A locked transform always wins: dragging is turned off whatever inEnable says, and the
        /// method returns early. So the Leave log is written only when the request is passed
        /// through.
        /// </summary>
        public void SetEnableDrag(bool inEnable)
        {
            Debug.Log(
                string.Format(
                    "[NORVATECUiStackObj][SetEnableDrag][Enter] inEnable : {0}",
                    inEnable
                )
            );

            /// [NORVATEC][WindowTransformLock] Check if the transform is locked.
            if (null != myPublishedContentWindowData &&
                myPublishedContentWindowData.isLockTransform)
            {
                Debug.Log(
                    string.Format(
                        "[NORVATECUiStackObj][SetEnableDrag] isLockTransform is true"
                    )
                );
                // Even SetEnableDrag(true) ends here while isLockTransform is set. Dragging comes
                // back only after the flag is cleared and SetEnableDrag is called again.
                statusBar.SetEnableDrag(false);
                return;
            }
            else
            {
                statusBar.SetEnableDrag(inEnable);
            }

            Debug.Log(
                string.Format(
                    "[NORVATECUiStackObj][SetEnableDrag][Leave]"
                )
            );
        }

        /// <summary>
        /// The loading circle is shown by default; pass false for a plain blocker. Without a view,
        /// nothing happens.
        /// </summary>
        public void SetBlockerActive(bool inActive, bool inWithLoadingCircle = true)
        {
            if (null != uiView)
            {
                uiView.SetBlockerActive(inActive, inWithLoadingCircle);
            }
        }

        public void SetupDeviceRef(NORVATECStackUiDevice inDevice)
        {
            stackUiDeviceRef = inDevice;
        }

        /// <summary>
        /// Returns null when no device has been set; otherwise it asks the device's stack handler
        /// which stack holds this window.
        /// </summary>
        public VRMeeting.NORVATEC.UI.Panel.NORVATECUiObjStackData SearchUiInWhichStack()
        {
            if (null != stackUiDeviceRef)
            {
                return stackUiDeviceRef.StackUiHandler.SearchUiInWhichStack(this);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Maps the ratio enum to a factor: ZERO_POINT_FIVE gives 0.5, TWO gives 2, FOUR gives 4,
        /// EIGHT gives 8. ONE and any other value give 1. It then calls the float overload.
        /// </summary>
        public virtual void ScaleUiSize(NORVATECStatusBarBaseView.UiScaleRatio inScale)
        {
            Debug.Log(
                string.Format(
                    "[NORVATECUiStackObj][ScaleUiSize] Set to Scale : {0}",
                    inScale
                )
            );
            switch (inScale)
            {
                case NORVATECStatusBarBaseView.UiScaleRatio.ZERO_POINT_FIVE:
                    ScaleUiSize(0.5f);
                    break;
                case NORVATECStatusBarBaseView.UiScaleRatio.TWO:
                    ScaleUiSize(2.0f);
                    break;
                case NORVATECStatusBarBaseView.UiScaleRatio.FOUR:
                    ScaleUiSize(4.0f);
                    break;
                case NORVATECStatusBarBaseView.UiScaleRatio.EIGHT:
                    ScaleUiSize(8.0f);
                    break;
                default:
                    ScaleUiSize(1.0f);
                    break;
            }
        }

        /// <summary>
        /// Sets a uniform scale while keeping an anchor point fixed in world space. When not
        /// dragging, the anchor is the status bar position. Example: window at (0,0,0), bar at
        /// (0,1,0), scale going from 1 to 2: the window moves to the bar, gets scale 2, then moves
        /// back by (0,1,0)×2 and ends at (0,-1,0).
        /// </summary>
        public virtual void ScaleUiSize(float changedScale)
        {
            Debug.Log(
                string.Format(
                    "[NORVATECUiStackObj][ScaleUiSize] Set to Scale : {0}",
                    changedScale
                )
            );
            // The old scale is saved before any change. Only its x component is used below as the
            // divisor of the ratio, so the window is treated as uniformly scaled.
            Vector3 tempOriScale = transform.localScale;
            Debug.Log(
                    string.Format(
                        "[NORVATECUiStackObj][ScaleUiSize] Original scale : {0}",
                        tempOriScale
                    )
            );
            Vector3 tempUiToBarDir = this.statusBar.transform.position - this.transform.position;
            Debug.Log(
                string.Format(
                    "[NORVATECUiStackObj][ScaleUiSize] status bar world pos : {0}, ui world pos : {1}, tempUiToBarDir : {2}",
                    this.statusBar.transform.position,
                    this.transform.position,
                    tempUiToBarDir
                )
            );
            bool tempIsDragging = this.statusBar.IsDragging();
            Debug.Log(
                string.Format(
                    "[NORVATECUiStackObj][ScaleUiSize] tempIsDragging : {0}",
                    tempIsDragging
                )
            );
            // When dragging, the anchor is the grab point. Example: grab offset g=(0,0.5,0), ratio
            // 2: the window moves to p+g, then back by 2g to p-g. The grab point p+g stays where
            // it was, and the drag offset becomes 2g.
            if (tempIsDragging)
            {
                transform.position = transform.position + statusBar.GetDragGrabPositionOffset();
                tempUiToBarDir = statusBar.GetDragGrabPositionOffset();
            }
            else
            {
                transform.position = this.statusBar.transform.position;
            }

            transform.localScale = new Vector3(
                changedScale, changedScale, changedScale
            );

            transform.position = transform.position -
                tempUiToBarDir * (transform.localScale.x / tempOriScale.x);

            // The drag offset is reassigned to the scaled vector, so a drag in progress keeps
            // holding the same grab point after the size change.
            if (tempIsDragging)
            {
                statusBar.ReAssignDragOffset(
                    tempUiToBarDir * (transform.localScale.x / tempOriScale.x)
                );
            }

            // The new position and scale are written back to the published data, so later saves or
            // syncs see the rescaled window.
            RecordTransformAndUpdateToPublishedContentWindowData();
        }

        /// <summary>
        /// Casts a ray straight down from the status bar, up to 100 units, against the "Teleport"
        /// layer only. It returns the first hit point; if nothing is hit within range, it returns
        /// the bar's own position.
        /// </summary>
        private Vector3 StatusBarProjectedToGround()
        {
            RaycastHit[] rayResult = new RaycastHit[1];
            int horizontalLayerMask = 1 << LayerMask.NameToLayer("Teleport");
            if (Physics.RaycastNonAlloc(this.statusBar.transform.position, -Vector3.up, rayResult, 100f, horizontalLayerMask) > 0)
            {
                return rayResult[0].point;
            }
            else
            {
                return this.statusBar.transform.position;
            }
        }

        /// <summary>
        /// Routed through the IsFocus setter, so a click also raises the focus event and calls the
        /// registered callback.
        /// </summary>
        public virtual void OnBtnClickToMakeFocus()
        {
            IsFocus = true;
        }

        /// <summary>
        /// Turns on or off the colliders the laser pen uses on the view. Without a view, nothing
        /// happens.
        /// </summary>
        public virtual void SetLaserPenColliderActive(bool inActive)
        {
            if (null != uiView)
            {
                uiView.SetLaserPenColliderActive(inActive);
            }
        }

        /// <summary>
        /// To zoom and move a content image
        /// </summary>
        public virtual void UpdateContentImageZoomAndMovement(float inX, float inY, float inScaleX, float inScaleY)
        {
        }

        /// <summary>
        /// Like the other view getters below, it returns null when there is no view, so callers
        /// must handle a missing pivot or camera.
        /// </summary>
        public virtual Transform GetViewerModeCamPivot()
        {
            if (null != uiView)
            {
                return uiView.GetViewerModeCamPivot();
            }
            return null;
        }

        public virtual UnityEngine.Camera GetMirrorCamera()
        {
            if (null != uiView)
            {
                return uiView.GetMirrorCamera();
            }
            return null;
        }

        /// <summary>
        /// Forwards the active state to the view's mirror camera. Without a view, nothing happens.
        /// </summary>
        public virtual void SetMirrorCameraActive(bool inActive)
        {
            if (null != uiView)
            {
                uiView.SetMirrorCameraActive(inActive);
            }
        }

        public virtual GameObject GetCurvedBgGameObject()
        {
            if (null != uiView)
            {
                return uiView.GetCurvedBgGameObject();
            }
            return null;
        }

        /// <summary>
        /// Unlike the IsFocus setter, this changes only the frame's visibility and leaves the focus
        /// state, event and callback untouched.
        /// </summary>
        public virtual void ShowFocusFrame(bool inShow)
        {
            if (null != uiView)
            {
                uiView.ShowFocusFrame(inShow);
            }
        }

        /// <summary>
        /// Empty in this base class; subclasses that support dragging inner content fill it in.
        /// </summary>
        public virtual void SetAllowInnerContentDragging(bool inAllow)
        {

        }

        /// <summary>
        /// Sends a control request for this window to its owner through the multiplayer manager.
        /// The message carries the window guid, the owner id and the local user's id. A missing
        /// guid or owner id only logs an error, and nothing is sent.
        /// </summary>
        public virtual void SendRequestControlMessage()
        {
            Debug.Log(string.Format(
                "[NORVATECUiStackObj][SendRequestControlMessage][Enter]"
            ));
            if (null != MyPublishedContentWindowData &&
                !string.IsNullOrEmpty(MyPublishedContentWindowData.guid) &&
                !string.IsNullOrEmpty(MyPublishedContentWindowData.ownerId)
                )
            {
                Debug.Log(string.Format(
                    "[NORVATECUiStackObj][SendRequestControlMessage] Window guid : {0}, owner : {1}, requester id : {2}",
                    MyPublishedContentWindowData.guid,
                    MyPublishedContentWindowData.ownerId,
                    VRMeetingDataManager.instance.UsersData.Me.Profile.Id
                ));
                VRMeeting.Multiplayer.VRMeetingMultiplayerManager.instance.SendNORVATECRequestControlContentWindowMessage(
                   MyPublishedContentWindowData.guid,
                   MyPublishedContentWindowData.ownerId,
                   VRMeetingDataManager.instance.UsersData.Me.Profile.Id
                );
            }
            else
            {
                Debug.LogError(string.Format(
                    "[NORVATECUiStackObj][SendRequestControlMessage] MyPublishedContentWindowData is null, or guid or owner id is empty"
                ));
            }

            Debug.Log(string.Format(
                "[NORVATECUiStackObj][SendRequestControlMessage][Leave]"
            ));
        }

        /// <summary>
        /// Withdraws an earlier control request. It needs the same guid and owner id checks and
        /// sends the same three ids as SendRequestControlMessage.
        /// </summary>
        public virtual void SendUnrequestControlMessage()
        {
            Debug.Log(string.Format(
                "[NORVATECUiStackObj][SendUnrequestControlMessage][Enter]"
            ));
            if (null != MyPublishedContentWindowData &&
                !string.IsNullOrEmpty(MyPublishedContentWindowData.guid) &&
                !string.IsNullOrEmpty(MyPublishedContentWindowData.ownerId))
            {
                Debug.Log(string.Format(
                    "[NORVATECUiStackObj][SendUnrequestControlMessage] Window guid : {0}, owner : {1}, requester id : {2}",
                    MyPublishedContentWindowData.guid,
                    MyPublishedContentWindowData.ownerId,
                    VRMeetingDataManager.instance.UsersData.Me.Profile.Id
                ));
                VRMeeting.Multiplayer.VRMeetingMultiplayerManager.instance.SendNORVATECUnrequestControlContentWindowMessage(
                   MyPublishedContentWindowData.guid,
                   MyPublishedContentWindowData.ownerId,
                   VRMeetingDataManager.instance.UsersData.Me.Profile.Id
                );
            }
            else
            {
                Debug.LogError(string.Format(
                    "[NORVATECUiStackObj][SendUnrequestControlMessage] MyPublishedContentWindowData is null, or guid or owner id is empty"
                ));
            }

            Debug.Log(string.Format(
                "[NORVATECUiStackObj][SendUnrequestControlMessage][Leave]"
            ));
        }

        #region Request Control UI

        /// <summary>
        /// Empty in this base class. Neither callback is called here, so callers relying on them
        /// need a subclass that overrides it.
        /// </summary>
        public virtual void UpdateRequesterDataToServer(CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrCb)
        {

        }

        /// <summary>
        /// Shows or hides the waiting prompt. It is created only when asked to show and none exists
        /// yet, so a hide call before the first show does nothing. The parent reference is
        /// refreshed on every call.
        /// </summary>
        public virtual void ShowWaitingRequestControlUi(bool inShow)
        {
            Debug.Log(string.Format(
                "[NORVATECUiStackObj][ShowWaitingRequestControlUi][Enter] inShow : {0}",
                inShow
            ));
            if (inShow && null == waitingRequestControllerUi)
            {
                GameObject tempUi = Instantiate(
                    VRMeetingPrefabManager.instance.InMeetingPrefab.MenuPrefabsCategory.waitingRequestWindowControlUiPrefab,
                    Vector3.zero,
                    Quaternion.identity);
                if (null != tempUi)
                {
                    waitingRequestControllerUi = tempUi.GetComponent<NORVATECWaitingRequestWindowControlUiController>();
                    // Parenting to this window with zero local position and rotation and unit
                    // local scale makes the prompt follow the window and inherit its scale.
                    tempUi.transform.SetParent(this.transform);
                    tempUi.transform.localPosition = Vector3.zero;
                    tempUi.transform.localRotation = Quaternion.identity;
                    tempUi.transform.localScale = Vector3.one;
                }
                else
                {
                    Debug.LogError(
                        string.Format(
                            "[NORVATECUiStackObj][ShowWaitingRequestControlUi] Create NORVATECWaitingRequestWindowControlUiController UI failed"
                        )
                    );
                }
            }

            if (null != waitingRequestControllerUi)
            {
                waitingRequestControllerUi.SetParentUiRef(this);
                waitingRequestControllerUi.Show(inShow);
            }

            Debug.Log(string.Format(
                "[NORVATECUiStackObj][ShowWaitingRequestControlUi][Leave]"
            ));
        }

        /// <summary>
        /// Reads activeSelf, the prompt's own active flag, so the result does not depend on whether
        /// this window itself is active.
        /// </summary>
        public virtual bool IsShowingWaitingRequestControlUi()
        {
            Debug.Log(string.Format(
                "[NORVATECUiStackObj][IsShowingWaitingRequestControlUi][Enter]"
            ));
            if (null != waitingRequestControllerUi)
            {
                Debug.Log(string.Format(
                    "[NORVATECUiStackObj][IsShowingWaitingRequestControlUi][Leave] showing : {0}",
                    waitingRequestControllerUi.gameObject.activeSelf
                ));
                return waitingRequestControllerUi.gameObject.activeSelf;
            }
            else
            {
                Debug.Log(string.Format(
                    "[NORVATECUiStackObj][IsShowingWaitingRequestControlUi][Enter] showing : false"
                ));
                return false;
            }
        }

        /// <summary>
        /// Force cancel waiting request control, and send out the related messages.
        /// </summary>
        public void ForceCancelWaitingRequestControl()
        {
            // Goes through the prompt's cancel handler so the same cancel path runs as when the
            // user presses the button. If the prompt was never created, nothing is sent.
            if (null != waitingRequestControllerUi)
            {
                Debug.Log(string.Format(
                    "[NORVATECUiStackObj][ForceCancelWaitingRequestControl]"
                ));
                waitingRequestControllerUi.OnCancelBtnClick();
            }
        }

        /// <summary>
        /// Shows or hides the prompt for another user's control request. It is created on the first
        /// show, and the parent reference is set only at that point. The requester id is passed on
        /// every call, including hide calls.
        /// </summary>
        public virtual void ShowSomeoneRequestControlUi(bool inShow, string inRequesterId)
        {
            Debug.Log(string.Format(
                "[NORVATECUiStackObj][ShowSomeoneRequestControlUi][Enter] inShow : {0}, inRequesterId : {1}",
                inShow,
                inRequesterId
            ));
            if (inShow && null == requestControlUi)
            {
                GameObject tempUi = Instantiate(
                    VRMeetingPrefabManager.instance.MenuPrefabsCategory.requestWindowControlUiPrefab,
                    Vector3.zero,
                    Quaternion.identity);
                if (null != tempUi)
                {
                    requestControlUi = tempUi.GetComponent<NORVATECRequestWindowControlUiController>();
                    tempUi.transform.SetParent(this.transform);
                    tempUi.transform.localPosition = Vector3.zero;
                    tempUi.transform.localRotation = Quaternion.identity;
                    tempUi.transform.localScale = Vector3.one;
                    requestControlUi.SetParentUiRef(this);
                }
                else
                {
                    Debug.LogError(
                        string.Format(
                            "[NORVATECUiStackObj][ShowSomeoneRequestControlUi] Create NORVATECRequestWindowControlUiController UI failed"
                        )
                    );
                }
            }

            if (null != requestControlUi)
            {
                requestControlUi.SetRequesterIdAndShowInfo(inRequesterId);
                requestControlUi.Show(inShow);
            }

            Debug.Log(string.Format(
                "[NORVATECUiStackObj][ShowSomeoneRequestControlUi][Leave]"
            ));
        }

        /// <summary>
        /// True only when the prompt exists and its own active flag is set.
        /// </summary>
        public virtual bool IsRequestControlUiShowing()
        {
            if (null != requestControlUi && requestControlUi.gameObject.activeSelf)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        #endregion

        /// <summary>
        /// Walks every big screen slot the manager reports and skips null slots. It returns true on
        /// the first slot whose local scale equals this window's, using Unity's Vector3 equality,
        /// which tolerates tiny float differences. With zero screens it returns false.
        /// </summary>
        public bool IsSizeAsBigScreen()
        {
            int tempBigScreenNum = VRMeeting.NORVATECBigScreen.VRMeetingNORVATECBigScreenManager.instance.GetBigScreenNumber();
            for (int i = 0; i < tempBigScreenNum; ++i)
            {
                Transform tempBigScreenTransform =
                    VRMeeting.NORVATECBigScreen.VRMeetingNORVATECBigScreenManager.instance.GetBigScreenSlotTransform(i);
                if (null != tempBigScreenTransform)
                {
                    /// Check if the scale is as the same as big screen slots
                    if (this.transform.localScale == tempBigScreenTransform.localScale)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public bool IsDestroyed
        {
            get
            {
                return this.isDestroyed;
            }
        }

        /// <summary>
        /// Sets the destroyed flag read through IsDestroyed. A subclass that overrides this method
        /// keeps the flag only by calling the base version.
        /// </summary>
        protected virtual void OnDestroy()
        {
            Debug.Log(
                string.Format(
                    "[NORVATECUiStackObj][OnDestroy] go : {0} go id : {1}",
                    this.gameObject.name,
                    this.gameObject.GetInstanceID()
                )
            );
            isDestroyed = true;
        }

        /// <summary>
        /// Uses the prompt's reject handler, so the same rejection path runs as when the button is
        /// pressed. It acts only while the prompt is shown.
        /// </summary>
        public void ForceRejectRequestPermissionControl()
        {
            Debug.Log(string.Format(
                "[NORVATECUiStackObj][ForceRejectRequestPermissionControl][Enter]"
            ));
            if (null != requestControlUi && requestControlUi.gameObject.activeSelf)
            {
                requestControlUi.OnRejectBtnClick();
            }

            Debug.Log(string.Format(
                "[NORVATECUiStackObj][ForceRejectRequestPermissionControl][Leave]"
            ));
        }

        /// <summary>
        /// The status bar is asked to remove co-owners only when the stored co-owner id string is
        /// non-empty.
        /// </summary>
        public void ForceRemoveCoOwner()
        {
            if (!string.IsNullOrEmpty(myPublishedContentWindowData.coOwnerIds))
            {
                statusBar.ForceRemoveCoOwner();
            }
        }

        /// <summary>
        /// Forwards to the view's background interaction button. Without a view, nothing happens.
        /// </summary>
        public void EnableBgInteractBtn(bool inEnable)
        {
            if (null != uiView)
            {
                uiView.EnableBgInteractBtn(inEnable);
            }
        }

        /// <summary>
        /// Empty in this base class, like the flat, deco-lock and alignment hooks that follow;
        /// subclasses give them behaviour.
        /// </summary>
        public virtual void GenerateFlatUi()
        {

        }

        public virtual void DestroyFlatUi()
        {

        }

        public virtual void SwitchToDecoLock()
        {

        }

        public virtual void SwitchToDecoUnlock()
        {

        }

        public virtual void MakeTransformAlignWithFlatUi()
        {

        }

        /// <summary>
        /// Asks the server to lock this window's transform. Missing data or guid is reported
        /// through inErrCb at once, with "No myPublishedContentWindowData" or "No window guid". The
        /// caller's callbacks go directly to the request. The local isLockTransform is not changed
        /// here; UpdateLockTransformData does that.
        /// </summary>
        public virtual void LockTransform(
            CallbackDefs.StringDelegate inCb,
            CallbackDefs.StringDelegate inErrCb
        )
        {
            Debug.Log(
                string.Format(
                    "[NORVATECUiStackObj][LockTransform][Enter]"
                )
            );

            if (null == myPublishedContentWindowData)
            {
                Debug.LogError(
                    string.Format(
                        "[NORVATECUiStackObj][LockTransform] myPublishedContentWindowData is null"
                    )
                );

                if (null != inErrCb)
                {
                    inErrCb(string.Format(
                        "No myPublishedContentWindowData"
                    ));
                }
                return;
            }
            else if (string.IsNullOrEmpty(myPublishedContentWindowData.guid))
            {
                Debug.LogError(
                    string.Format(
                        "[NORVATECUiStackObj][LockTransform] guid is null or empty"
                    )
                );

                if (null != inErrCb)
                {
                    inErrCb("No window guid");
                }
                return;
            }
            else
            {
                VRMeeting.Data.UpdateContentWindowLockTransformInputData tempInput =
                    new VRMeeting.Data.UpdateContentWindowLockTransformInputData();
                tempInput.guid = myPublishedContentWindowData.guid;
                // The request always asks for a lock. UnlockTransform sends the same request type
                // with false.
                tempInput.lockTransform = true;

                VrMeetingWebServiceHelper tempWebService =
                    new VrMeetingWebServiceHelper();

                tempWebService.UpdateContentWindowLockTransformRequest(
                    tempInput,
                    /// Input the callback to caller
                    inCb,
                    inErrCb,
                    /// Explicitly remind the user to sign in, unless for debug situation.
                    false
                );
            }

            Debug.Log(
                string.Format(
                    "[NORVATECUiStackObj][LockTransform][Leave]"
                )
            );
        }

        /// <summary>
        /// Mirror of LockTransform that sends lockTransform false. It has the same early errors and
        /// passes the caller's callbacks the same way.
        /// </summary>
        public virtual void UnlockTransform(
            CallbackDefs.StringDelegate inCb,
            CallbackDefs.StringDelegate inErrCb
        )
        {
            Debug.Log(
                string.Format(
                    "[NORVATECUiStackObj][UnlockTransform][Enter]"
                )
            );

            if (null == myPublishedContentWindowData)
            {
                Debug.LogError(
                    string.Format(
                        "[NORVATECUiStackObj][UnlockTransform] myPublishedContentWindowData is null"
                    )
                );

                if (null != inErrCb)
                {
                    inErrCb(string.Format(
                        "No myPublishedContentWindowData"
                    ));
                }
                return;
            }
            else if (string.IsNullOrEmpty(myPublishedContentWindowData.guid))
            {
                Debug.LogError(
                    string.Format(
                        "[NORVATECUiStackObj][UnlockTransform] guid is null or empty"
                    )
                );

                if (null != inErrCb)
                {
                    inErrCb("No window guid");
                }
                return;
            }
            else
            {
                VRMeeting.Data.UpdateContentWindowLockTransformInputData tempInput =
                    new VRMeeting.Data.UpdateContentWindowLockTransformInputData();
                tempInput.guid = myPublishedContentWindowData.guid;
                tempInput.lockTransform = false;

                VrMeetingWebServiceHelper tempWebService =
                    new VrMeetingWebServiceHelper();

                tempWebService.UpdateContentWindowLockTransformRequest(
                    tempInput,
                    /// Input the callback to caller
                    inCb,
                    inErrCb,
                    /// Explicitly remind the user to sign in, unless for debug situation.
                    false
                );
            }

            Debug.Log(
                string.Format(
                    "[NORVATECContentWindowBaseController][UnlockTransform][Leave]"
                )
            );
        }

        /// <summary>
        /// Runs when a multiplayer client announces a name change. The stored owner name and the
        /// bar label are updated only when the sender's id equals this window's owner id.
        /// </summary>
        private void OnVRMeetingMultiplayerUpdateUserNameEvent(VRMeeting.Events.Multiplayer.VRMeetingMultiplayerUpdateUserNameEvent inEvent)
        {
            Debug.Log(
                string.Format(
                    "[NORVATECUiStackObj][OnVRMeetingMultiplayerUpdateUserNameEvent][Enter]"
                )
            );
            /// [NORVATEC][UI] Check if ui window should update the window name
            if (null != MyPublishedContentWindowData &&
                !string.IsNullOrEmpty(MyPublishedContentWindowData.ownerId) &&
                inEvent.senderPlayerId == MyPublishedContentWindowData.ownerId
                )
            {
                MyPublishedContentWindowData.ownerName = inEvent.userName;
                statusBar.StatusBarView.SetOwnerName(MyPublishedContentWindowData.ownerName);
            }
            Debug.Log(
                string.Format(
                    "[NORVATECUiStackObj][OnVRMeetingMultiplayerUpdateUserNameEvent][Leave]"
                )
            );
        }

        /// <summary>
        /// Runs for the local user's own name change. The new name is applied only when this client
        /// owns the window, since the event carries no user id to match against other owners.
        /// </summary>
        private void OnUpdateUserNameEvent(VRMeeting.Events.UserName.UpdateUserNameEvent inEvent)
        {
            Debug.Log(
                string.Format(
                    "[NORVATECUiStackObj][OnUpdateUserNameEvent][Enter]"
                )
            );
            if (null != MyPublishedContentWindowData &&
                !string.IsNullOrEmpty(MyPublishedContentWindowData.ownerId) &&
                VRMeetingDataManager.instance.UsersData.Me.Profile.Id == MyPublishedContentWindowData.ownerId
                )
            {
                Debug.Log(
                    string.Format(
                        "[NORVATECUiStackObj][OnUpdateUserNameEvent] Window owner is self, need to update the window owner name"
                    )
                );
                MyPublishedContentWindowData.ownerName = inEvent.userName;
                statusBar.StatusBarView.SetOwnerName(MyPublishedContentWindowData.ownerName);
            }
            Debug.Log(
                string.Format(
                    "[NORVATECUiStackObj][OnUpdateUserNameEvent][Leave]"
                )
            );
        }
    }
}
