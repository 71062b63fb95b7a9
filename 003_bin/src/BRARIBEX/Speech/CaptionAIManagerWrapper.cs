/*
 * Wraps a single CaptionAIManager, built with the wrapper, and passes caption, room, microphone,
 * meeting and audio calls straight through to it, returning its int results unchanged. Init signs
 * in with the viveport auth type and the static serverUrl. A result of 0 counts as success, and
 * that outcome is handed to the constructor's callback. DeInit ends the session, and DisposeSync
 * first leaves the room when asked to. isInit and isDeInit record which of Init or DeInit ran
 * last.
 */
using System;
using UnityEngine;

namespace BRARIBEX.Speech
{
    /// <summary>
    /// The meeting client's entry to live captions: one CaptionAIManager, its init result handed to a callback.
    /// </summary>
    public class CaptionAIManagerWrapper
    {
        private const string TAG = "[CaptionAIManagerWrapper]";
        private const string AUTH_TYPE = "viveport";

        /// <summary>Caption hub address; the start and the tests point it at the hub stand-in (empty: the library's own choice).</summary>
        public static string serverUrl = "";

        private readonly CaptionAIManager captionAIManager;
        private readonly Action<bool> onInitCompleted;
        /// <summary>
        /// Set to true only by an Init whose result was 0, and cleared by DeInit. After a failed
        /// Init it stays false, so the next Init skips the teardown.
        /// </summary>
        private bool isInit;

        public bool isDeInit { get; private set; }

        public CaptionAIManagerWrapper(Action<bool> onInitCompleted)
        {
            this.onInitCompleted = onInitCompleted;
            captionAIManager = new CaptionAIManager();
        }

        public void Init(string uid, string userName, string viveToken, string countryCode, bool isReconnect)
        {
            Debug.Log($"{TAG}[Init] uid={uid}, countryCode={countryCode}, isReconnect={isReconnect}");
            // A repeated Init, such as a reconnect, deinits first when the earlier Init succeeded,
            // so the manager is never initialised twice over.
            if (isInit)
            {
                captionAIManager.deInit();
            }
            // serverUrl is read on each call, so a new value takes effect at the next Init.
            int res = captionAIManager.init(uid, userName, viveToken, countryCode, AUTH_TYPE, "", serverUrl);
            isInit = res == 0;
            // Cleared even when init fails, so it only tells that DeInit has not run since the
            // last Init.
            isDeInit = false;
            if (!isInit)
            {
                Debug.LogWarning($"{TAG}[Init] failed: {res}");
            }
            // Any non-zero result reaches the callback as false. For example, res = 3 logs the
            // warning and then invokes the callback with false.
            onInitCompleted?.Invoke(isInit);
        }

        public void DeInit()
        {
            Debug.Log($"{TAG}[DeInit]");
            // Runs whatever isInit says, so calling DeInit before any successful Init still
            // reaches the manager's deInit.
            captionAIManager.deInit();
            isInit = false;
            isDeInit = true;
        }

        public void DisposeSync(bool isJoinRoom)
        {
            Debug.Log($"{TAG}[DisposeSync] isJoinRoom={isJoinRoom}");
            if (isJoinRoom)
            {
                // The result of leaveRoom is discarded, and DeInit follows whether or not leaving
                // worked.
                captionAIManager.leaveRoom();
            }
            DeInit();
        }

        public void RegisterErrorEvent(CaptionAIManager.eventListener listener)
        {
            captionAIManager.registerErrorEvent(listener);
        }

        public void RegisterSilenceDetectorEvent(CaptionAIManager.silenceDetectorListener listener)
        {
            captionAIManager.registerSilenceDetectorEvent(listener);
        }

        public void RegisterMeetingStatusListener(CaptionAIManager.meetingStatusListener listener)
        {
            captionAIManager.registerMeetingStatusListener(listener);
        }

        public void RegisterSttStatusEvent(CaptionAIManager.sttStatusListener listener)
        {
            captionAIManager.registerSttStatusEvent(listener);
        }

        public void SetProperty(string key, string value)
        {
            captionAIManager.setProperty(key, value);
        }

        public int EnableCaption(string locale, CaptionAIManager.captionListener listener)
        {
            return captionAIManager.enableCaption(locale, listener);
        }

        public int DisableCaption()
        {
            return captionAIManager.disableCaption();
        }

        public int ChangeLocale(string locale)
        {
            return captionAIManager.changeLocale(locale);
        }

        public void SetupMicrophone(MicStatus micStatus)
        {
            captionAIManager.setupMicrophone(micStatus);
        }

        public int JoinRoom(string roomId)
        {
            return captionAIManager.joinRoom(roomId);
        }

        public int LeaveRoom()
        {
            return captionAIManager.leaveRoom();
        }

        public void MuteMicrophone()
        {
            captionAIManager.muteMicrophone();
        }

        public void UnMuteMicrophone()
        {
            captionAIManager.unMuteMicrophone();
        }

        public int StartMeeting(MeetingConfig config)
        {
            return captionAIManager.startMeeting(config);
        }

        public int StopMeeting(MeetingConfig config)
        {
            return captionAIManager.stopMeeting(config);
        }

        public void WriteAudioData(byte[] data)
        {
            captionAIManager.writeAudioData(data);
        }
    }
}
