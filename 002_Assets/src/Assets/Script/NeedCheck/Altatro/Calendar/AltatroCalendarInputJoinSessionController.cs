/*
 * Runs a join-session dialog. The user types a session ID and a code on a shared virtual keyboard,
 * the pair is checked through a web service helper, and on success an event is raised that sends
 * the user through a portal to the session's room. OpenPanel resets all state and shows localized
 * placeholders. Clicking a field opens the keyboard with a key callback that depends on the mode:
 * VR submits the whole text, while non-VR mode edits one key at a time. Those callbacks feed
 * SetText, AddText or DeleteText, which keep the typed values in tempSessionID and tempSessionCode
 * apart from the labels shown, since the labels may hold placeholder text or asterisks. A small
 * event class carrying a date is also declared here.
 */
using System;
using System.Collections.Generic;
using VRMeeting.Data;
using VRMeeting.Events.UI;
using VRMeeting.Menu;
using VRMeeting.TimeUtils;
using VRMeeting.Users;
using VRMeeting.Altatro.DynamicSession;
using VRMeeting.Altatro.Events;
using VRMeeting.AltatroHomeUI.Events;
using VRMeeting.Altatro.OmniInputCursor;
using VRMeeting.Altatro.Portal;
using VRMeeting.AltatroHomeUI;
using CommonComponent;
using UnityEngine;
using TMPro;
using VRMeeting.Notification;
using VRMeeting.Altatro.TALRATIX.Events;
using VRMeeting.Altatro.Dashboard;

namespace VRMeeting.Altatro.Calendar
{
    /// <summary>
    /// Most serialized references are dereferenced without null checks, so all of them must be
    /// assigned in the scene. cyclyLoaging is the only exception.
    /// </summary>
    public class AltatroCalendarInputJoinSessionController : MonoBehaviour
    {
        [SerializeField]
        private Transform keyboardSpawner;

        [SerializeField]
        private TextMeshProUGUI titleText, titleSessionID, titleSessionCode;

        [SerializeField]
        private TextMeshProUGUI btnJoinText, btnCancelText;

        [SerializeField]
        private TextMeshProUGUI sessionID, sessionCode;

        [SerializeField]
        private TextMeshProUGUI errorText;

        /// <summary>
        /// Loading indicator, shown while a validation request is pending. It is optional, because
        /// every use checks it for null first.
        /// </summary>
        [SerializeField]
        private GameObject cyclyLoaging;

        [SerializeField]
        private GameObject inputHightlightID;

        [SerializeField]
        private GameObject inputHightlightCode;

        [SerializeField]
        private TextInputCursor inputIdCursor;

        [SerializeField]
        private TextInputCursor inputPwCursor;

        /// <summary>
        /// Portal handed to OpenPanel. When it is null, a successful join builds a new portal
        /// model, placed relative to the viewer in non-VR mode or relative to this panel in VR.
        /// </summary>
        private AltatroSuperAppPortalModel doorPortal;
        /// <summary>
        /// The values the user actually typed, which are what gets sent for validation. They are
        /// kept apart from the labels because a label may show a placeholder or asterisks instead.
        /// </summary>
        private string tempSessionID = "";
        private string tempSessionCode = "";
        /// <summary>
        /// True while the matching label shows the localized placeholder rather than typed input.
        /// SetDefaultInputSessionID and SetDefaultInputSessionCode set it, and entering text clears
        /// it.
        /// </summary>
        private bool isDefaultSessionID, isDefaultSessionCode;
        /// <summary>
        /// When true, the code label and its cursor show one asterisk per typed character instead
        /// of the code itself.
        /// </summary>
        private bool hideSessionCode = true;
        /// <summary>
        /// Uniform keyboard scale, multiplied by Vector3.one when the keyboard is created.
        /// </summary>
        private float keyBoardScale = 0.0005f;
        /// <summary>
        /// World-space offset added to the viewer's position at rig height when a new portal is
        /// placed in non-VR mode. It does not rotate with the view.
        /// </summary>
        private Vector3 v3PortalOffset = new Vector3(0, 1.5f, 0.5f);

        /// <summary>
        /// Takes effect the next time OpenKeyboard runs; a keyboard that is already open keeps its
        /// scale.
        /// </summary>
        public void SetKeyBoardScale(float fScale)
        {
            this.keyBoardScale = fScale;
        }

