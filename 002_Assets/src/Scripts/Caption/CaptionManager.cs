/*
 * Connects the room's live caption and transcribed-meeting features to a CaptionAIManagerWrapper
 * SDK object. Event-bus messages and the public ...ByAltatro entry points update a chain of flags.
 * Server switch states set caption and meeting availability. That availability, plus other
 * players' availability and isInitByAltatro, decides whether the wrapper is initialized. A
 * successful init joins the SDK room, and an open caption UI or a recording note then starts
 * captioning. Microphone audio from the voice processor is forwarded only while joined, unmuted
 * and not in private talk. Meeting state is mirrored into room properties so that joining players
 * read it back, and retries, a delayed restore and a one-hour auto close run as coroutines.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UnityEngine;
using BRARIBEX.Speech;
using SmartLocalization;
using CommonComponent;
using VRMeeting.CaptionAIUsage;
using VRMeeting.Notification;
using VRMeeting.TimeUtils;
using VRMeeting.Users;
using VRMeeting.Altatro.TALRATIX.Events;
using VRMeeting.Altatro.TALRATIX.OMC;
using VRMeeting.Session;
using VRMeeting.Data;
using VRMeeting.Multiplayer;
using VRMeeting.Events;
using VRMeeting.Events.AvatarEvents;
using VRMeeting.Events.Caption;
using VRMeeting.Events.LiveCaption;
using VRMeeting.Events.LocalMic;
using VRMeeting.Events.Multiplayer;
using VRMeeting.Events.NORVATEC;
using VRMeeting.Events.Note;
using VRMeeting.Events.SpeechToText;

namespace VRMeeting
{
    public class CaptionManager : MonoBehaviour
    {
        // Singleton
        private static CaptionManager _instance;
        /// <summary>
        /// Finds the scene's CaptionManager on first access and caches it. If no active one exists,
        /// it logs an error and returns null, so callers must null-check the result.
        /// </summary>
        public static CaptionManager instance
        {
            get
            {
                if (_instance == null)
                {
                    // Find the existing instance in the scene
                    _instance = FindObjectOfType(typeof(CaptionManager)) as CaptionManager;

                    // If there is no instance, log an error
                    if (_instance == null)
                    {
                        Debug.LogError(TAG + " There need to be one active CaptionManager script on a GameObject in your scene.");
                    }
                }
                return _instance;
            }
        }

        private const string TAG = "CaptionManager";
        private const string KEY_TURN_OFF_HINT = "STRING_Caption_TurnOff_Hint";
        private const string KEY_BETA_HINT = "STRING_Caption_Beta_Hint";
        /// <summary>
        /// Seconds passed to WaitForSeconds in AutoCloseCaption, so each opening of the caption UI
        /// schedules a close 3600 seconds later.
        /// </summary>
        private const long MAX_CAPTION_TIME = 60L * 60L; // 1 hour

        [SerializeField]
        private GameObject captionUIVRPrefab;
        [SerializeField]
        private GameObject captionUIViewerPrefab;
        [SerializeField]
        private GameObject captionUIViewerMobilePrefab;
        /// <summary>
        /// Seconds without a real audio write after which FixedUpdate writes the zero-filled buffer
        /// once.
        /// </summary>
        private const float WRITE_AUDIO_EMPTY_TIME = 0.1f;
        /// <summary>
        /// 32000 zero bytes written by SendEmptyAudio; the same array is reused for every such
        /// write.
        /// </summary>
        private readonly byte[] EMPTY_BYTES = Enumerable.Repeat<byte>(0, 32000).ToArray();

        /// <summary>
        /// Tells SetMeetingStateUiOnly which path changed the meeting state; it decides the two
        /// flags of the CaptionMeetingStateUpdateEvent raised there.
        /// </summary>
        private enum SetMeetingStateUiSource
        {
            ROOM_PROPERTIES_UPDATE,
            JOIN_ROOM,
            LEAVE_ROOM,
        }

        private SpeechToSpeechManager speechToSpeechManager;
        private CaptionAIManagerWrapper captionAIManagerWrapper;
        private ICaptionUIController captionUIController;
        private CaptionTranslationAIUsageReporter captionTranslationAIUsageReporter;
        private CaptionMeetingAIUsageReporter captionMeetingAIUsageReporter;

        private bool   isCaptionAvailable      = false; // Turn on/off by NORVATEC settings, also depends on state of caption switch
        private bool   isMeetingAvailable      = false; // Turn on/off by NORVATEC settings, also depends on state of meeting switch
        /// <summary>
        /// Set by InitByAltatro and cleared by DeinitByAltatro. While it is false,
        /// UpdateShouldInitCaptionAIManagerWrapperState always computes false, whatever the
        /// availability flags say.
        /// </summary>
        private bool   isInitByAltatro         = false;
        /// <summary>
        /// Cached result of UpdateShouldInitCaptionAIManagerWrapperState. Only changes of this
        /// value trigger init or deinit, and init completion reads it to decide whether to keep the
        /// wrapper.
        /// </summary>
        private bool   shouldInitCaptionAIManagerWrapper = false;

        // Local Caption Switch & Meeting Switch state
        private bool   isCaptionSwtichOn       = false;
        private bool   isMeetingSwtichOn       = false;

        // Internal States
        private bool   isInit                  = false;
        /// <summary>
        /// True from a wrapper JoinRoom call until LeaveRoom. It gates StartCaption, the mute and
        /// unmute calls, and audio writing.
        /// </summary>
        private bool   isJoinRoom              = false;
        /// <summary>
        /// Guards EnableCaption and DisableCaption so each is sent once per transition;
        /// ChangeLocale is also only forwarded while it is true.
        /// </summary>
        private bool   isStartCaption          = false;
        private bool   isMute                  = false;
        private bool   isAIAssistantStarted    = false;
        private bool   isPrivateTalkStarted    = false;
        /// <summary>
        /// Meeting flag shared by the local start/stop path (SetMeetingState) and the room-property
        /// path (SetMeetingStateUiOnly); both compare against it and ignore requests for the
        /// current state.
        /// </summary>
        private bool   isMeeting               = false;
        private long   startMeetingTime        = 0;
        private string startMeetingUserId      = "";
        private string startMeetingUserName    = "";
        /// <summary>
        /// Set by JoinRoomByAltatro and cleared by the first local avatar creation or by leaving.
        /// This makes OnJoinRoomUIReady run at most once per join.
        /// </summary>
        private bool   isPreparingJoinRoom     = false;
        /// <summary>
        /// Records that leaving the room closed an open caption UI, so the turn-off notification is
        /// shown once the next room's local avatar exists.
        /// </summary>
        private bool   isCaptionCloseByLeaveRoom = false;
        private SynchronizationContext noteRecordingContext; // the main thread's, while a note records

        // Initialization Parameter
        private string myUid;
        /// <summary>
        /// These init parameters are filled by UpdateInitParameters and reused by every Init call,
        /// including retries and reconnects. They therefore hold the profile as read at the last
        /// InitByAltatro.
        /// </summary>
        private string myName;
        private string myViveportTokenn;
        private string myCountryCode;

        // Coroutine
        private CaptionRetryTimer captionRetryTimer = new CaptionRetryTimer();
        /// <summary>
        /// Pending retry coroutine. OnInitCompleted and DeinitCaptionAIManagerWrapper stop it, so
        /// no retry fires after a result arrives or after deinit.
        /// </summary>
        private IEnumerator retryInitEnumerator;
        /// <summary>
        /// Pending restore coroutine. CheckSpaceAndJoinRoom replaces it and LeaveRoomByAltatro
        /// stops it, so a restore never runs after leaving.
        /// </summary>
        private IEnumerator restoreStateEnumerator;
        /// <summary>
        /// Pending one-hour close. StartCaptionUI stops it on every real open or close before
        /// possibly starting a new one.
        /// </summary>
        private IEnumerator autoCloseCaptionEnumerator;

        // Write Audio
        private bool shouldWriteAudio = false;
        /// <summary>
        /// Set after every real audio write and cleared by SendEmptyAudio, so at most one empty
        /// buffer follows each run of written audio.
        /// </summary>
        private bool shouldWriteEmpty = false;
        /// <summary>
        /// Wall-clock time of the last real audio write, compared in FixedUpdate against
        /// WRITE_AUDIO_EMPTY_TIME.
        /// </summary>
        private DateTime lastWriteAudioTime = DateTime.Now;

        private void OnEnable()
        {
            // Each subscription here has a matching unsubscribe in OnDisable, so a new handler
            // must be added in both places. If the lifecycle manager is missing, the event
            // subscriptions still stand and only the pause callback is skipped.
            EventBus.StartListeningEvent<CreateAvatarEvent>(OnAvatarCreateEvent);
            EventBus.StartListeningEvent<OtherPlayerJoinedRoomEvent>(OnOtherPlayerJoinedRoomEvent);
            EventBus.StartListeningEvent<OtherPlayerLeftRoomEvent>(OnOtherPlayerLeftRoomEvent);
            EventBus.StartListeningEvent<OtherPlayerIsCaptionOrMeetingAvailableUpdateEvent>(OnOtherPlayerIsCaptionOrMeetingAvailableUpdateEvent);
            EventBus.StartListeningEvent<CreateLiveCaptionEvent>(OnCreateLiveCaptionEvent);
            EventBus.StartListeningEvent<DestroyLiveCaptionEvent>(OnDestroyLiveCaptionEvent);
            EventBus.StartListeningEvent<NORVATECSettingsChangedEvent>(OnNORVATECSettingsChangedEvent);
            EventBus.StartListeningEvent<CaptionSelectLanguageEvent>(OnCaptionSelectLanguageEvent);
            EventBus.StartListeningEvent<CaptionStartMeetingEvent>(OnCaptionStartMeetingEvent);
            EventBus.StartListeningEvent<CaptionStopMeetingEvent>(OnCaptionStopMeetingEvent);

            EventBus.StartListeningEvent<LocalMicMuteEvent>(OnLocalMicMuteEvent);
            EventBus.StartListeningEvent<LocalMicUnmuteEvent>(OnLocalMicUnmuteEvent);
            EventBus.StartListeningEvent<PrivateTalkStartEvent>(OnPrivateTalkStartEvent);
            EventBus.StartListeningEvent<PrivateTalkStopEvent>(OnPrivateTalkStopEvent);

            EventBus.StartListeningEvent<TranscribeStateUpdateEvent>(OnTranscribeStateUpdateEvent);
            EventBus.StartListeningEvent<NoteStartRecordingEvent>(OnNoteStartRecordingEvent);
            EventBus.StartListeningEvent<NoteStopRecordingEvent>(OnNoteStopRecordingEvent);
            
            if (VRMeetingAppLifeCycleManager.instance == null)
            {
                Debug.LogError(TAG + ", OnEnable, VRMeetingAppLifeCycleManager is null");
                return;
            }
            VRMeetingAppLifeCycleManager.instance.RegisterApplicationPauseCallback(VRMeetingAppLifeCyclePriority.CaptionManager, OnAppPause);
        }

        private void OnDisable()
        {
            EventBus.StopListeningEvent<CreateAvatarEvent>(OnAvatarCreateEvent);
            EventBus.StopListeningEvent<OtherPlayerJoinedRoomEvent>(OnOtherPlayerJoinedRoomEvent);
            EventBus.StopListeningEvent<OtherPlayerLeftRoomEvent>(OnOtherPlayerLeftRoomEvent);
            EventBus.StopListeningEvent<OtherPlayerIsCaptionOrMeetingAvailableUpdateEvent>(OnOtherPlayerIsCaptionOrMeetingAvailableUpdateEvent);
            EventBus.StopListeningEvent<CreateLiveCaptionEvent>(OnCreateLiveCaptionEvent);
            EventBus.StopListeningEvent<DestroyLiveCaptionEvent>(OnDestroyLiveCaptionEvent);
            EventBus.StopListeningEvent<NORVATECSettingsChangedEvent>(OnNORVATECSettingsChangedEvent);
            EventBus.StopListeningEvent<CaptionSelectLanguageEvent>(OnCaptionSelectLanguageEvent);
            EventBus.StopListeningEvent<CaptionStartMeetingEvent>(OnCaptionStartMeetingEvent);
            EventBus.StopListeningEvent<CaptionStopMeetingEvent>(OnCaptionStopMeetingEvent);

            EventBus.StopListeningEvent<LocalMicMuteEvent>(OnLocalMicMuteEvent);
            EventBus.StopListeningEvent<LocalMicUnmuteEvent>(OnLocalMicUnmuteEvent);
            EventBus.StopListeningEvent<PrivateTalkStartEvent>(OnPrivateTalkStartEvent);
            EventBus.StopListeningEvent<PrivateTalkStopEvent>(OnPrivateTalkStopEvent);

            EventBus.StopListeningEvent<TranscribeStateUpdateEvent>(OnTranscribeStateUpdateEvent);
            EventBus.StopListeningEvent<NoteStartRecordingEvent>(OnNoteStartRecordingEvent);
            EventBus.StopListeningEvent<NoteStopRecordingEvent>(OnNoteStopRecordingEvent);

            if (VRMeetingAppLifeCycleManager.instance == null)
            {
                Debug.LogError(TAG + ", OnDisable, VRMeetingAppLifeCycleManager is null");
                return;
            }
            VRMeetingAppLifeCycleManager.instance.UnregisterApplicationPauseCallback(VRMeetingAppLifeCyclePriority.CaptionManager, OnAppPause);
        }

        private void OnDestroy()
        {
            Debug.Log(TAG + ", OnDestroy, isInit=" + isInit);
            // Coroutines are stopped first so that a pending retry, restore or auto close cannot
            // call into the wrapper after disposal. DisposeSync is told whether the SDK room is
            // still joined.
            StopAllCoroutines();
            // Should dispose captionAIManagerWrapper when destroy app
            if (isInit)
            {
                captionAIManagerWrapper?.DisposeSync(isJoinRoom);
            }
        }

        /// <summary>
        /// Copies the local player's info from the multiplayer manager into the network manager. It
        /// runs after caption language, caption UI open state or availability changes, and does
        /// nothing, apart from logging, if either manager is missing.
        /// </summary>
        private void UpdateSelfPlayerInfo()
        {
            Debug.Log(TAG + ", UpdateSelfPlayerInfo");
            if (VRMeetingMultiplayerManager.instance == null)
            {
                Debug.LogError(TAG + ", UpdateSelfPlayerInfo, VRMeetingMultiplayerManager is null");
                return;
            }
            if (CommonComponent.NetworkManager.instance == null)
            {
                Debug.LogError(TAG + ", UpdateSelfPlayerInfo, NetworkManager is null");
                return;
            }

            CommonComponent.PlayerInfo selfPlayerInfo = VRMeetingMultiplayerManager.instance.GetLocalPlayerInfo();
            CommonComponent.NetworkManager.instance.SetPlayerInfo(selfPlayerInfo);
        }

        private void OnAvatarCreateEvent(CreateAvatarEvent theEvent)
        {
            // Only the local avatar matters, and only while a join is pending. Clearing the flag
            // before calling OnJoinRoomUIReady keeps a second local avatar event from repeating
            // the notification.
            if (!theEvent.isLocal)
            {
                return;
            }
            if (!isPreparingJoinRoom)
            {
                return;
            }
            isPreparingJoinRoom = false;
            OnJoinRoomUIReady();
        }

        private void OnOtherPlayerJoinedRoomEvent(OtherPlayerJoinedRoomEvent theEvent)
        {
            // A player joining or leaving can change
            // CaptionUtils.IsAnyOtherUserCaptionOrMeetingAvailable, which feeds the init decision.
            UpdateShouldInitCaptionAIManagerWrapperState();
        }

        private void OnOtherPlayerLeftRoomEvent(OtherPlayerLeftRoomEvent theEvent)
        {
            UpdateShouldInitCaptionAIManagerWrapperState();
        }

        private void OnOtherPlayerIsCaptionOrMeetingAvailableUpdateEvent(OtherPlayerIsCaptionOrMeetingAvailableUpdateEvent theEvent)
        {
            // The local player's own availability is already tracked in isCaptionAvailable and
            // isMeetingAvailable, so only other players' updates are re-evaluated.
            if (theEvent.uid == CaptionUtils.GetAccountId())
            {
                // Ignore self
                return;
            }
            UpdateShouldInitCaptionAIManagerWrapperState();
        }

        private void OnCreateLiveCaptionEvent(CreateLiveCaptionEvent theEvent)
        {
            // StartCaptionUI returns at once when the UI is already in the requested state, so
            // repeated create or destroy events are harmless.
            StartCaptionUI(true);
        }

        private void OnDestroyLiveCaptionEvent(DestroyLiveCaptionEvent theEvent)
        {
            StartCaptionUI(false);
        }

        private void OnNORVATECSettingsChangedEvent(NORVATECSettingsChangedEvent theEvent) {
            // newSettingValue is cast to string for the language and to int for font size and
            // mode; other setting ids are ignored.
            switch (theEvent.settingItemId) {
                case SettingsItemId.CaptionLanguage:
                    Debug.Log(TAG + ", OnNORVATECSettingsChangedEvent CaptionLanguage " + theEvent.newSettingValue);
                    NORVATECSettingsCaptionLanguageChanged(CaptionUtils.ParseCaptionLanguageCode((string)theEvent.newSettingValue));
                    break;
                case SettingsItemId.CaptionFontSize:
                    Debug.Log(TAG + ", OnNORVATECSettingsChangedEvent CaptionFontSize " + theEvent.newSettingValue);
                    NORVATECSettingsCaptionFontSizeChanged(CaptionUtils.ParseCaptionFontSize((int)theEvent.newSettingValue));
                    break;
                case SettingsItemId.CaptionMode:
                    Debug.Log(TAG + ", OnNORVATECSettingsChangedEvent CaptionMode " + theEvent.newSettingValue);
                    NORVATECSettingsCaptionModeChanged(CaptionUtils.ParseCaptionMode((int)theEvent.newSettingValue));
                    break;
            }
        }

        private void NORVATECSettingsCaptionLanguageChanged(CaptionLanguageCode captionLanguageCode) {
            // The SDK locale is only changed while captioning. When captioning is off, the next
            // StartCaption reads the saved code anyway, whereas the UI is updated whenever it
            // exists.
            if (captionAIManagerWrapper != null && isStartCaption)
            {
                captionAIManagerWrapper.ChangeLocale(captionLanguageCode);
            }
            if (captionUIController != null)
            {
                captionUIController.ChangeLocale(captionLanguageCode);
            }
            if (speechToSpeechManager != null) {
                speechToSpeechManager.ChangeSelfCaptionLanguageCode();
            }
            UpdateSelfPlayerInfo();
        }

        private void NORVATECSettingsCaptionFontSizeChanged(CaptionFontSize captionFontSize) {
            if (captionUIController != null)
            {
                captionUIController.ChangeFontSize(captionFontSize);
            }
        }

        private void NORVATECSettingsCaptionModeChanged(CaptionMode captionMode) {
            if (captionUIController != null)
            {
                captionUIController.ChangeMode(captionMode);
            }
        }

        private void OnCaptionSelectLanguageEvent(CaptionSelectLanguageEvent theEvent)
        {
            Debug.Log(TAG + ", OnCaptionSelectLanguageEvent " + theEvent.captionLanguageCode);
            // Only saves the choice; running captions are not changed here. StartCaption reads it
            // through CaptionUtils.GetCaptionLanguageCode the next time it runs.
            CaptionUtils.SaveCaptionLanguageCode(theEvent.captionLanguageCode);
        }

        private void OnCaptionStartMeetingEvent(CaptionStartMeetingEvent theEvent)
        {
            // The event carries the owners whose emails become the meeting's user list in
            // SetMeetingState.
            SetMeetingState(true, theEvent.talratixOwners);
        }

        private void OnCaptionStopMeetingEvent(CaptionStopMeetingEvent theEvent)
        {
            SetMeetingState(false, theEvent.talratixOwners);
        }

        private void OnLocalMicMuteEvent(LocalMicMuteEvent theEvent)
        {
            Debug.Log(TAG + ", OnLocalMicMuteEvent");
            // MuteMicrophone returns early when isMute is already true, so it must run before
            // isMute is set; swapping the two lines would turn the SDK call into a no-op.
            MuteMicrophone();
            isMute = true;
            UpdateWriteAudioState();
        }

        private void OnLocalMicUnmuteEvent(LocalMicUnmuteEvent theEvent)
        {
            Debug.Log(TAG + ", OnLocalMicUnmuteEvent");
            // Same order rule as muting: UnMuteMicrophone needs isMute to still be true.
            UnMuteMicrophone();
            isMute = false;
            UpdateWriteAudioState();
        }

        private void OnPrivateTalkStartEvent(PrivateTalkStartEvent theEvent)
        {
            Debug.Log(TAG + ", OnPrivateTalkStartEvent");
            // Private talk stops audio writing without muting the SDK microphone;
            // UpdateWriteAudioState then writes one empty buffer if audio had been flowing.
            isPrivateTalkStarted = true;
            UpdateWriteAudioState();
        }

        private void OnPrivateTalkStopEvent(PrivateTalkStopEvent theEvent)
        {
            Debug.Log(TAG + ", OnPrivateTalkStopEvent");
            isPrivateTalkStarted = false;
            UpdateWriteAudioState();
        }

        private void OnTranscribeStateUpdateEvent(TranscribeStateUpdateEvent theEvent)
        {
            Debug.Log(TAG + ", OnTranscribeStateUpdateEvent");
            // Check firstly, Abnormal case: maybe already set meeting state by other ways
            SetMeetingStateUiOnly(SetMeetingStateUiSource.ROOM_PROPERTIES_UPDATE, theEvent.userId, theEvent.userName, theEvent.startTime);
        }

        // A recording note takes the user's own recognized speech: captions run while it records
        private void OnNoteStartRecordingEvent(NoteStartRecordingEvent theEvent)
        {
            Debug.Log(TAG + ", OnNoteStartRecordingEvent, uid=" + theEvent.uid);
            // Captured here so OnCaption can post recognized text back onto this context.
            // StartCaption logs a warning and does nothing if the room is not joined or the
            // wrapper is missing; in that case no capture events arrive until captions start
            // another way.
            noteRecordingContext = SynchronizationContext.Current;
            StartCaption();
        }

        private void OnNoteStopRecordingEvent(NoteStopRecordingEvent theEvent)
        {
            Debug.Log(TAG + ", OnNoteStopRecordingEvent");
            // Cleared first so OnCaption stops posting captures. Captions keep running if the UI
            // is still open, because the UI still needs them.
            noteRecordingContext = null;
            if (!IsCaptionUiOpened())
            {
                StopCaption();
            }
        }

        private void OnMeetingStatusUpdateFromSDK(MeetingStatus status, MeetingStatusChangedReason reason)
        {
            Debug.Log($"{TAG}, OnMeetingStatusUpdateFromSDK, status={status}, reason={reason}");
            // Abnormal case: meeting session expired, we must clear meeting
            if (isMeeting && status == MeetingStatus.STOPPED && reason == MeetingStatusChangedReason.SESSION_EXPIRED)
            {
                Debug.Log(TAG + ", OnMeetingStatusUpdateFromSDK, session expired, close meeting ui and update room properties");
                SetMeetingStateUiOnly(SetMeetingStateUiSource.ROOM_PROPERTIES_UPDATE);
                SetRoomPropertiesForMeetingState();
            }
        }

        private void OnSttStatusEventFromSDK(SttStatus status)
        {
            Debug.Log($"{TAG}, OnSttStatusEventFromSDK, status={status}");
            // The first START adds the translation usage reporter component and later STARTs
            // re-enable it; any other status disables it if it exists.
            if (status == SttStatus.START)
            {
                if (captionTranslationAIUsageReporter == null)
                {
                    captionTranslationAIUsageReporter = gameObject.AddComponent<CaptionTranslationAIUsageReporter>();
                }
                else
                {
                    captionTranslationAIUsageReporter.enabled = true;
                }
                return;
            }

            if (captionTranslationAIUsageReporter != null)
            {
                captionTranslationAIUsageReporter.enabled = false;
            }
        }

        private void OnAppPause(bool isPause)
        {
            Debug.Log(TAG + ", OnAppPause isPause=" + isPause);
            // Both usage reporters hear about pause and resume. The microphone and audio recovery
            // below run only on resume while the SDK room is joined.
            if (captionTranslationAIUsageReporter != null)
            {
                captionTranslationAIUsageReporter.OnAppPause(isPause);
            }
            if (captionMeetingAIUsageReporter != null)
            {
                captionMeetingAIUsageReporter.OnAppPause(isPause);
            }

            if (isPause)
            {
                return;
            }
            // Below only for unpause app
            if (!isJoinRoom)
            {
                return;
            }
            // When not mute, trigger mute & unmute
            // for turn on microphone IsRecording again (fix audio read crash exception by phone)
            if (!isMute)
            {
                // MuteMicrophone needs isMute false and UnMuteMicrophone needs it true, so the
                // flag is flipped between the calls; it ends false, matching the state before.
                Debug.Log(TAG + ", OnAppPause trigger mute and unmute microphone");
                MuteMicrophone();
                isMute = true;
                UnMuteMicrophone();
                isMute = false;
            }
            // Trigger recover caption writing audio
            Debug.Log(TAG + ", OnAppPause trigger UpdateWriteAudioState");
            // Writing is only re-evaluated, not forced. If the flags that decide writing are
            // unchanged, this returns without doing anything.
            UpdateWriteAudioState();
        }

        private void OnJoinRoomUIReady()
        {
            Debug.Log(TAG + ", OnJoinRoomUIReady");
            // Runs once per join, after the local avatar exists, and shows the pending turn-off
            // hint left by the previous leave.
            if (isCaptionCloseByLeaveRoom)
            {
                ShowCaptionTurnOffNotification();
                isCaptionCloseByLeaveRoom = false;
            }
        }

        private void StartCaptionUI(bool isStart)
        {
            Debug.Log(TAG + ", StartCaptionUI, isStart=" + isStart);
            // Requests matching the current UI state are ignored, so the auto-close timer and
            // usage reporter are only touched on a real change.
            if (IsCaptionUiOpened() == isStart) {
                return;
            }

            // Cancel AutoCloseCaption if active
            if (autoCloseCaptionEnumerator != null) {
                StopCoroutine(autoCloseCaptionEnumerator);
                autoCloseCaptionEnumerator = null;
            }

            if (isStart)
            {
                // CreateCaptionUI returns early if a controller exists, so only the first open
                // instantiates a prefab.
                CreateCaptionUI();
                // In non-VR mode the opened UI object travels with the event. In VR the event
                // carries null and the beta hint is shown instead.
                if (CommonComponent.VRSystem.instance.IsNonVRMode) {
                    EventBus.TriggerEvent(new LiveCaptionUiOpenedEvent(captionUIController.gameObject));
                } else {
                    EventBus.TriggerEvent(new LiveCaptionUiOpenedEvent(null));
                    ShowCaptionBetaNotification();
                }
                captionUIController.SetState(true);
                // The UI opens even if StartCaption refuses, for example before the room is
                // joined. RestoreState starts captions later once it sees an open UI.
                StartCaption();

                // For safety, plan to close caption after one hour
                autoCloseCaptionEnumerator = AutoCloseCaption();
                StartCoroutine(autoCloseCaptionEnumerator);
            }
            else
            {
                EventBus.TriggerEvent(new LiveCaptionUiClosedEvent());
                if (captionUIController != null) { // can be null if manually close caption UI after leave room
                    captionUIController.SetState(false);
                }
                // While a note records it still needs captions, so only the UI is closed and
                // captioning keeps running.
                if (noteRecordingContext == null)
                {
                    StopCaption();
                }
            }
            if (captionTranslationAIUsageReporter != null)
            {
                captionTranslationAIUsageReporter.OnSelfCaptionStartedChanged();
            }
            // The reporter is told and the player info is refreshed after every real open or
            // close.
            UpdateSelfPlayerInfo();
        }

        private void StartCaption()
        {
            // Requires a wrapper, a joined SDK room and captions not yet running; each failed
            // check only logs.
            if (captionAIManagerWrapper == null)
            {
                Debug.LogWarning(TAG + ", StartCaption captionAIManagerWrapper is null");
                return;
            }
            if (!isJoinRoom)
            {
                Debug.LogWarning(TAG + ", StartCaption but not joinRoom");
                return;
            }
            if (isStartCaption)
            {
                Debug.LogWarning(TAG + ", StartCaption already start");
                return;
            }
            // The language is read when captioning starts; later changes reach the SDK through
            // ChangeLocale in NORVATECSettingsCaptionLanguageChanged.
            CaptionLanguageCode captionTargetLanguageCode = CaptionUtils.GetCaptionLanguageCode();
            Debug.Log(TAG + ", StartCaption captionLanguageCode=" + captionTargetLanguageCode);
            captionAIManagerWrapper.EnableCaption(captionTargetLanguageCode, OnCaption);
            isStartCaption = true;
        }

        private void StopCaption()
        {
            if (captionAIManagerWrapper == null)
            {
                Debug.LogWarning(TAG + ", StopCaption captionAIManagerWrapper is null");
                return;
            }
            if (!isStartCaption)
            {
                Debug.Log(TAG + ", StopCaption already stop");
                return;
            }
            // Speech-to-speech translation is stopped before captions are disabled.
            if (IsSTSStart()) {
                Debug.Log(TAG + ", StopCaption trigger speechToSpeechManager StopTranslation");
                speechToSpeechManager.StopTranslation();
            }
            Debug.Log(TAG + ", StopCaption");
            captionAIManagerWrapper.DisableCaption();
            isStartCaption = false;
        }

        // Speech-to-Speech
        public bool IsSTSStart() {
            // False when no speech-to-speech manager is set.
            return speechToSpeechManager != null && speechToSpeechManager.IsStart();
        }

        public bool IsSTSMuteSource() {
            return speechToSpeechManager != null && speechToSpeechManager.IsMuteSource();
        }

        // Room Event
        public void JoinRoomByAltatro() {
            // Tries to join first; if the wrapper is not yet initialized, JoinRoom just logs and
            // HandleInitCompletedSuccess joins later through RestoreState. The switch query is
            // asynchronous, so availability and the init decision may change after this returns.
            Debug.Log(TAG + ", JoinRoomByAltatro");
            CheckSpaceAndJoinRoom();
            if (captionUIController != null)
            {
                captionUIController.Clear();
            }
            isPreparingJoinRoom = true;
            UpdateSwitchFromServer();
            UpdateShouldInitCaptionAIManagerWrapperState();
        }

        private void CheckSpaceAndJoinRoom()
        {
            FileRoomData currentFileRoomData = CaptionUtils.GetCurrentFileRoomData();
            if (currentFileRoomData == null)
            {
                Debug.LogError(TAG + ", CheckSpaceAndJoinRoom, currentFileRoomData is null");
                return;
            }

            // A NOT_READY space is checked again by DelayRestoreState after one second, SUPPORTED
            // joins now, and UNSUPPORTED leaves the SDK room unjoined.
            switch (CaptionUtils.GetSpaceState(currentFileRoomData.token))
            {
                case CaptionUtils.SpaceState.NOT_READY:
                    Debug.Log(TAG + ", CheckSpaceAndJoinRoom, data not ready");
                    // Any earlier restore is stopped before the new one starts, so only one is
                    // ever pending.
                    if (restoreStateEnumerator != null) // ensure is null to start ienumerator
                    {
                        StopCoroutine(restoreStateEnumerator);
                    }
                    restoreStateEnumerator = DelayRestoreState();
                    StartCoroutine(restoreStateEnumerator);
                    break;
                case CaptionUtils.SpaceState.SUPPORTED:
                    Debug.Log(TAG + ", CheckSpaceAndJoinRoom, supported space");
                    JoinRoom(currentFileRoomData.roomId);
                    break;
                case CaptionUtils.SpaceState.UNSUPPORTED:
                    Debug.Log(TAG + ", CheckSpaceAndJoinRoom, unsupported space");
                    break;
            }
        }

        private void JoinRoom(string roomid)
        {
            // Needs a room id, no current join, a completed init and a wrapper; otherwise nothing
            // is sent to the SDK.
            if (string.IsNullOrWhiteSpace(roomid))
            {
                Debug.LogWarning(TAG + ", JoinRoom roomid is null or white space");
                return;
            }
            if (isJoinRoom)
            {
                Debug.Log(TAG + ", JoinRoom already join room");
                return;
            }
            if (!isInit)
            {
                Debug.Log(TAG + ", JoinRoom but not init completed");
                return;
            }
            if (captionAIManagerWrapper == null)
            {
                Debug.LogWarning(TAG + ", JoinRoom captionAIManagerWrapper is null");
                return;
            }
            // The microphone is set up with the current local mute state before joining, so a mute
            // made while out of the room is applied here.
            MicStatus micStatus = isMute ? MicStatus.MUTE : MicStatus.UNMUTE;
            captionAIManagerWrapper.SetupMicrophone(micStatus);
            Debug.Log(TAG + ", JoinRoom");
            captionAIManagerWrapper.JoinRoom(roomid);
            isJoinRoom = true;
            // Joining can switch audio writing on; if the player is muted or in private talk, it
            // stays off.
            UpdateWriteAudioState();

            // NOTE: Call it after JoinRoom is necessary,
            // JoinRoom interface will make transcribe disable by setRoom config,
            // make transcribe enabled before JoinRoom will cause failed
            string UserId = "";
            string UserName = "";
            long TimeStamp = 0;
            Dictionary<string, object> roomProperties = null;
            if (VRMeetingMultiplayerManager.instance == null)
            {
                Debug.LogError(TAG + ", JoinRoom, VRMeetingMultiplayerManager is null");
            }
            else
            {
                roomProperties = VRMeetingMultiplayerManager.instance.GetRoomProperties();
            }
            // A missing key leaves the empty or zero default, which makes SetMeetingStateUiOnly
            // treat the meeting as off. The timestamp is stored as a long by
            // SetRoomPropertiesForMeetingState and is cast back the same way.
            if (roomProperties?.ContainsKey("StartTranscribeUserId") == true)
            {
                UserId = (string)roomProperties["StartTranscribeUserId"];
            }
            if (roomProperties?.ContainsKey("StartTranscribeUserName") == true)
            {
                UserName = (string)roomProperties["StartTranscribeUserName"];
            }
            if (roomProperties?.ContainsKey("StartTranscribeTimestamp") == true)
            {
                TimeStamp = (long)roomProperties["StartTranscribeTimestamp"];
            }
            SetMeetingStateUiOnly(SetMeetingStateUiSource.JOIN_ROOM, UserId, UserName, TimeStamp);
        }

        public void LeaveRoomByAltatro() {
            Debug.Log(TAG + ", LeaveRoomByAltatro");
            // The flag records whether leaving closes an open UI; it is later read by
            // OnJoinRoomUIReady.
            if (IsCaptionUiOpened()) {
                // Only show turn off notification if leaveRoom by framework event
                isCaptionCloseByLeaveRoom = true;
                Debug.Log(TAG + ", LeaveRoomByAltatro, set isCaptionCloseByLeaveRoom true");
            }
            else {
                isCaptionCloseByLeaveRoom = false;
            }
            if (restoreStateEnumerator != null) {
                StopCoroutine(restoreStateEnumerator);
                restoreStateEnumerator = null;
            }
            isPreparingJoinRoom = false;
            // Order matters: the meeting UI state is cleared, then the caption UI closes and
            // captioning stops, then the SDK room is left. Clearing the controller and cached
            // avatar icons comes last.
            SetMeetingStateUiOnly(SetMeetingStateUiSource.LEAVE_ROOM);
            StartCaptionUI(false); // fix bug: first call for STS to clear subtitle in LiveCaptionUI
            LeaveRoom();
            if (captionUIController != null)
            {
                captionUIController.Clear();
            }
            CaptionTextureUtils.ClearCachedAvatarIcons();
        }

        private void LeaveRoom()
        {
            if (captionAIManagerWrapper == null)
            {
                Debug.Log(TAG + ", LeaveRoom captionAIManagerWrapper is null");
                return;
            }
            // Captions are stopped before leaving the SDK room. The write-state update then finds
            // isJoinRoom false, so SendEmptyAudio writes nothing and only clears its flag.
            if (isJoinRoom)
            {
                Debug.Log(TAG + ", LeaveRoom");
                StopCaption();
                captionAIManagerWrapper.LeaveRoom();
                isJoinRoom = false;
                UpdateWriteAudioState();
            }
        }

        // Captions UI
        private void ShowCaptionTurnOffNotification()
        {
            // Shows the localized turn-off hint with no icon; nothing is shown if LanguageManager
            // is missing.
            LanguageManager languageManager = LanguageManager.Instance;
            if (languageManager == null)
            {
                Debug.LogWarning(TAG + ", ShowCaptionTurnOffNotification, LanguageManager is null");
                return;
            }
            string text = languageManager.GetTextValue(KEY_TURN_OFF_HINT);
            EventBus.TriggerEvent(new CreateOmniCommonNotificationEvent(
                OmniCommonNotificationView.NotificationIcon.None,
                text,
                false,
                null,
                null
            ));
        }

        private void ShowCaptionBetaNotification()
        {
            // Only AI Caption (XCAI) is beta
            if (CaptionUtils.GetCaptionMode() != CaptionMode.AI_CAPTION)
            {
                return;
            }
            LanguageManager languageManager = LanguageManager.Instance;
            if (languageManager == null)
            {
                Debug.LogWarning(TAG + ", ShowCaptionBetaNotification, LanguageManager is null");
                return;
            }
            string text = languageManager.GetTextValue(KEY_BETA_HINT);
            EventBus.TriggerEvent(new CreateOmniCommonNotificationEvent(
                OmniCommonNotificationView.NotificationIcon.Warning,
                text,
                false,
                null,
                null
            ));
        }

        // Captions
        private void OnInitCompleted(bool isSuccess)
        {
            // Completion callback passed to the wrapper constructor. Any pending retry is stopped
            // before the result is handled, so a late retry cannot run a second Init.
            Debug.Log(TAG + ", OnInitCompleted, isSuccess=" + isSuccess);
            if (retryInitEnumerator != null)
            {
                StopCoroutine(retryInitEnumerator);
                retryInitEnumerator = null;
            }
            if (isSuccess)
            {
                HandleInitCompletedSuccess();
            }
            else
            {
                HandleInitCompletedFailed();
            }
        }

        private void HandleInitCompletedSuccess()
        {
            Debug.Log(TAG + ", HandleInitCompletedSuccess, shouldInitCaptionAIManagerWrapper=" + shouldInitCaptionAIManagerWrapper);
            // isInit is set before the check so RestoreState can join. If the feature was turned
            // off while Init was running, the wrapper is deinitialized and isInit cleared again.
            isInit = true;

            // A success resets the retry counter, so later failures start again from the timer's
            // first wait.
            captionRetryTimer.ResetRetryTimes();
            if (shouldInitCaptionAIManagerWrapper)
            {
                RestoreState();
            }
            else
            {
                captionAIManagerWrapper?.DeInit(); 
                isInit = false;
            }
        }

        private void HandleInitCompletedFailed()
        {
            Debug.Log(TAG + ", HandleInitCompletedFailed, shouldInitCaptionAIManagerWrapper=" + shouldInitCaptionAIManagerWrapper);
            // A failure is retried only while the wrapper is still wanted; otherwise the manager
            // stays uninitialized until the decision flips back.
            if (shouldInitCaptionAIManagerWrapper)
            {
                retryInitEnumerator = ScheduleRetryInit();
                StartCoroutine(retryInitEnumerator);
            }
        }

        private IEnumerator ScheduleRetryInit()
        {
            // The retry count and wait come from CaptionRetryTimer, and Init is then called with
            // the stored parameters. The last argument is false here and true in Reconnect.
            uint retryTimes = captionRetryTimer.GetRetryTimes();
            int waitTime = captionRetryTimer.GetRetryWaitTime();
            Debug.Log($"{TAG}, ScheduleRetryInit, retryTimes={retryTimes}, waitTime={waitTime} sec");
            yield return new WaitForSeconds(waitTime);
            Debug.Log(TAG + ", ScheduleRetryInit, Init");
            captionAIManagerWrapper.Init(myUid, myName, myViveportTokenn, myCountryCode, false);
        }

        private void OnError(string eventName, string data)
        {
            // A disconnect after DeInit, or while not initialized, is ignored. Otherwise isInit is
            // cleared and Reconnect runs, after which the code falls through to the error log
            // below.
            if ("onDisconnect" == eventName)
            {
                Debug.LogWarning(TAG + ", onDisconnect, data=" + data);
                if (captionAIManagerWrapper != null && captionAIManagerWrapper.isDeInit)
                {
                    Debug.LogWarning(TAG + ", OnError, isDeInit, ignore it");
                    return;
                }
                if (!isInit)
                {
                    Debug.Log(TAG + ", OnError, previous state is not init, ignore it");
                    return;
                }
                isInit = false;
                Reconnect();
            }
            else if ("processAudioData" == eventName && "no new data for 5 seconds" == data)
            {
                // it is not really an error, when pause and unpause app
                return;
            }
            Debug.LogError(TAG + ", OnError, eventName=" + eventName);
        }

        private void Reconnect()
        {
            if (captionAIManagerWrapper == null)
            {
                Debug.LogWarning(TAG + ", Reconnect, captionAIManagerWrapper is null");
                return;
            }
            // Stops captions and leaves the SDK room before re-initializing. On success,
            // HandleInitCompletedSuccess rejoins through RestoreState and restarts captions if the
            // UI is open.
            Debug.Log(TAG + ", Reconnect: SetMeetingState false, StopCaption and LeaveRoom");
            StopCaption();
            LeaveRoom();
            // Trigger Re-init if need
            Debug.Log(TAG + ", Reconnect: Reinit");
            captionAIManagerWrapper.Init(myUid, myName, myViveportTokenn, myCountryCode, true);
            // Trigger recover caption writing audio
            UpdateWriteAudioState();
        }

        private IEnumerator DelayRestoreState() {
            // After one second RestoreState runs CheckSpaceAndJoinRoom again, which can schedule
            // another delay if the space is still not ready.
            yield return new WaitForSeconds(1f); // wait 1 second for changing data source from file to mix
            RestoreState();
            restoreStateEnumerator = null;
        }
        private void RestoreState() {
            Debug.Log(TAG + ", RestoreState");
            // Joins if needed, then starts captions only when the UI is open. A note recording is
            // not checked here, so it needs its own start event to resume captioning.
            if (!isJoinRoom) {
                CheckSpaceAndJoinRoom();
            }
            if (isJoinRoom && !isStartCaption && IsCaptionUiOpened())
            {
                StartCaption();
            }
        }

        private void OnSilenceDetector(int eventCode)
        {
            Debug.Log($"{TAG}, OnSilenceDetector eventCode={eventCode}");
            // The mute is raised through the event bus, so it follows the same path as a user mute
            // in OnLocalMicMuteEvent.
            if (eventCode == (int)SilenceDetectorStatus.SILENCE_DETECTOR_EXECUTE)
            {
                Debug.Log($"{TAG}, OnSilenceDetector eventCode {SilenceDetectorStatus.SILENCE_DETECTOR_EXECUTE}");
                EventBus.TriggerEvent(new LocalMicMuteEvent(GetInstanceID()));
            }
        }

        public void MuteMicrophone()
        {
            // MuteMicrophone does not change isMute itself; callers set the flag after calling. It
            // only sends the SDK call when joined, when a wrapper exists and when not already
            // muted.
            if (!isJoinRoom)
            {
                // LiveCaption can mute even if not join room,
                // when not join room, force mute is not necessary, because after JoinRoom, micStatus will set before join room event
                return;
            }
            if (captionAIManagerWrapper == null)
            {
                return;
            }
            if (isMute)
            {
                return;
            }
            Debug.Log(TAG + ", MuteMicrophone");
            captionAIManagerWrapper.MuteMicrophone();
        }

        public void UnMuteMicrophone()
        {
            // Mirror of MuteMicrophone: it only sends the SDK call when joined, when a wrapper
            // exists and when currently muted.
            if (!isJoinRoom)
            {
                return;
            }
            if (captionAIManagerWrapper == null)
            {
                return;
            }
            if (!isMute)
            {
                return;
            }
            Debug.Log(TAG + ", UnMuteMicrophone");
            captionAIManagerWrapper.UnMuteMicrophone();
        }

        public void InitByAltatro()
        {
            Debug.Log(TAG + ", InitByAltatro");
            // Profile parameters are read before the init decision, so an init started by that
            // decision uses fresh values.
            isInitByAltatro = true;
            UpdateInitParameters();
            UpdateShouldInitCaptionAIManagerWrapperState();
        }

        private void InitCaptionAIManagerWrapper()
        {
            // Returns early if already initialized. The wrapper object is created once and reused
            // across deinit and init, so its callbacks and properties are registered only at
            // creation.
            if (isInit)
            {
                Debug.LogWarning(TAG + ", InitCaptionAIManagerWrapper already init, ignore");
                return;
            }
            if (captionAIManagerWrapper == null)
            {
                captionAIManagerWrapper = new CaptionAIManagerWrapper(OnInitCompleted);
                captionAIManagerWrapper.RegisterErrorEvent(OnError);
                captionAIManagerWrapper.RegisterSilenceDetectorEvent(OnSilenceDetector);
                captionAIManagerWrapper.RegisterMeetingStatusListener(OnMeetingStatusUpdateFromSDK);
                captionAIManagerWrapper.RegisterSttStatusEvent(OnSttStatusEventFromSDK);
                // Properties are set once on the new wrapper, before its first Init.
                captionAIManagerWrapper.SetProperty("microphoneSource", "pushStream");
                captionAIManagerWrapper.SetProperty("silenceDetector", "disable");
                captionAIManagerWrapper.SetProperty("CloudSS", "disable");
            }
            captionAIManagerWrapper.Init(myUid, myName, myViveportTokenn, myCountryCode, false);
        }

        public void DeinitByAltatro()
        {
            Debug.Log(TAG + ", DeinitByAltatro");
            // Clearing the flag makes the init decision false, which leads to
            // DeinitCaptionAIManagerWrapper if the wrapper was wanted.
            isInitByAltatro = false;
            UpdateShouldInitCaptionAIManagerWrapperState();
        }

        private void DeinitCaptionAIManagerWrapper()
        {
            // Teardown order: cancel the retry, clear the meeting UI, close the caption UI, leave
            // the room, then DeInit if initialized. isInit ends false in every case.
            if (retryInitEnumerator != null)
            {
                StopCoroutine(retryInitEnumerator);
                retryInitEnumerator = null;
            }
            SetMeetingStateUiOnly(SetMeetingStateUiSource.LEAVE_ROOM);
            StartCaptionUI(false);
            LeaveRoom();
            if (isInit)
            {
                captionAIManagerWrapper?.DeInit();
            }
            isInit = false;
        }

        private void UpdateInitParameters()
        {
            // Each missing profile value is replaced by an empty string, so Init never gets null
            // for the id, name or token.
            myCountryCode = CaptionUtils.GetCountryCodeForCaptionAIManager();
            UserProfile myProfile = CaptionUtils.GetMyProfile();
            if (myProfile == null)
            {
                Debug.LogError(TAG + ", UpdateInitParameters, myProfile is null");
                myUid = "";
                myName = "";
                myViveportTokenn = "";
                return;
            }

            myUid = myProfile.Id;
            if (string.IsNullOrEmpty(myUid))
            {
                Debug.LogError(TAG + ", UpdateInitParameters, uid is null or empty");
                myUid = "";
            }

            myName = myProfile.Name;
            if (string.IsNullOrEmpty(myName))
            {
                Debug.LogError(TAG + ", UpdateInitParameters, name is null or empty");
                myName = "";
            }

            myViveportTokenn = myProfile.ViveportToken;
            if (string.IsNullOrEmpty(myViveportTokenn))
            {
                Debug.LogError(TAG + ", UpdateInitParameters, viveportTokenn is null or empty");
                myViveportTokenn = "";
            }
        }

        private void CreateCaptionUI()
        {
            // The prefab is picked by mode: the mobile viewer prefab for non-VR on phones, the
            // viewer prefab for other non-VR, and the VR prefab otherwise. The UI starts with the
            // saved language and font size and in the closed state.
            if (captionUIController != null) {
                return;
            }
            GameObject captionUiPrefab;
            if (CommonComponent.VRSystem.instance.IsNonVRMode)
            {
                if (VRMeeting2DMenuManager.UiPlatform == ViewerModeUiPlatform.MobilePhone)
                {
                    captionUiPrefab = captionUIViewerMobilePrefab;
                }
                else
                {
                    captionUiPrefab = captionUIViewerPrefab;
                }
            }
            else
            {
                captionUiPrefab = captionUIVRPrefab;
            }
            var temp = Instantiate(captionUiPrefab);
            captionUIController = temp.GetComponent<ICaptionUIController>();
            captionUIController.Init(myUid, CaptionUtils.GetCaptionLanguageCode(), CaptionUtils.GetCaptionFontSize());
            captionUIController.SetState(false);
        }

        private void OnCaption(string eventName, Caption data)
        {
            // Every non-null caption goes to the UI if one exists, whether or not it is open.
            if (captionUIController != null && data != null)
            {
                captionUIController.OnCaption(data);
            }
            SynchronizationContext noteContext = noteRecordingContext; // captions come on the SDK's thread
            // Only completed segments spoken by the local user are posted. The text is passed as
            // the Post state and read back as a string inside the callback.
            if (noteContext != null && data != null && data.isCompleted && data.uid == myUid)
            {
                noteContext.Post(text => EventBus.TriggerEvent(new LocalSpeechToTextCaptureEvent((string)text)), data.text);
            }
        }

        // Switch && State
        public bool IsCaptionAvailable()
        {
            return isCaptionAvailable;
        }

        public bool IsMeetingAvailable()
        {
            return isMeetingAvailable;
        }

        public bool IsCaptionUiOpened()
        {
            // False when no controller has been created yet, for example before the first open.
            if (captionUIController == null)
            {
                return false;
            }
            return captionUIController.IsUIOpen();
        }

        public bool IsMeeting()
        {
            return isMeeting;
        }

        public string GetStartTranscribeUserId()
        {
            return startMeetingUserId;
        }

        public string GetStartTranscribeUserName()
        {
            return startMeetingUserName;
        }

        public long GetStartTranscribeTime()
        {
            return startMeetingTime;
        }

        private void SetMeetingStateUiOnly(SetMeetingStateUiSource triggerSource, string userId = "", string userName = "", long timestamp = 0)
        {
            // All three values must be present for a meeting. For example, ("u1", "A", 5) gives
            // true, while ("u1", "", 5) or ("u1", "A", 0) gives false; the default arguments
            // always mean false.
            bool changedIsMeeting = !string.IsNullOrEmpty(userId) && !string.IsNullOrEmpty(userName) && timestamp > 0;
            Debug.Log($"{TAG}, SetMeetingStateUiOnly, isStart={changedIsMeeting}");
            if (isMeeting == changedIsMeeting)
            {
                Debug.Log(TAG + ", SetMeetingStateUiOnly same state, ignore it");
                return;
            }
            isMeeting = changedIsMeeting;
            if (changedIsMeeting) // isMeeting == true
            {
                startMeetingUserId = userId;
                startMeetingUserName = userName;
                startMeetingTime = timestamp;
            }
            else
            {
                startMeetingUserId = "";
                startMeetingUserName = "";
                startMeetingTime = 0;
                StopReportMeetingAIUsage();
            }
            // Only JOIN_ROOM sets the start flag and only LEAVE_ROOM sets the close flag;
            // ROOM_PROPERTIES_UPDATE sends both false.
            bool isStartMeeting = triggerSource == SetMeetingStateUiSource.JOIN_ROOM;
            bool isCloseMeeting = triggerSource == SetMeetingStateUiSource.LEAVE_ROOM;
            EventBus.TriggerEvent(new CaptionMeetingStateUpdateEvent(isStartMeeting, isCloseMeeting));
        }

        private void SetMeetingState(bool isStart, List<TalratixOwnerInfoBasic> talratixOwners)
        {
            Debug.Log($"{TAG}, SetMeetingState isStart={isStart}");
            // Requires a wrapper and, for a start, a joined SDK room.
            if (isMeeting == isStart)
            {
                Debug.Log(TAG + ", SetMeetingState same state, ignore it");
                return;
            }

            if (captionAIManagerWrapper == null)
            {
                Debug.LogError(TAG + ", SetMeetingState captionAIManagerWrapper is null");
                return;
            }
            if (isStart && !isJoinRoom)
            {
                // NOTE: Bug found can join room first and then meeting event come (JoinRoom then enter TALRATIX condo)
                // Workaround Patch: return first, delay one frame trigger CaptionMeetingStateUpdateEvent
                // Because OnAvatarCreateEvent is after SetMeetingState, let DecorateTalratixMeetingView change meeting state after OnAvatarCreateEvent by DelayCoroutine
                Debug.LogWarning(TAG + ", SetMeetingState true but no join room, ignore it");
                // isMeeting is left unchanged here, so a later start event can still go through.
                StartCoroutine(DelayNotifyMeetingState());
                return;
            }

            isMeeting = isStart;

            MeetingConfig config = new MeetingConfig();
            config.timezoneOffset = CaptionUtils.GetTimezoneOffset();
            // Built for both start and stop; talratixOwners must not be null because Select is
            // called on it.
            config.userList = talratixOwners.Select(o => o.email).ToList();
            if (isStart)
            {
                captionAIManagerWrapper.StartMeeting(config);
                // The local user, name and current time become the meeting's starter; on stop they
                // are reset to empty and 0.
                startMeetingUserId = myUid;
                startMeetingUserName = myName;
                startMeetingTime = TimeUtility.GetCurTimeStamp();
                StartReportMeetingAIUsage();
            }
            else
            {
                captionAIManagerWrapper.StopMeeting(config);
                startMeetingUserId = "";
                startMeetingUserName = "";
                startMeetingTime = 0;
                StopReportMeetingAIUsage();
            }
            // Written after the fields are set, so the room properties hold the new values that
            // other players read in JoinRoom.
            SetRoomPropertiesForMeetingState();
            EventBus.TriggerEvent(new CaptionMeetingStateUpdateEvent(false, false));
        }

        private void SetRoomPropertiesForMeetingState()
        {
            if (VRMeetingMultiplayerManager.instance == null)
            {
                Debug.LogError(TAG + ", SetRoomPropertiesForMeetingState, VRMeetingMultiplayerManager is null");
                return;
            }
            Debug.Log(TAG + ", SetRoomPropertiesForMeetingState, SetRoomProperties");
            // The key names must match the ones JoinRoom reads back.
            Dictionary<string, object> props = new Dictionary<string, object>(){
                {"StartTranscribeUserId", startMeetingUserId},
                {"StartTranscribeUserName", startMeetingUserName},
                {"StartTranscribeTimestamp", startMeetingTime}
            };
            VRMeetingMultiplayerManager.instance.SetRoomProperties(props);
        }

        private void StartReportMeetingAIUsage()
        {
            // The meeting usage reporter is added on the first start and re-enabled afterwards;
            // stopping only disables it.
            if (captionMeetingAIUsageReporter == null)
            {
                captionMeetingAIUsageReporter = gameObject.AddComponent<CaptionMeetingAIUsageReporter>();
            }
            else
            {
                captionMeetingAIUsageReporter.enabled = true;
            }
        }

        private void StopReportMeetingAIUsage()
        {
            if (captionMeetingAIUsageReporter != null)
            {
                captionMeetingAIUsageReporter.enabled = false;
            }
        }

        private void UpdateSwitchFromServer()
        {
            VRMeetingVFBOMCManager om = CommonComponent.ManagerComponent<VRMeetingVFBOMCManager>.Instance;
            if (om == null)
            {
                Debug.LogError(TAG + ", UpdateSwitchFromServer, VRMeetingVFBOMCManager is null");
                return;
            }
            // Returns without a query when the manager or the org id is missing, leaving both
            // switches as they were.
            string orgId = CaptionUtils.GetOrgId();
            if (string.IsNullOrWhiteSpace(orgId))
            {
                Debug.Log(TAG + ", UpdateSwitchFromServer, orgId IsNullOrWhiteSpace");
                return;
            }
            om.QueryAIUsages(
                orgId,
                0,
                0,
                (QueryAIUsageResponse[] queryAIUsageResponses) =>
                {
                    if (queryAIUsageResponses == null)
                    {
                        Debug.LogError(TAG + ", UpdateSwitchFromServer QueryAIUsages, queryAIUsageResponses is null");
                        return;
                    }
                    // A length other than 2 is only logged; every entry is still processed by
                    // type, with 0 for captions and 1 for meetings.
                    if (queryAIUsageResponses.Length != 2)
                    {
                        Debug.LogWarning($"{TAG}, UpdateSwitchFromServer QueryAIUsages, Unexpected queryAIUsageResponses Length={queryAIUsageResponses.Length}");
                    }
                    foreach (QueryAIUsageResponse queryAIUsageResponse in queryAIUsageResponses)
                    {
                        Debug.Log($"{TAG}, UpdateSwitchFromServer QueryAIUsages, type={queryAIUsageResponse.type}, switch={queryAIUsageResponse.@switch}");
                        switch (queryAIUsageResponse.type)
                        {
                            case 0: // caption switch:
                                SetCaptionSwitchState(queryAIUsageResponse.@switch);
                                break;
                            case 1: // meeting switch:
                                SetMeetingSwitchState(queryAIUsageResponse.@switch);
                                break;
                            default:
                                Debug.LogError(TAG + ", UpdateSwitchFromServer QueryAIUsages, unhandled type");
                                break;
                        }
                    }
                },
                (ErrorResponse err) =>
                {
                    // On error both switches keep their previous values.
                    Debug.LogWarning(TAG + ", UpdateSwitchFromServer QueryAIUsages, errorCode=" + err.Code);
                }
                );
        }

        private void SetCaptionSwitchState(int state) {
            Debug.Log($"{TAG}, SetCaptionSwitchState, state={state}");
            // 0 turns the switch off and 1 turns it on; any other value is logged and leaves the
            // switch unchanged.
            switch (state) {
            case 0: // 0: off
                isCaptionSwtichOn = false;
                UpdateCaptionAvailableState();
                break;
            case 1: // 1: on
                isCaptionSwtichOn = true;
                UpdateCaptionAvailableState();
                break;
            default:
                Debug.LogError(TAG + ", SetCaptionSwitchState, unhandled state");
                break;
            }
        }
 
        private void SetMeetingSwitchState(int state) {
            Debug.Log($"{TAG}, SetMeetingSwitchState, state={state}");
            // Same mapping as the caption switch: 0 is off, 1 is on, and anything else is ignored.
            switch (state) {
            case 0:  // 0: off
                isMeetingSwtichOn = false;
                UpdateMeetingAvailableState();
                break;
            case 1:  // 1: on
                isMeetingSwtichOn = true;
                UpdateMeetingAvailableState();
                break;
            default:
                Debug.LogError(TAG + ", SetMeetingSwitchState, unhandled state");
                break;
            }
        }

        // Note that this function has many side-effects.
        private void UpdateCaptionAvailableState() {
            // Caption availability is just the server switch; a no-change call raises no event.
            bool newState = isCaptionSwtichOn;
            if (newState == isCaptionAvailable) {
                return;
            }

            isCaptionAvailable = newState;
            Debug.Log($"{TAG}, UpdateCaptionAvailableState, new isCaptionAvailable={newState}");
            EventBus.TriggerEvent(new CaptionAvailableStateUpdateEvent());
            UpdateShouldInitCaptionAIManagerWrapperState();
            UpdateSelfPlayerInfo();
        }

        // Note that this function has many side-effects.
        private void UpdateMeetingAvailableState() {
            // Meeting availability also requires Version.IsChinaSku to be false. For example,
            // switch on with IsChinaSku true gives false.
            bool newState = !Version.IsChinaSku && isMeetingSwtichOn;
            if (newState == isMeetingAvailable) {
                return;
            }

            isMeetingAvailable = newState;
            Debug.Log($"{TAG}, UpdateMeetingAvailableState, new isMeetingAvailable={newState}");
            EventBus.TriggerEvent(new MeetingAvailableStateUpdateEvent());
            UpdateShouldInitCaptionAIManagerWrapperState();
            UpdateSelfPlayerInfo();
        }

        // Key logic method, it can ensure that when feature activate, captionAIManagerWrapper will init; otherwise if feature deactive and no other user use feature, deinit captionAIManagerWrapper
        private void UpdateShouldInitCaptionAIManagerWrapperState() {
            // For example, with isInitByAltatro true and both local flags false, a single other
            // player with the feature available still gives true. The wrapper is then initialized
            // so that player's room features work.
            bool newState = isInitByAltatro && (isCaptionAvailable || isMeetingAvailable || CaptionUtils.IsAnyOtherUserCaptionOrMeetingAvailable());
            if (newState == shouldInitCaptionAIManagerWrapper) {
                return;
            }

            shouldInitCaptionAIManagerWrapper = newState;
            Debug.Log($"{TAG}, UpdateShouldInitCaptionAIManagerWrapperState, new shouldInitCaptionAIManagerWrapper={newState}");
            if (newState)
            {
                InitCaptionAIManagerWrapper();
            }
            else
            {
                DeinitCaptionAIManagerWrapper();
            }
        }

        // When should write audio, controlling the behavior when MuteMicrophone() and UnMuteMicrophone(), for SALSA simple analyze speaker state.
        private void UpdateWriteAudioState() {
            // The local variable shadows the field, and this.shouldWriteAudio refers to the stored
            // value.
            bool shouldWriteAudio = isJoinRoom &&
                !isMute &&
                !isAIAssistantStarted &&
                !isPrivateTalkStarted;
            if (this.shouldWriteAudio == shouldWriteAudio) {
                return;
            }
            this.shouldWriteAudio = shouldWriteAudio;
            Debug.Log($"{TAG}, UpdateWriteAudioState, new shouldWriteAudio={shouldWriteAudio}");
            // Only a change from true to false sends the empty buffer. For example, muting while
            // joined sends it once, while a second mute changes nothing and sends nothing.
            if (!shouldWriteAudio)
            {
                // Because caption suggest that writing empty audio will avoid SALSA dead loop, send once is necessary,
                // we only do it one time, otherwise too much invalid audio data written
                SendEmptyAudio();
            }
        }

        // Workaround Patch: currently have issue for callAnswer room, not enough StartCaptionUI initialization time, have side effect but can save to workaround
        private IEnumerator DelayNotifyMeetingState()
        {
            // Waits one frame before raising the event.
            yield return null;
            EventBus.TriggerEvent(new CaptionMeetingStateUpdateEvent(false, false));
        }

        private IEnumerator AutoCloseCaption() {
            Debug.Log(TAG + ", AutoCloseCaption, start countdown");
            // When the hour is up the UI closes through StartCaptionUI, which stops captions
            // unless a note records, and the turn-off hint is shown.
            yield return new WaitForSeconds(MAX_CAPTION_TIME);
            Debug.Log(TAG + ", AutoCloseCaption, times up, stop caption ui");
            StartCaptionUI(false);
            ShowCaptionTurnOffNotification();
        }

        // Audio Data Writting (Writing to SDK)
        public void WriteAudioFromVoiceProcessor(float[] buf)
        {
            // Checked before conversion so no buffer is allocated while writing is off.
            if (!shouldWriteAudio)
            {
                return;
            }
            byte[] dataBuffer = CaptionUtils.ConvertToBytes(buf); // note, this is not memory friendly
            WriteAudioData(dataBuffer);
        }
        public void WriteAudioFromVoiceProcessor(short[] buf) {
            if (!shouldWriteAudio)
            {
                return;
            }
            // Same path as the float overload, for short samples.
            byte[] dataBuffer = CaptionUtils.ConvertToBytes(buf); // note, this is not memory friendly
            WriteAudioData(dataBuffer);
        }

        private void WriteAudioData(byte[] dataBuffer)
        {
            // Checked again here, and a null buffer is dropped. Each real write refreshes the
            // timestamp and arms the one-shot empty write.
            if (!shouldWriteAudio || dataBuffer == null)
            {
                return;
            }
            captionAIManagerWrapper?.WriteAudioData(dataBuffer);
            lastWriteAudioTime = DateTime.Now;
            shouldWriteEmpty = true;
        }

        private void SendEmptyAudio() {
            // The empty buffer is written only after real audio, while joined and unmuted. The
            // flag is cleared in every case, so a skipped write is not retried later.
            if (shouldWriteEmpty && isJoinRoom && !isMute)
            {
                // Patch fix: add condition isJoinRoom, otherwise will caused caption sdk crash repeatly!
                // Patch fix: add condition isMute, slient bug
                Debug.Log($"{TAG}, SendEmptyAudio");
                captionAIManagerWrapper?.WriteAudioData(EMPTY_BYTES);
            }
            shouldWriteEmpty = false;
        }

        private void FixedUpdate()
        {
            if (shouldWriteEmpty)
            {
                // Polled on every fixed step using wall-clock time. For example, with the last
                // write at t and a step at t+0.12 s, one empty buffer is sent and the flag is
                // cleared until audio resumes.
                if ((DateTime.Now - lastWriteAudioTime).TotalSeconds > WRITE_AUDIO_EMPTY_TIME)
                {
                    SendEmptyAudio();
                }
            }
        }
    }
}