        /// <summary>
        /// Read only when a successful join builds a new portal in non-VR mode, so it must be set
        /// before the validation reply arrives.
        /// </summary>
        public void SetPortalOffset(Vector3 value)
        {
            this.v3PortalOffset = value;
        }

        #region InputJoinSessionUI
        /// <summary>
        /// The keyboard is closed before the object is deactivated, so the keyboard registered
        /// under this object's instance ID is released and the cursors and highlights are reset.
        /// </summary>
        public void ClosePanel()
        {
            Debug.Log("[AltatroCalendarInputJoinSessionController]:[ClosePanel]");

            CloseKeyboard();
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Pass null to take the path where a portal is built; pass a portal to reuse it. Every
        /// call clears earlier input and ends by restoring both placeholders, so the default flags
        /// are true when the panel appears.
        /// </summary>
        public void OpenPanel(AltatroSuperAppPortalModel spacePortal = null)
        {
            Debug.Log("[AltatroCalendarInputJoinSessionController]:[InitOpenPanel]");

            doorPortal = spacePortal;
            gameObject.SetActive(true);
            HideErrorMsg();
            inputHightlightID.SetActive(false);
            inputHightlightCode.SetActive(false);

            inputIdCursor.DisableCursor();
            inputPwCursor.DisableCursor();

            if (cyclyLoaging != null)
            {
                cyclyLoaging.SetActive(false);
            }

            // Because these are cleared, a reopened dialog refuses to join until both values are
            // typed again.
            tempSessionID = "";
            tempSessionCode = "";

            titleText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Map_JoinSessionDialog_Title");
            titleSessionID.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_SessionUi_SessionInfo_SessionId");
            titleSessionCode.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_SessionUi_SessionInfo_SessionCode");
            btnJoinText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Map_JoinSessionDialog_JoinButton");
            btnCancelText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_BtnHint_Cancel");

            SetDefaultInputSessionID();
            SetDefaultInputSessionCode();
        }

        public void OnClickCancelBtn()
        {
            Debug.Log("[AltatroCalendarInputJoinSessionController]:[OnClickCancelJoinSessionInputBtn]");
            ClosePanel();
        }

        /// <summary>
        /// Empty input is rejected locally. Otherwise the spinner is shown and a request is sent,
        /// and the reply lands in one of the two callbacks passed to the helper; both of them hide
        /// the spinner.
        /// </summary>
        public void OnClickJoinSessionBtn()
        {
            Debug.Log("[AltatroCalendarInputJoinSessionController]:[OnClickJoinSessionBtn]");

            // Error Msg
            if (string.IsNullOrEmpty(tempSessionID) || string.IsNullOrEmpty(tempSessionCode))
            {
                Debug.Log("[AltatroCalendarInputJoinSessionController]:[OnClickJoinSessionBtn]: value is null or empty");
                ShowErrorMsg(SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Map_JoinSessionDialog_ErrorMsg_Incorrect"));
                return;
            }

            if (cyclyLoaging != null)
            {
                cyclyLoaging.SetActive(true);
            }

            // Only the stored values are sent, never the label text, so placeholders and asterisks
            // cannot leak into the request.
            ValidateSessionIdAndCodeInputModel input = new ValidateSessionIdAndCodeInputModel();
            input.sessionId = tempSessionID;
            input.sessionCode = tempSessionCode;

            VrMeetingWebServiceHelperForTalratixDynamicSession helper = new VrMeetingWebServiceHelperForTalratixDynamicSession();
            helper.ValidateSessionIdAndCodeRequest(input, OnCheckJoinSessionComplete, OnCheckJoinSessionFailed);
        }

        /// <summary>
        /// A request failure shows the same message as a wrong ID or code. The panel stays open so
        /// the user can retry.
        /// </summary>
        private void OnCheckJoinSessionFailed(string inStr)
        {
            Debug.LogError("[AltatroCalendarInputJoinSessionController]:[OnCheckJoinSessionFailed]: " + inStr);
            ShowErrorMsg(SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Map_JoinSessionDialog_ErrorMsg_Incorrect"));
            if (cyclyLoaging != null)
            {
                cyclyLoaging.SetActive(false);
            }
        }

        /// <summary>
        /// Checks run in this order: the literal invalid reply, a null parse, missing room fields,
        /// not started, and expired. The first check that fails shows a message and returns. Only
        /// the not-started case closes the panel; the others leave it open.
        /// </summary>
        private void OnCheckJoinSessionComplete(string inStr)
        {
            if (cyclyLoaging != null)
            {
                cyclyLoaging.SetActive(false);
            }

            // The reply is compared as raw JSON text, so the surrounding quotes are part of the
            // string being matched.
            if (inStr == "\"invalid\"") // "invalid" with additional \"
            {
                Debug.Log("[AltatroCalendarInputJoinSessionController]:[OnCheckJoinSessionComplete]: Invalid");
                ShowErrorMsg(SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Map_JoinSessionDialog_ErrorMsg_Incorrect"));
                return;
            }

            // JSON fields absent from the reply keep their default values, so a reply without room
            // data is caught by the empty-field check below rather than here.
            DynamicSessionData sessionData = JsonUtility.FromJson<DynamicSessionData>(inStr);
            if (sessionData == null)
            {
                Debug.LogError("[AltatroCalendarInputJoinSessionController]:[OnCheckJoinSessionComplete]: Data is null");
                ShowErrorMsg(SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Map_JoinSessionDialog_ErrorMsg_Incorrect"));
                return;
            }

            // All four values must be non-empty. dynamicRoomPartCode, used below as the portal
            // password, is not part of this check.
            if (string.IsNullOrEmpty(sessionData.dynamicRoomId) ||
                string.IsNullOrEmpty(sessionData.dynamicRoomToken) ||
                string.IsNullOrEmpty(sessionData.dynamicRoomHostCode) ||
                string.IsNullOrEmpty(sessionData.customScene))
            {
                Debug.LogError("[AltatroCalendarInputJoinSessionController]:[OnCheckJoinSessionComplete]: Error data");
                ShowErrorMsg(SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Map_JoinSessionDialog_ErrorMsg_Incorrect"));
                return;
            }

            // Both comparisons are strict, so a current time exactly equal to the start or end
            // time still counts as joinable. For example, with now at 1000 and the start at 1200,
            // the notice is shown, the calendar is asked to refresh and the panel closes.
            if (TimeUtility.GetCurTimeStamp() < sessionData.sessionStartTime)
            {
                Debug.Log("[AltatroCalendarInputJoinSessionController]:[OnCheckJoinSessionComplete] " +
                          "Session hasn't started yet, cur time : " + TimeUtility.GetCurTimeStamp() +
                          ", session start time : " + sessionData.sessionStartTime);
                string notStartedYetMsg = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Notification_SessionNotStartedYet");
                EventBus.TriggerEvent(new CreateOmniCommonNotificationEvent(OmniCommonNotificationView.NotificationIcon.Notice, notStartedYetMsg));
                EventBus.TriggerEvent(new RefreshCalendarEvent());
                ClosePanel();
                return;
            }

            // With the end at 900 and now at 1000, the expired message is shown and the panel
            // stays open.
            if (TimeUtility.GetCurTimeStamp() > sessionData.sessionEndTime)
            {
                Debug.Log("[AltatroCalendarInputJoinSessionController]:[OnCheckJoinSessionComplete] " +
                          "Session expired, cur time : " + TimeUtility.GetCurTimeStamp() +
                          ", session end time : " + sessionData.sessionEndTime);
                ShowErrorMsg(SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_JoinSessionDialog_ErrorMsg_Expired"));
                return;
            }
            else if (doorPortal == null) //Via calendar, not via portal
            {
                AltatroSuperAppPortalModel tempPortalModel = new AltatroSuperAppPortalModel();
                tempPortalModel.RoomId = sessionData.dynamicRoomId;
                tempPortalModel.RoomToken = sessionData.dynamicRoomToken;
                tempPortalModel.Password = sessionData.dynamicRoomPartCode;
                tempPortalModel.sceneKey = sessionData.customScene;

                if (VRSystem.instance.IsNonVRMode)
                {
                    // The height comes from the camera rig root rather than the head, so the
                    // portal sits relative to the floor instead of eye level.
                    float cameraRigHeight = VRSystem.instance.CameraRigRoot.transform.position.y;

                    Transform viewTransform = VRSystem.instance.HmdManager.CameraHeadObj.transform;
                    Vector3 viewForward = viewTransform.forward; // Where current view forward(in world space)
                    // Dropping the vertical part keeps the forward step horizontal when the viewer
                    // looks up or down. Normalize then restores a length of 1, so the step is
                    // exactly one unit. When looking straight down, the vector is too small and
                    // Unity sets it to zero, so no forward step is taken.
                    viewForward.y = 0; 
                    viewForward.Normalize();

                    Vector3 viewTransformPos = viewTransform.position; 
                    Vector3 viewTransformEulerAngle = viewTransform.rotation.eulerAngles;

                    // Example: head at (2, 1.7, 3), rig y 0, facing +x. The base position is (2,
                    // 0, 3) + (0, 1.5, 0.5) = (2, 1.5, 3.5), and the forward step gives (3, 1.5,
                    // 3.5).
                    tempPortalModel.OpenOnPosition = new Vector3(viewTransformPos.x, cameraRigHeight, viewTransformPos.z) + v3PortalOffset;
                    tempPortalModel.OpenOnPosition += viewForward; // move portal forward 1m to avoid colliding with the waiting room dialog

                    // Only the yaw is kept, so the portal stands upright and faces the way the
                    // viewer is looking.
                    tempPortalModel.OpenOnRotation = new Vector3(0, viewTransformEulerAngle.y, 0);
                }
                else
                {
                    // In VR the portal opens 0.6 units in front of this panel and copies the
                    // panel's full rotation.
                    tempPortalModel.OpenOnPosition = transform.position + transform.forward * 0.6f;
                    tempPortalModel.OpenOnRotation = transform.rotation.eulerAngles;
                }                

                EventBus.TriggerEvent(new AltatroUseSuperAppPortalTransitToOtherRoomEvent(tempPortalModel, sessionData));
            }
            else
            {
                // A portal given to OpenPanel is reused unchanged; its own position and rotation
                // apply.
                EventBus.TriggerEvent(new AltatroUseSuperAppPortalTransitToOtherRoomEvent(doorPortal, sessionData));
            }

            // Reached only after a transit event was raised; every error path returns before this
            // point.
            EventBus.TriggerEvent(new HideAgendaEvent());
            EventBus.TriggerEvent(new HideDashboardEvent());
            ClosePanel();
        }

        /// <summary>
        /// Highlights the ID field and shows the stored ID at the cursor, which is empty while the
        /// placeholder is showing. In non-VR mode the keyboard text is cleared when the placeholder
        /// is showing. In VR the keyboard text is set only when a real value exists.
        /// </summary>
        public void OnClickSessionIDInput()
        {
            Debug.Log("[AltatroCalendarInputJoinSessionController]:[OnClickSessionIDInput]");

            inputHightlightID.SetActive(true);
            inputHightlightCode.SetActive(false);

            inputIdCursor.EnableCursor(tempSessionID);
            inputPwCursor.DisableCursor();

            if (VRSystem.instance.IsNonVRMode)
            {
                OpenKeyboard(OnViewerEnterSessionIDCallback);
                if (!isDefaultSessionID)
                {
                    ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetText(tempSessionID);
                }
                else
                {
                    ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetText(string.Empty);
                }
            }
            else
            {
                OpenKeyboard(OnEnterSessionIDCallback);
                if (!isDefaultSessionID)
                {
                    ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetText(tempSessionID);
                }
            }
        }

        /// <summary>
        /// Same flow as the ID field, except the cursor text is masked whenever hideSessionCode is
        /// true.
        /// </summary>
        public void OnClickSessionCodeInput()
        {
            Debug.Log("[AltatroCalendarInputJoinSessionController]:[OnClickSessionCodeInput]");

            inputHightlightCode.SetActive(true);
            inputHightlightID.SetActive(false);

            inputIdCursor.DisableCursor();

            string tempStr = "";
            if (hideSessionCode)
            {
                // One asterisk per stored character, so "ab12" becomes "****".
                for (int i = 0; i < tempSessionCode.Length; i++)
                {
                    tempStr += "*";
                }
            }
            else
            {
                tempStr = tempSessionCode;
            }
            inputPwCursor.EnableCursor(tempStr);

            if (VRSystem.instance.IsNonVRMode)
            {
                OpenKeyboard(OnViewerEnterSessionCodeCallback);
                if (!isDefaultSessionCode)
                {
                    ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetText(tempSessionCode);
                }
                else
                {
                    ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetText(string.Empty);
                }
            }
            else
            {
                OpenKeyboard(OnEnterSessionCodeCallback);
                if (!isDefaultSessionCode)
                {
                    ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetText(tempSessionCode);
                }
            }
        }

        /// <summary>
        /// The keyboard is keyed by this object's instance ID, so CloseKeyboard closes the same
        /// one. Non-VR mode creates it with no key or dirty callbacks, installs the key callback
        /// afterwards and turns the IME off. VR passes the key callback both at creation and
        /// through SetKeyPressedCallback, and locks the keyboard to English with its extra buttons
        /// disabled.
        /// </summary>
        private void OpenKeyboard(Action<MultiLanguageKeyboardBaseController.KeyType, string> pressedCallback)
        {
            HideErrorMsg();

            if (VRSystem.instance.IsNonVRMode)
            {
                ManagerComponent<MultiLanguageKeyboardManager>.Instance.CreateOrReOpenKeyboard(
                                  gameObject.GetInstanceID(),
                                  keyboardSpawner.transform.position,
                                  Vector3.one * keyBoardScale,
                                  new Vector3(keyboardSpawner.transform.eulerAngles.x, keyboardSpawner.transform.eulerAngles.y, 0),
                                  CurrentKeyboardPlace.Lobby,
                                  true,
                                  CloseKeyboard,
                                  null,
                                  null,
                                  null,
                                  null);

                ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetKeyboardLanguage(KeyboardLanguageType.VIEWER_CANVAS);
                ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetKeyPressedCallback(pressedCallback);
                ManagerComponent<MultiLanguageKeyboardManager>.Instance.ActiveIME(false);
            }
            else
            {
                ManagerComponent<MultiLanguageKeyboardManager>.Instance.CreateOrReOpenKeyboard(
                                   gameObject.GetInstanceID(),
                                   keyboardSpawner.transform.position,
                                   Vector3.one * keyBoardScale,
                                   new Vector3(keyboardSpawner.transform.eulerAngles.x, keyboardSpawner.transform.eulerAngles.y, 0),
                                   CurrentKeyboardPlace.Lobby,
                                   true,
                                   CloseKeyboard,
                                   pressedCallback,
                                   OnInputDirty);

                ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetKeyboardLanguage(KeyboardLanguageType.ENG);
                ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetWhiteSpaceButtonEnabled(false);
                ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetPrivate(false);
                ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetLanguageChangeEnable(false);
                ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetSettingBtnEnabled(false);
                ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetKeyPressedCallback(pressedCallback);
            }
        }

        /// <summary>
        /// VR path: every key raises a ClickEvent. Only OUTPUT or ENTER submits, and then the
        /// keyboard's full text replaces the field through SetText.
        /// </summary>
        private void OnEnterSessionIDCallback(MultiLanguageKeyboardBaseController.KeyType type, string text)
        {
            EventBus.TriggerEvent(new ClickEvent());
            if (type == MultiLanguageKeyboardBaseController.KeyType.OUTPUT || type == MultiLanguageKeyboardBaseController.KeyType.ENTER)
            {
                CloseKeyboard();
                SetText(ref sessionID, text);
                // SetText has just re-enabled this cursor, and this call turns it off again, so
                // the field ends without a cursor after submission.
                inputIdCursor.DisableCursor();
            }
        }

        private void OnEnterSessionCodeCallback(MultiLanguageKeyboardBaseController.KeyType type, string text)
        {
            EventBus.TriggerEvent(new ClickEvent());
            if (type == MultiLanguageKeyboardBaseController.KeyType.OUTPUT || type == MultiLanguageKeyboardBaseController.KeyType.ENTER)
            {
                CloseKeyboard();
                SetText(ref sessionCode, text);
                inputPwCursor.DisableCursor();
            }
        }

        /// <summary>
        /// Non-VR path, handled per key: BACKSPACE removes one character, OUTPUT appends the
        /// entered string, and ENTER only closes the keyboard. Any other key type is ignored.
        /// </summary>
        private void OnViewerEnterSessionIDCallback(MultiLanguageKeyboardBaseController.KeyType keyType, string enterString)
        {
            if (keyType == MultiLanguageKeyboardBaseController.KeyType.BACKSPACE)
            {
                DeleteText(ref sessionID);
            }
            else if (keyType == MultiLanguageKeyboardBaseController.KeyType.OUTPUT)
            {
                AddText(ref sessionID, enterString);
            }
            else if (keyType == MultiLanguageKeyboardBaseController.KeyType.ENTER)
            {
                CloseKeyboard();
            }
        }

        private void OnViewerEnterSessionCodeCallback(MultiLanguageKeyboardBaseController.KeyType keyType, string enterString)
        {
            if (keyType == MultiLanguageKeyboardBaseController.KeyType.BACKSPACE)
            {
                DeleteText(ref sessionCode);
            }
            else if (keyType == MultiLanguageKeyboardBaseController.KeyType.OUTPUT)
            {
                AddText(ref sessionCode, enterString);
            }
            else if (keyType == MultiLanguageKeyboardBaseController.KeyType.ENTER)
            {
                CloseKeyboard();
            }
        }

        /// <summary>
        /// Does nothing while a placeholder is showing. Otherwise it removes the last character
        /// from both the label and the stored value; this relies on both having the same length,
        /// which holds whether the label is masked or plain.
        /// </summary>
        private void DeleteText(ref TextMeshProUGUI theText)
        {
            if ((theText == sessionID && isDefaultSessionID) ||
               (theText == sessionCode && isDefaultSessionCode)) return;

            if (theText.text.Length > 0)
            {
                theText.text = theText.text.Remove(theText.text.Length - 1, 1);
                if (theText == sessionCode)
                {
                    // For the code, the cursor is rebuilt from the shortened stored value, so with
                    // masking on "ab1" shows "***".
                    tempSessionCode = tempSessionCode.Remove(tempSessionCode.Length - 1, 1);

                    string tempStr = "";
                    if (hideSessionCode)
                    {
                        for (int i = 0; i < tempSessionCode.Length; i++)
                        {
                            tempStr += "*";
                        }
                    }
                    else
                    {
                        tempStr = tempSessionCode;
                    }
                    inputPwCursor.EnableCursor(tempStr);
                }
                else
                {
                    tempSessionID = tempSessionID.Remove(tempSessionID.Length - 1, 1);
                    inputIdCursor.EnableCursor(tempSessionID);
                }
            }

            // After the last character is deleted, the placeholder and its flag come back, so a
            // further backspace returns early at the top.
            if (theText.text.Length == 0)
            {
                if (theText == sessionID)
                {
                    SetDefaultInputSessionID();
                }
                else
                {
                    SetDefaultInputSessionCode();
                }
            }
        }

        /// <summary>
        /// Replaces the whole value. Newlines are removed and the text is lowercased, so "AB\n12"
        /// is stored as "ab12" and shown as "****" when masked. If nothing is left after stripping,
        /// the placeholder is restored.
        /// </summary>
        private void SetText(ref TextMeshProUGUI theText, string sText)
        {
            sText = sText.Replace("\n", "");
            sText = sText.ToLower();

            if (theText == sessionCode)
            {
                if (isDefaultSessionCode)
                {
                    theText.text = "";
                }

                tempSessionCode = sText;

                if (hideSessionCode)
                {
                    string tempStr = "";
                    for (int i = 0; i < tempSessionCode.Length; i++)
                    {
                        tempStr += "*";
                    }
                    theText.text = tempStr;
                }
                else
                {
                    theText.text = sText;
                }
                inputPwCursor.EnableCursor(theText.text);

                if (tempSessionCode.Length == 0)
                {
                    SetDefaultInputSessionCode();
                }
                else
                {
                    isDefaultSessionCode = false;
                }
            }
            else
            {
                if (isDefaultSessionID)
                {
                    theText.text = "";
                }

                tempSessionID = sText;

                theText.text = sText;
                inputIdCursor.EnableCursor(tempSessionID);

                if (tempSessionID.Length == 0)
                {
                    SetDefaultInputSessionID();
                }
                else
                {
                    isDefaultSessionID = false;
                }
            }

        }

        /// <summary>
        /// Appends to the value using the same newline stripping and lowercasing. The placeholder
        /// is cleared before the first append, so its text never mixes with typed input.
        /// </summary>
        private void AddText(ref TextMeshProUGUI theText, string sText)
        {
            sText = sText.Replace("\n", "");
            sText = sText.ToLower();

            if (theText == sessionCode)
            {
                if (isDefaultSessionCode)
                {
                    theText.text = "";
                }

                isDefaultSessionCode = false;
                tempSessionCode += sText;

                if (hideSessionCode)
                {
                    string tempStr = "";
                    for (int i = 0; i < tempSessionCode.Length; i++)
                    {
                        tempStr += "*";
                    }
                    theText.text = tempStr;
                }
                else
                {
                    theText.text = tempSessionCode;
                }
                inputPwCursor.EnableCursor(theText.text);
            }
            else
            {
                if (isDefaultSessionID)
                {
                    theText.text = "";
                }

                isDefaultSessionID = false;
                tempSessionID += sText;

                // The ID label is appended to rather than rebuilt; it stays equal to tempSessionID
                // only because both start empty and grow by the same string.
                theText.text += sText;
                inputIdCursor.EnableCursor(tempSessionID);
            }
        }

        /// <summary>
        /// Called from ClosePanel, from the submit callbacks, and as the keyboard's own close
        /// callback. It always clears both highlights and both cursors.
        /// </summary>
        private void CloseKeyboard()
        {
            ManagerComponent<MultiLanguageKeyboardManager>.Instance.CloseKeyboard(gameObject.GetInstanceID());

            inputHightlightID.SetActive(false);
            inputHightlightCode.SetActive(false);

            // Close input Cursor
            inputIdCursor.DisableCursor();
            inputPwCursor.DisableCursor();
        }

        /// <summary>
        /// Registered only on the VR path. It forwards the keyboard's dirty state to the Enter key
        /// state.
        /// </summary>
        private void OnInputDirty(bool isDirty)
        {
            ManagerComponent<MultiLanguageKeyboardManager>.Instance.SetEnterKeyPressed(isDirty);
        }

        /// <summary>
        /// Turns masking on and redraws the label as asterisks. With no code typed, the placeholder
        /// is left as it is. The cursor is refreshed only while the code field is highlighted.
        /// </summary>
        public void OnClickShowSessionCodeBtn()
        {
            hideSessionCode = true;

            if (!string.IsNullOrEmpty(tempSessionCode))
            {
                string tempStr = "";
                for (int i = 0; i < tempSessionCode.Length; i++)
                {
                    tempStr += "*";
                }
                sessionCode.text = tempStr;

                if (inputHightlightCode.activeSelf)
                {
                    inputPwCursor.EnableCursor(tempStr);
                }
            }
        }

        /// <summary>
        /// Turns masking off and shows the stored code in plain text, with the same placeholder and
        /// cursor rules as above.
        /// </summary>
        public void OnClickHideSessionCodeBtn()
        {
            hideSessionCode = false;

            if (!string.IsNullOrEmpty(tempSessionCode))
            {
                sessionCode.text = tempSessionCode;

                if (inputHightlightCode.activeSelf)
                {
                    inputPwCursor.EnableCursor(tempSessionCode);
                }
            }
        }

        /// <summary>
        /// The error label stays visible until HideErrorMsg runs, which happens in OpenPanel and
        /// whenever the keyboard opens.
        /// </summary>
        private void ShowErrorMsg(string sValue)
        {
            errorText.text = sValue;
            errorText.gameObject.SetActive(true);
        }

        private void HideErrorMsg()
        {
            errorText.gameObject.SetActive(false);
        }

        /// <summary>
        /// Showing a placeholder also sets its flag. The flag makes DeleteText ignore the field and
        /// makes SetText and AddText clear the label before writing.
        /// </summary>
        private void SetDefaultInputSessionID()
        {
            sessionID.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Map_JoinSessionDialog_EnterId");
            isDefaultSessionID = true;
        }

        private void SetDefaultInputSessionCode()
        {
            sessionCode.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Map_JoinSessionDialog_EnterCode");
            isDefaultSessionCode = true;
        }

        #endregion

    }

    /// <summary>
    /// Event payload holding a single date, assigned once in the constructor and read-only
    /// afterwards.
    /// </summary>
    [System.Serializable]
    public class ShowSessionsAgendaEvent
    {
        public readonly DateTime dateTime;
        public ShowSessionsAgendaEvent(DateTime date)
        {
            dateTime = date;
        }
    }
}
