/*
 * Wraps a native caption-hub client and a streaming speech recognizer, so the local user's speech
 * becomes translated captions sent to a room and captions from others reach registered listeners.
 * init connects the native handle, registers static callbacks, fetches a speech token unless the
 * CloudSS property is on, and builds the recognizer. joinRoom then may start a voice-activity
 * thread and starts recognition when the room's caption status is 1 and the mic is unmuted. Pushed
 * audio flows writeAudioData → buffer → processAudioData → processSpeech/processSilence, or goes
 * straight to the hub or recognizer. Callbacks, listeners and recognition state are static and
 * shared by every instance, and deInit releases what init acquired.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;
using System.Text;

using Newtonsoft.Json;
using Microsoft.CognitiveServices.Speech;
using WebRtcVadSharp;
using System.Threading;
using AOT;

#pragma warning disable 1591

namespace BRARIBEX.Speech
{

    /// <summary>
    /// Instance fields hold the native handle, VAD settings and speech configuration, while
    /// callback targets, listeners and recognizer state are static because the native library calls
    /// back into static methods; a second instance therefore overwrites the listeners and the
    /// recognizer that the first one set.
    /// </summary>
    public class CaptionAIManager
    {
        string TAG = "CaptionAIManager";

        /// <summary>
        /// Native client handle, where IntPtr.Zero means none. init creates it and passes it to
        /// every CAC_ call. deInit or the finalizer releases and zeroes it, whichever runs first
        /// while it is still non-zero.
        /// </summary>
        IntPtr caClient = IntPtr.Zero;
        /// <summary>
        /// Named hub endpoints filled by the constructor; init uses the entry whose key equals
        /// serverName, but only when no explicit URL is passed.
        /// </summary>
        Dictionary<string, string> serverList = new Dictionary<string, string>();
        /// <summary>
        /// Signature the native library uses for named events; each handler gets the event name and
        /// a string payload, which is JSON or a plain integer depending on the event.
        /// </summary>
        public delegate void eventListener(string eventName, string data);
        public delegate void captionListener(string eventName, Caption caption);
        /// <summary>
        /// Entry points in the native caption-ai-client library. Strings go across as C strings;
        /// the StringBuilder variants let native code write a result of at most bufferLength
        /// characters into a caller-sized buffer, sized where possible by the matching *Length
        /// call.
        /// </summary>
        [DllImport("caption-ai-client")]
        static extern IntPtr CAC_createCaptionAIClient();

        [DllImport("caption-ai-client")]
        static extern int CAC_connect(IntPtr caClient, string server_url, string uid, string name, string auth_key, string auth_value, string authType, int attempts, uint delay_ms);

        [DllImport("caption-ai-client")]
        static extern bool CAC_isConnected(IntPtr caClient);

        [DllImport("caption-ai-client")]
        static extern int CAC_joinRoom(IntPtr caClient, string rid);

        [DllImport("caption-ai-client")]
        static extern int CAC_leaveRoom(IntPtr caClient);

        /// <summary>
        /// Binds one named event to a callback; init registers six names and deInit unregisters the
        /// same six, so a new event needs a line in both places.
        /// </summary>
        [DllImport("caption-ai-client")]
        static extern void CAC_registerEventCb(IntPtr caClient, string eventName, eventListener eventCB);

        [DllImport("caption-ai-client")]
        static extern void CAC_unregisterEventCb(IntPtr caClient, string eventName);

        [DllImport("caption-ai-client")]
        static extern int CAC_enableCaption(IntPtr caClient, string locale);

        [DllImport("caption-ai-client")]
        static extern int CAC_disableCaption(IntPtr caClient);

        [DllImport("caption-ai-client")]
        static extern int CAC_sendMyCaption(IntPtr caClient, string jsonCaption);

        [DllImport("caption-ai-client")]
        static extern void CAC_releaseCaptionAIClient(IntPtr caClient);

        [DllImport("caption-ai-client")]
        static extern int CAC_changeLocale(IntPtr caClient, string locale);

        [DllImport("caption-ai-client")]
        static extern int CAC_getLocales(IntPtr caClient, StringBuilder resultBuffer, int bufferLength);

        [DllImport("caption-ai-client")]
        static extern int CAC_getHistory(IntPtr caClient, StringBuilder resultBuffer, int bufferLength);

        [DllImport("caption-ai-client")]
        static extern int CAC_getCaptionStatus(IntPtr caClient, StringBuilder resultBuffer, int bufferLength);

        [DllImport("caption-ai-client")]
        static extern int CAC_requestAzureToken(IntPtr caClient, StringBuilder resultBuffer, int bufferLength);

        /// <summary>
        /// Last caption status known for the room. Only the value 1 lets recognition start or
        /// writeAudioData accept audio. It is set by joinRoom's query and by notifyCaptionStatus
        /// events.
        /// </summary>
        static int roomCaptionStatus = 0;

        /// <summary>Told each speech-service token and its region that the hub issues after sign-in.</summary>
        public static Action<string, string> azureTokenListener;

        /// <summary>
        /// Static copies of the identity passed to init, read by speechEventHandler when it stamps
        /// outgoing captions.
        /// </summary>
        static string captionUserId = "";
        static string captionUserName = "";
        /// <summary>
        /// Locale list from the latest notifyLocales event, replaced wholesale; a JSON null payload
        /// leaves it null.
        /// </summary>
        static List<string> roomLocales = new List<string>();

        [DllImport("caption-ai-client")]
        static extern void CAC_setOnConnectedCb(IntPtr caClient, onConnectListener eventCB);

        [DllImport("caption-ai-client")]
        static extern void CAC_setOnDisonnectedCb(IntPtr caClient, onDisconnectListener eventCB);

        [DllImport("caption-ai-client")]
        static extern void CAC_setOnConnectErrorCb(IntPtr caClient, onConnectErrorListener eventCB);

        [DllImport("caption-ai-client")]
        static extern int CAC_azureTokenLength();

        [DllImport("caption-ai-client")]
        static extern int CAC_captionStatusLength();

        [DllImport("caption-ai-client")]
        static extern int CAC_startMeeting(IntPtr caClient, string jsonMeetingConfig);

        [DllImport("caption-ai-client")]
        static extern int CAC_stopMeeting(IntPtr caClient, string jsonMeetingConfig);

        [DllImport("caption-ai-client")]
        static extern int CAC_sendAudioData(IntPtr caClient, string jsonAudioData);

        [DllImport("caption-ai-client")]
        static extern int CAC_setCloudSSConfig(IntPtr caClient, string jsonConfig);

        [DllImport("caption-ai-client")]
        static extern int CAC_updateCloudSSStatus(IntPtr caClient, string jsonStatus);

        /// <summary>
        /// Native callbacks must be static methods marked MonoPInvokeCallback so native code can
        /// call them under AOT compilation; this one only logs the namespace string it receives.
        /// </summary>
        [MonoPInvokeCallback(typeof(onConnectListener))]
        private static void onConnectEvent(string nsp)
        {
            UnityLog.Log("onConnectEvent: " + nsp);
        }

        /// <summary>
        /// Reports the disconnect to the error listener before stopping local recognition, so the
        /// listener hears about it even when STT_Stop finds nothing running.
        /// </summary>
        [MonoPInvokeCallback(typeof(onDisconnectListener))]
        private static void onDisconnectEvent(int type, string detail)
        {
            UnityLog.LogWarning($"onDisconnectEvent - type: {type}, detail {detail}");

            if (errorEvent != null)
            {
                errorEvent($"onDisconnect", $"onDisconnect, type: {type}, detail {detail}");
            }

            STT_Stop();
        }


        /// <summary>
        /// The payload is JSON for a Response. Its Reason goes to the error listener, and a payload
        /// that deserializes to null yields "unknown". A parse failure is reported with the
        /// exception text instead of being thrown back into native code.
        /// </summary>
        [MonoPInvokeCallback(typeof(onConnectErrorListener))]
        private static void onConnectErrorEvent(string jsonResult)
        {
            try
            {
                Response res = JsonConvert.DeserializeObject<Response>(jsonResult);

                if (res != null)
                {
                    UnityLog.LogWarning("onConnectErrorEvent: " + res.Reason);

                    if (errorEvent != null)
                    {
                        errorEvent($"onConnectError", $"onConnectError: {res.Reason}");
                    }
                }
                else
                {
                    UnityLog.LogWarning("onConnectErrorEvent - response null" + jsonResult);

                    if (errorEvent != null)
                    {
                        errorEvent($"onConnectError", $"unknown");
                    }
                }


            }
            catch (Exception e)
            {
                UnityLog.LogError("onConnectError - exception: " + e);

                if (errorEvent != null)
                {
                    errorEvent($"onConnectError exception", $"{e}");
                }

            }

        }

        [MonoPInvokeCallback(typeof(eventListener))]
        private static void onNotifyCaptionStatusEvent(string eventName, string data)
        {
            // The payload is the status as an integer string. It is stored even while muted, so a
            // later unMuteMicrophone can act on it. Only an unmuted mic reacts now: 1 starts
            // recognition and any other value stops it.
            roomCaptionStatus = Int32.Parse(data);

            if (micStatus == MicStatus.UNMUTE)
            {
                if (roomCaptionStatus == 1)
                {
                    UnityLog.LogWarning("onNotifyCaptionStatusEvent - STT_start");
                    STT_Start();
                }
                else
                {
                    UnityLog.LogWarning("onNotifyCaptionStatusEvent - STT_Stop");
                    STT_Stop();
                }
            }

        }

        [MonoPInvokeCallback(typeof(eventListener))]
        private static void onNotifyLocalesEvent(string eventName, string data)
        {
            try
            {
                UnityLog.Log("onNotifyLocalesEvent: " + data);
                // Replaces the whole list on each notification; a parse failure is caught and
                // logged and keeps the previous list.
                roomLocales = JsonConvert.DeserializeObject<List<string>>(data);
                if (roomLocales == null)
                {
                    UnityLog.LogWarning("onNotifyLocalesEvent - locales is null");
                }
            }
            catch (Exception e)
            {
                UnityLog.LogError("onNotifyLocalesEvent - exception: " + e);
            }

        }

        [MonoPInvokeCallback(typeof(eventListener))]
        private static void onNotifyCaptionEvent(string eventName, string data)
        {
            // Returns before parsing when no caption listener is set, so disableCaption stops
            // delivery at once. A caption is passed on only if its translation map has an entry
            // for captionLocale; for example, with locale "ja", a caption carrying only "en" and
            // "de" is logged and dropped.
            if (captionEvent == null)
            {
                return;
            }
            try
            {
                Caption caption = JsonConvert.DeserializeObject<Caption>(data);

                if (caption == null)
                {
                    UnityLog.Log("onNotifyCaptionEvent: caption is null");
                    return;
                }

                if (!caption.translation.ContainsKey(captionLocale))
                {
                    UnityLog.Log("onNotifyCaptionEvent - no caption of locale " + captionLocale);
                    return;
                }

                UnityLog.Log(string.Format("onNotifyCaptionEvent - uid = {0}, translated text = {1}", caption.uid, caption.translation[captionLocale]));

                if (captionEvent != null)
                {
                    captionEvent(eventName, caption);
                }

            }
            catch (Exception e)
            {
                UnityLog.LogError("onNotifyCaptionEvent - exception: " + e);
            }
        }

        
        [MonoPInvokeCallback(typeof(eventListener))]
        private static void onNotifyMeetingStatusEvent(string eventName, string data)
        {
            // Deserializes a MeetingStatusNotification and passes its status and reason to the
            // registered listener; nothing is parsed while no listener is registered.
            if (meetingStatusEvent == null) return;
            
            try
            {
                MeetingStatusNotification noti = JsonConvert.DeserializeObject<MeetingStatusNotification>(data);

                if (noti == null)
                {
                    UnityLog.LogWarning("onNotifyMeetingStatusEvent - status is null");
                    return;
                }

                UnityLog.LogWarning(string.Format("onNotifyMeetingStatusEvent - meeting status = {0}, reason = {1}", noti.status, noti.reason));

                if (meetingStatusEvent != null)
                {
                    meetingStatusEvent(noti.status, noti.reason);
                }
            }
            catch (Exception e)
            {
                UnityLog.LogError("onNotifyMeetingStatusEvent - exception: " + e);
            }
        }

        [MonoPInvokeCallback(typeof(eventListener))]
        private static void onNotifySpeechServiceStatusEvent(string eventName, string data)
        {
            if (sttStatusEvent == null) return;

            try
            {
                // Payload "1" maps to START and any other integer to STOP, while a non-integer
                // payload is caught and logged. This only informs the listener and does not start
                // or stop the local recognizer.
                bool start = Int32.Parse(data) == 1 ? true : false;
                UnityLog.LogWarning("onNotifySpeechServiceStatusEvent - " + (start ? "STT_START" : "STT_STOP"));
                sttStatusEvent(start ? SttStatus.START : SttStatus.STOP);
            }
            catch (Exception e)
            {
                UnityLog.LogError("onNotifySpeechServiceStatusEvent - exception: " + e);
            }
        }

        [MonoPInvokeCallback(typeof(eventListener))]
        private static void onNotifySpeechServiceErrorEvent(string eventName, string data)
        {
            // Errors from the hub's speech service are dropped unless an error listener is
            // registered.
            if (errorEvent == null)
            {
                return;
            }

            try
            {
                // Parsing only checks the payload and feeds the log line. The raw JSON goes to the
                // listener under "Speech SDK error", the same name onError uses once its retries
                // run out, so listeners see both sources alike.
                AzureErrorRSP status = JsonConvert.DeserializeObject<AzureErrorRSP>(data);

                if (status == null)
                {
                    UnityLog.LogError("onNotifySpeechServiceErrorEvent - status is null");
                    return;
                }

                UnityLog.LogError(string.Format("onNotifySpeechServiceErrorEvent - erroe code={0}, error detail={1}", status.Code, status.ErrorDetails));

                if (errorEvent != null)
                {
                    errorEvent("Speech SDK error", data);
                }
            }
            catch (Exception e)
            {
                UnityLog.LogError("onNotifySpeechServiceErrorEvent - exception: " + e);
            }

        }

        /// <summary>
        /// Settings shared by both recognition paths. STT_initialize and the setters write
        /// languages, provider and voice here. The local recognizer reads it when initialized, and
        /// setCloudSSConfiguration serializes it for the hub.
        /// </summary>
        SpeechConfiguration speechConfiguration;
        /// <summary>
        /// Provider chosen through setCloudSSSpeechProvider. STT_initialize applies it to the
        /// configuration only when CloudSS is on. It also decides whether setSourceLanguage and
        /// setTargetLanguage shorten language codes.
        /// </summary>
        SpeechConfiguration.SpeechProvider speechProvider = SpeechConfiguration.SpeechProvider.CLOUD_MICROSOFT_AZURE;

        /// <summary>
        /// Static local recognizer and its started flag. STT_Start, STT_Stop and STT_deinitialize
        /// test and change them under sttLock, so native callbacks, the VAD thread and the caller
        /// cannot run those checks and updates at the same time.
        /// </summary>
        static StreamingRecognizer streamingRecognizer;
        SDKPullAudioStream audioStream;
        static bool isSTTStarted;
        static readonly object sttLock = new object();


        static string captionCountryCode;
        static MicStatus micStatus { get; set; }
        /// <summary>
        /// Mirror of the CloudSS property. When true, recognition runs in the hub: audio goes
        /// through CAC_sendAudioData, no local recognizer is created, and STT_Start and STT_Stop do
        /// nothing.
        /// </summary>
        static bool cloudSS = false;

        /// <summary>
        /// One static slot per listener kind; each register call replaces the previous listener,
        /// and every use checks for null first.
        /// </summary>
        static captionListener captionEvent;
        static meetingStatusListener meetingStatusEvent;
        static eventListener errorEvent;
        static sttStatusListener sttStatusEvent;
        static string captionLocale;

        private delegate void onConnectListener(string nsp);
        /// <summary>
        /// Delegates are kept in static fields so the garbage collector cannot reclaim them while
        /// the native library still holds the function pointers handed over in init.
        /// </summary>
        private static onConnectListener connectEvent = onConnectEvent;

        private delegate void onDisconnectListener(int type, string detail);
        private static onDisconnectListener disconnectEvent = onDisconnectEvent;

        private delegate void onConnectErrorListener(string jsonResult);
        private static onConnectErrorListener connectErrorEvent = onConnectErrorEvent;
        /// <summary>
        /// Same reason for the event delegates, one field for each event name that init registers.
        /// </summary>
        private static readonly eventListener captionStatusCb = onNotifyCaptionStatusEvent, localesCb = onNotifyLocalesEvent, captionCb = onNotifyCaptionEvent, meetingStatusCb = onNotifyMeetingStatusEvent, speechServiceStatusCb = onNotifySpeechServiceStatusEvent, speechServiceErrorCb = onNotifySpeechServiceErrorEvent;

        public delegate void meetingStatusListener(MeetingStatus status, MeetingStatusChangedReason reason);
        public delegate void silenceDetectorListener(int eventCode);
        public delegate void sttStatusListener(SttStatus status);


        /// <summary>
        /// Receives 0 when the no-speaking timeout fires and 1 when recognition is stopped because
        /// no reply came.
        /// </summary>
        static silenceDetectorListener remindEvent;

        /// <summary>
        /// Created in init only when the silenceDetector property is enable; every use goes through
        /// a null check, so without that property the silence detector is off.
        /// </summary>
        static SoftwareWatchdog remindWatchdog;
        static SoftwareWatchdog stopSTTWatchdog;

        /// <summary>
        /// The two durations are copied into vadConfig. A speech run must last longer than
        /// SpeechDurationMs to count as speech, and silence must last longer than SilenceDurationMs
        /// before speech is declared over.
        /// </summary>
        readonly Properties properties;
        const int SpeechDurationMs = 100; // ms
        const int SilenceDurationMs = 7000; // ms
        const int CaptureFrameDurationMs = 50; // ms

        // VAD config
        const int VadPaddingLeftMs = 200; // ms
        /// <summary>
        /// Applied to WebRtcVad in the constructor; caculateFrameSize treats the integer casts of
        /// the rate and frame-length enums as hertz and milliseconds.
        /// </summary>
        const WebRtcVadSharp.OperatingMode operationMode = WebRtcVadSharp.OperatingMode.VeryAggressive;
        const WebRtcVadSharp.SampleRate sampleRate = WebRtcVadSharp.SampleRate.Is16kHz;
        const WebRtcVadSharp.FrameLength frameLength = WebRtcVadSharp.FrameLength.Is10ms;
        /// <summary>
        /// Frame-count thresholds that caculateVadMaxCount derives from vadConfig and the VAD's
        /// rate and frame length.
        /// </summary>
        int maxSilenceFramesCount;
        int maxSpeechFramesCount;

        /// <summary>
        /// Running counts used by isContinuousSpeech; they persist across calls, so state carries
        /// over from one audio batch to the next.
        /// </summary>
        int speechFramesCount;
        int silenceFramesCount;

        int speakStatus;
        bool enableSpeakStatusCaption;

        /// <summary>
        /// Durations that the public setters change at runtime; caculateVadMaxCount turns them into
        /// frame counts.
        /// </summary>
        class VadConfig
        {
            public int SpeechDurationMs;
            public int SilenceDurationMs;
            public int CaptureFrameDurationMs;
        }

        VadConfig vadConfig;
        WebRtcVad vad;
        /// <summary>
        /// vadThread runs processAudioData until Vadcts is cancelled. audioDataReady is a
        /// manual-reset event: writeAudioData sets it after adding bytes, and the thread resets it
        /// after draining the buffer. vadStatus says whether local VAD is configured.
        /// </summary>
        Thread vadThread;
        CancellationTokenSource Vadcts;
        ManualResetEvent audioDataReady;
        bool vadStatus;

        /// <summary>
        /// Raw pushed audio bytes waiting to be framed; writeAudioData appends and the VAD thread
        /// consumes, both under lock(buffer).
        /// </summary>
        List<byte> buffer = new List<byte>();
        /// <summary>
        /// Latest smoothed VAD decision. It starts true, so when no VAD thread runs it stays true
        /// and STT_Restart effectively checks only caption and mic state. previousIsSpeech holds
        /// the value last reported to the hub.
        /// </summary>
        bool isSpeech = true;
        bool previousIsSpeech = true;

        /// <summary>
        /// Restarts made after recognizer errors; only init resets it, so the allowance covers a
        /// whole session rather than each room.
        /// </summary>
        int STTRetryCount = 0;

        /// <summary>
        /// platformName starts as the Unity runtime platform name and setPlatform can replace it.
        /// CloudVADEnabled, derived from it, moves voice detection to the hub on iPhone.
        /// </summary>
        string platformName = "";
        bool enableTTS = false;
        bool CloudVADEnabled = false;

        /// <summary>
        /// Prepares settings only; no native client exists until init. On iPhone no WebRtcVad is
        /// created, so vad stays null there. On that platform updateCloudVadStatus moves enabled
        /// VAD to the hub, which keeps joinRoom from starting the local VAD thread.
        /// </summary>
        public CaptionAIManager()
        {  
            properties = new Properties();
            isSTTStarted = false;  

            // Named endpoints that init selects through its serverName argument.
            serverList.Add("dev-1", "https://203.0.113.10:443");
            serverList.Add("dev-2", "https://203.0.113.11:443");
            serverList.Add("dev-3", "https://203.0.113.12:443");
            serverList.Add("dev-4", "https://203.0.113.13:443");
            serverList.Add("aws-dev", "https://203.0.113.20:443");
            serverList.Add("aws-mwc", "https://203.0.113.21:443");
            serverList.Add("stage-global", "https://caption-ai-stage.example:443");
            serverList.Add("stage-cn", "https://caption-ai-stage-cn.example:8443");
            serverList.Add("prod-global", "https://caption-ai.example:443");
            serverList.Add("prod-cn", "https://caption-ai-cn.example:443");


            vadConfig = new VadConfig();
            if (vadConfig != null)
            {
                vadConfig.SpeechDurationMs = SpeechDurationMs;
                vadConfig.SilenceDurationMs = SilenceDurationMs;
                vadConfig.CaptureFrameDurationMs = CaptureFrameDurationMs;
            }

            // Starts unsignalled so the VAD thread waits for the first pushed audio.
            audioDataReady = new ManualResetEvent(false);

            platformName = Application.platform.ToString();

            if (platformName != RuntimePlatform.IPhonePlayer.ToString())
            {
                vad = new WebRtcVad();
                if (vad != null)
                {
                    vad.OperatingMode = operationMode;
                    vad.SampleRate = sampleRate;
                    vad.FrameLength = frameLength;
                    UnityLog.Log(string.Format("VAD: vad.OperatingMode {0} vad.SampleRate {1} vad.FrameLength {2}", vad.OperatingMode, vad.SampleRate, vad.FrameLength));
                    // Must run after the rate and frame length are set, since both thresholds
                    // depend on them.
                    caculateVadMaxCount();
                }
                else
                {
                    UnityLog.LogError("VAD initialized failed");
                }
            }

            speechConfiguration = new SpeechConfiguration();

        }

        /// <summary>
        /// Runs on the finalizer thread if the object is collected. It releases the native client
        /// only when deInit has not already zeroed the handle, and it also disposes the VAD and the
        /// cancellation source.
        /// </summary>
        ~CaptionAIManager()
        {
            if (caClient != IntPtr.Zero)
            {
                CAC_releaseCaptionAIClient(caClient);
                caClient = IntPtr.Zero;
            }

            if (vad != null)
            {
                vad.Dispose();
                vad = null;
            }

            if (Vadcts != null)
            {
                Vadcts.Dispose();
            }

            if (vadConfig != null)
            {

                vadConfig = null;

            }

            if (speechConfiguration != null)
            {
                speechConfiguration = null;
            }
        }

        /// <summary>
        /// Hands one JSON caption to the hub; returns the native result code, 0 on success, or
        /// SendCaptionException if the call throws.
        /// </summary>
        int sendCaption(string captionData)
        {
            try
            {
                int res = CAC_sendMyCaption(caClient, captionData);
                if (res != 0)
                {
                    UnityLog.LogWarning("sendCaption - error: " + res);
                }
                return res;
            }
            catch (Exception e)
            {
                UnityLog.LogError("sendCaption - exception: " + e);
                return ErrorCode.SendCaptionException;
            }
        }

        /// <summary>
        /// Stores the single static error listener that every failure path reports to, replacing
        /// any earlier one.
        /// </summary>
        public void registerErrorEvent(eventListener error)
        {
            errorEvent = error;
        }
        /// <summary>
        /// Server choice runs in order: the global URL by default, then the China URL when
        /// countryCode is "cn" in any case, then a non-empty _serverUrl, or failing that a known
        /// serverName. For example, countryCode "CN" with serverName "prod-global" ends on the
        /// prod-global entry. Returns 0, the connect error code, ConnectException or
        /// RequestAzureTokenException.
        /// </summary>
        public int init(string uid, string userName, string viveToken, string countryCode, string authType, string serverName = "", string _serverUrl = "")
        {
            string server_url = CaptionHubURL.GLOBAL_URL;
            captionCountryCode = countryCode;

            if (isChina(captionCountryCode))
            {
                server_url = CaptionHubURL.CHINA_URL;
            }

            if (!_serverUrl.Equals(""))
            {
                server_url = _serverUrl;
            }
            else if (serverList.ContainsKey(serverName))
            {
                server_url = serverList[serverName];
            }
            UnityLog.LogWarning("init - server/country " + server_url + "/" + captionCountryCode);

            captionUserId = uid;
            captionUserName = userName;
            caClient = CAC_createCaptionAIClient();

            // Connection callbacks are set before CAC_connect so that events raised while
            // connecting reach them.
            CAC_setOnConnectedCb(caClient, connectEvent);
            CAC_setOnDisonnectedCb(caClient, disconnectEvent);
            CAC_setOnConnectErrorCb(caClient, connectErrorEvent);

            try
            {
                // The literal "viveToken" is sent as the auth key name, with the caller's token as
                // its value; 0 and 5000 go to the native attempts and delay_ms parameters.
                int res = CAC_connect(caClient, server_url, uid, userName, "viveToken", viveToken, authType, 0, 5000);
                if (res != 0)
                {
                    UnityLog.LogError("init - connect error:" + res);
                    return res;
                }
                else
                {
                    UnityLog.Log("init - connect succeed");
                }

            }
            catch (Exception e)
            {
                UnityLog.LogError("init - connect exception: " + e);
                return ErrorCode.ConnectException;
            }

            // Event callbacks are registered only after a successful connect; an early return
            // above leaves the handle created but with no event callbacks.
            CAC_registerEventCb(caClient, "notifyCaptionStatus", captionStatusCb);
            CAC_registerEventCb(caClient, "notifyLocales", localesCb);
            CAC_registerEventCb(caClient, "notifyCaption", captionCb);
            CAC_registerEventCb(caClient, "notifyMeetingStatus", meetingStatusCb);
            CAC_registerEventCb(caClient, "notifySpeechServiceStatus", speechServiceStatusCb);
            CAC_registerEventCb(caClient, "notifySpeechServiceError", speechServiceErrorCb);

            if (properties.checkProperty("silenceDetector", "enable"))
            {
                UnityLog.Log("init - initial remind watchdog");
                remindWatchdog = new SoftwareWatchdog(SilenceDetectorTimeout.NO_SPEAKING_TIMOUT_MS, sendRemind, "remind");
                UnityLog.Log("init - initial stopSTTWatchdog watchdog");
                stopSTTWatchdog = new SoftwareWatchdog(SilenceDetectorTimeout.NO_RESPONSE_TIMEOUT_MS, sendSTTStop, "stopSTT");
            }

            // CloudSS has to be read before the token request and STT_initialize, because both
            // branch on it.
            updateCloudSS();

            if (!cloudSS)
            {
                // The token response also stores the service region, which STT_initialize reads to
                // build the recognizer endpoint, so this call must come first.
                if (requestAzureToken() != 0)
                {
                    return ErrorCode.RequestAzureTokenException;
                }
            }
            
            STT_initialize();
            STTRetryCount = 0;
            // updateVadStatus also works out CloudVADEnabled and, with CloudSS on, resends the hub
            // configuration.
            updateVadStatus();
            updateSpeakStatusCaption();

            return 0;
        }

        /// <summary>
        /// Tears down in order: the recognizer first so no more captions are produced, then the
        /// event callbacks, the native handle and finally the watchdogs. It does not stop a running
        /// VAD thread; leaveRoom does that. Always returns 0.
        /// </summary>
        public int deInit()
        {
            UnityLog.Log("deInit");

            STT_deinitialize();

            CAC_unregisterEventCb(caClient, "notifyCaptionStatus");
            CAC_unregisterEventCb(caClient, "notifyLocales");
            CAC_unregisterEventCb(caClient, "notifyCaption");
            CAC_unregisterEventCb(caClient, "notifyMeetingStatus");
            CAC_unregisterEventCb(caClient, "notifySpeechServiceStatus");
            CAC_unregisterEventCb(caClient, "notifySpeechServiceError");

            if (caClient != IntPtr.Zero)
            {
                CAC_releaseCaptionAIClient(caClient);
                caClient = IntPtr.Zero;
            }

            if (remindWatchdog != null)
            {
                remindWatchdog.stop();
            }

            if (stopSTTWatchdog != null)
            {
                stopSTTWatchdog.stop();
            }

            return 0;
        }

        /// <summary>
        /// Starts the local recognizer only when CloudSS is off, a recognizer exists and it is not
        /// running yet, so a repeat call does nothing. A real start also notifies the STT listener
        /// and arms the no-speaking watchdog.
        /// </summary>
        private static void STT_Start()
        {
            UnityLog.LogWarning("STT_Start");

            lock (sttLock)
            if (!cloudSS && streamingRecognizer != null && !isSTTStarted)
            {
                isSTTStarted = true;
                streamingRecognizer.Start();
                if (sttStatusEvent != null)
                {
                    sttStatusEvent(SttStatus.START);
                }
                if (remindWatchdog != null)
                {
                    remindWatchdog.start();
                }
            }
        }

        /// <summary>
        /// Counterpart of STT_Start: it acts only while local recognition is running. It pauses
        /// both watchdogs so no reminder or forced stop fires while stopped. It is reached from
        /// muting, leaving, disconnects, caption-off events, long silence and watchdog timeouts.
        /// </summary>
        private static void STT_Stop()
        {
            UnityLog.LogWarning("STT_Stop");

            lock (sttLock)
            if (!cloudSS && streamingRecognizer != null && isSTTStarted)
            {
                streamingRecognizer.Stop();
                isSTTStarted = false;
                if (sttStatusEvent != null)
                {
                    sttStatusEvent(SttStatus.STOP);
                }
                if (remindWatchdog != null)
                {
                    remindWatchdog.pause();
                }
                if (stopSTTWatchdog != null)
                {
                    stopSTTWatchdog.pause();
                }
            }
        }

        /// <summary>
        /// Sets the fixed language sets and phrase list on the shared configuration. Then it either
        /// builds a local recognizer against a regional endpoint or, with CloudSS on, only pushes
        /// the configuration to the hub.
        /// </summary>
        private void STT_initialize()
        {

            // The source and target arrays list the same nine languages in the same order, once as
            // full locales and once as short codes.
            string[] translationSourceLanguages = { "zh-TW", "zh-CN", "en-US", "ar-SA", "de-DE", "es-ES", "fr-FR", "ja-JP", "ko-KR" };
            string[] transcriptionLanguages = translationSourceLanguages;
            string[] translationTargetLanguages = { "zh-Hant", "zh-Hans", "en", "ar", "de", "es", "fr", "ja", "ko" };

            speechConfiguration.setTranscriptionLanguages(transcriptionLanguages);
            speechConfiguration.setTranslationSourceLanguages(translationSourceLanguages);
            speechConfiguration.setTranslationTargetLanguages(translationTargetLanguages);
            speechConfiguration.setSpeechMode(SpeechConfiguration.SpeechMode.TRANSLATION);

            speechConfiguration.setMicrophoneSource(properties.getProperty("microphoneSource"));
            speechConfiguration.setAzureLidMode(LID.LID_CONTINUOUS);

            List<string> phrases = new List<string>() { "VIVE", "ALTATRO", "ALTATRO for Business", "G REIGNS", "BRARIBEX VIVE", "BRARIBEX ALTATRO", "BRARIBEX ALTATRO for Business", "BRARIBEX G REIGNS" };
            speechConfiguration.setPhraseList(phrases);

            if (!cloudSS)
            {
                // China and other regions use different service hosts; in both, the region from
                // the token response forms the first label of the host, so the endpoint is only
                // right after requestAzureToken has succeeded.
                if (isChina(captionCountryCode))
                {
                    string endpoint = "wss://" + speechConfiguration.getAzureServiceRegion() + ".stt.speech.azure.cn/speech/universal/v2";
                    speechConfiguration.setEndPoint(endpoint);
                }
                else
                {
                    string endpoint = "wss://" + speechConfiguration.getAzureServiceRegion() + ".stt.speech.microsoft.com/speech/universal/v2";
                    speechConfiguration.setEndPoint(endpoint);
                }

                speechConfiguration.setSpeechProvider(SpeechConfiguration.SpeechProvider.MICROSOFT_AZURE);

                streamingRecognizer = new StreamingRecognizer();
                UnityLog.Log("STT_initialize - SDK version " + streamingRecognizer.GetVersion());
                streamingRecognizer.initialize(speechConfiguration);
                // The handler keeps this manager so that recognizer errors can drive STT_Restart
                // and translations can go out through sendCaption.
                streamingRecognizer.SetEventListener(new speechEventHandler(this));

            }
            else
            {
                speechConfiguration.setSpeechProvider(speechProvider);
                setCloudSSConfiguration();
            }

        }

        /// <summary>
        /// Stops a running recognizer before calling deInitialize and then drops it, so later
        /// STT_Start calls find null and do nothing until init runs again.
        /// </summary>
        private void STT_deinitialize()
        {
            lock (sttLock)
            if (!cloudSS)
            {
                if (streamingRecognizer != null)
                {
                    if (isSTTStarted)
                    {
                        streamingRecognizer.Stop();
                        isSTTStarted = false;
                    }
                    streamingRecognizer.deInitialize();
                    streamingRecognizer = null;
                }
            }
        }

        /// <summary>
        /// After joining, the VAD thread starts only for local VAD (vadStatus on, CloudVADEnabled
        /// off) and only if none is running, under the lock(this) that leaveRoom also takes.
        /// Recognition then starts only when the freshly queried status is 1 and the mic is
        /// unmuted; a failed query yields an error code instead of a status.
        /// </summary>
        public int joinRoom(string rid)
        {
            try
            {
                int res = CAC_joinRoom(caClient, rid);
                if (res != 0)
                {
                    UnityLog.LogError("joinRoom - error: " + res);
                    return res;
                }
            }
            catch (Exception e)
            {
                UnityLog.LogError("joinRoom - exception: " + e);
                return ErrorCode.JoinRoomException;
            }

            if (vadStatus && !CloudVADEnabled)
            {
                lock (this)
                {
                    if (vadThread == null)
                    {
                        Vadcts = new CancellationTokenSource();
                        vadThread = new Thread(() => processAudioData(Vadcts.Token));
                        UnityLog.LogWarning("joinRoom - start vadThread");
                        vadThread.Start();
                    }
                }
            }

            roomCaptionStatus = getRoomCaptionStatus();
            if (roomCaptionStatus == 1 && micStatus == MicStatus.UNMUTE)
            {
                UnityLog.LogWarning("joinRoom - STT_Start");
                STT_Start();
            }
            else
            {
                UnityLog.Log("joinRoom - without STT_start, caption status: " + roomCaptionStatus + ", microphone status: " + micStatus);
            }

            return 0;
        }

        /// <summary>
        /// Stops recognition first, then cancels the VAD thread and waits for it. The thread checks
        /// the token only after its one-second wait or a drain, so Join can block for about a
        /// second. vadThread is cleared even if Join throws, so the next joinRoom can start a fresh
        /// thread.
        /// </summary>
        public int leaveRoom()
        {
            UnityLog.LogWarning("leaveRoom");
            STT_Stop();

            if (vadStatus && !CloudVADEnabled)
            {
                lock (this)
                {
                    if (vadThread != null)
                    {
                        try
                        {
                            Vadcts.Cancel();
                            vadThread.Join();
                        }
                        finally
                        {
                            vadThread = null;
                        }
                    }
                }
            }

            try
            {
                int res = CAC_leaveRoom(caClient);
                if (res != 0)
                {
                    UnityLog.LogError("leaveRoom - error: " + res);
                }
                return res;

            }
            catch (Exception e)
            {
                UnityLog.LogError("leaveRoom - exception: " + e);
                return ErrorCode.LeaveRoomException;
            }
        }

        /// <summary>
        /// Locale and listener are stored before the native call so that captions arriving in reply
        /// are already filtered and delivered; they stay set even if the call fails.
        /// </summary>
        public int enableCaption(string locale, captionListener caption)
        {
            captionLocale = locale;
            captionEvent = caption;
            try
            {
                int res = CAC_enableCaption(caClient, locale);
                if (res != 0)
                {
                    UnityLog.LogError("enableCaption - error: " + res);
                }
                return res;

            }
            catch (Exception e)
            {
                UnityLog.LogError("enableCaption - exception: " + e);
                return ErrorCode.EnableCaptionException;
            }
        }

        /// <summary>
        /// Clearing the listener first makes caption notifications that arrive during or after the
        /// native call return early.
        /// </summary>
        public int disableCaption()
        {
            captionEvent = null;

            try
            {
                int res = CAC_disableCaption(caClient);

                if (res != 0)
                {
                    UnityLog.LogError("disableCaption - error: " + res);
                }
                return res;
            }
            catch (Exception e)
            {
                UnityLog.LogError("disableCaption - exception: " + e);
                return ErrorCode.DisableCaptionException;
            }
        }

        List<string> getRoomLocales()
        {
            return roomLocales;
        }

        string getCaptionHistory()
        {
            return "TBD";
        }

        /// <summary>
        /// Reads the status into a buffer sized by CAC_captionStatusLength, parses it as a JSON
        /// Response and converts Result to an int, so a Result of "1" returns 1. A non-zero native
        /// code is returned as is, and exceptions give GetRoomCaptionStatusException, so callers
        /// compare the result with 1.
        /// </summary>
        int getRoomCaptionStatus()
        {
            try
            {
                StringBuilder status = new StringBuilder(CAC_captionStatusLength());
                int res = CAC_getCaptionStatus(caClient, status, status.Capacity);
                if (res != 0)
                {
                    UnityLog.LogError("getRoomCaptionStatus - error: " + res);
                    return res;
                }
                Response response = JsonConvert.DeserializeObject<Response>(status.ToString());
                UnityLog.Log("getRoomCaptionStatus - result: " + response.Result);
                return Int32.Parse(response.Result);

            }
            catch (Exception e)
            {
                UnityLog.LogError("getRoomCaptionStatus - exception: " + e);
                return ErrorCode.GetRoomCaptionStatusException;
            }
        }

        /// <summary>
        /// The filter locale changes at once, before the hub answers, so incoming captions are
        /// matched against the new locale immediately.
        /// </summary>
        public int changeLocale(string locale)
        {
            UnityLog.Log("changeLocale: " + locale + ".");
            captionLocale = locale;
            try
            {
                int res = CAC_changeLocale(caClient, locale);
                if (res != 0)
                {
                    UnityLog.LogError("changeLocale - error: " + res);
                }
                return res;
            }
            catch (Exception e)
            {
                UnityLog.LogError("changeLocale - exception: " + e);
                return ErrorCode.ChangeLocaleException;
            }
        }

        /// <summary>
        /// Converts to local time, formats with the "u" pattern and swaps the space between date
        /// and time for a T; each outgoing caption's clientTs uses it.
        /// </summary>
        private static string toLocalIso8601(DateTime dateTime)
        {
            return dateTime.ToLocalTime().ToString("u").Replace(" ", "T");
        }

        /// <summary>
        /// Sets the initial mic state without starting or stopping recognition; with CloudSS on,
        /// the hub is told the new state.
        /// </summary>
        public void setupMicrophone(MicStatus initMicState)
        {
            micStatus = initMicState;
            UnityLog.Log(string.Format("setupMicrophone - set micStatus to {0}", micStatus));
            if (cloudSS)
            {
                updateCloudSSStatus();
            }
        }

        /// <summary>
        /// With CloudSS on, the hub is updated before STT_Stop. Muting stops local recognition
        /// whatever the caption status is.
        /// </summary>
        public void muteMicrophone()
        {
            micStatus = MicStatus.MUTE;
            UnityLog.Log(string.Format("muteMicrophone - set micStatus to {0}", micStatus));
            if (cloudSS)
            {
                updateCloudSSStatus();
            }
            STT_Stop();
        }

        /// <summary>
        /// Recognition starts only when the last known room status is 1. Otherwise a later
        /// notifyCaptionStatus of 1 starts it, because that handler will then see an unmuted mic.
        /// </summary>
        public void unMuteMicrophone()
        {
            micStatus = MicStatus.UNMUTE;
            UnityLog.Log(string.Format("unMuteMicrophone - set micStatus to {0}", micStatus));
            if (cloudSS)
            {
                updateCloudSSStatus();
            }

            if (roomCaptionStatus == 1)
            {
                UnityLog.Log("unMuteMicrophone - CaptionStatus is ENABLE, start STT");
                STT_Start();
            }
            else
            {
                UnityLog.LogWarning("unMuteMicrophone - CaptionStatus is DISABLE");
            }
        }

        /// <summary>
        /// Null or empty counts as not China, while "cn", "CN" or "Cn" all count as China.
        /// </summary>
        private bool isChina(string countryCode)
        {
            if (string.IsNullOrEmpty(countryCode))
            {
                return false;
            }

            if ("cn" == countryCode.ToLower())
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Stores token and region in the configuration and tells azureTokenListener. When the
        /// configuration is null nothing is stored and the listener is not called.
        /// </summary>
        void refreshToken(string token, string region)
        {
            UnityLog.Log("refreshToken");

            if (speechConfiguration != null)
            {
                UnityLog.Log("refreshToken - set Token, region " + region);
                speechConfiguration.setAzureToken(token);
                speechConfiguration.setAzureServiceRegion(region);
                azureTokenListener?.Invoke(token, region);
            }
            else
            {
                UnityLog.LogError("refreshToken - speechConfiguration is null");
            }

        }

        /// <summary>
        /// Fetches a JSON ResponseArray into a buffer sized by CAC_azureTokenLength and uses
        /// Result[0] as the token and Result[1] as the region. A non-zero code is returned without
        /// touching the configuration. A parse failure or a short array is caught and gives
        /// RequestAzureTokenException.
        /// </summary>
        int requestAzureToken()
        {
            try
            {
                StringBuilder resultToken = new StringBuilder(CAC_azureTokenLength());
                int res = CAC_requestAzureToken(caClient, resultToken, resultToken.Capacity);
                if (res == 0)
                {
                    ResponseArray response = JsonConvert.DeserializeObject<ResponseArray>(resultToken.ToString());
                    refreshToken(response.Result[0], response.Result[1]);
                }
                else
                {
                    UnityLog.LogError("requestToken - error: " + res);
                }
                return res;
            }
            catch (Exception e)
            {
                UnityLog.LogError("requestAzureToken - exception: " + e);
                return ErrorCode.RequestAzureTokenException;
            }
        }

        /// <summary>
        /// Runs when remindWatchdog times out: it signals 0 to the silence listener and arms
        /// stopSTTWatchdog, which later stops recognition unless replyActive pauses it first.
        /// </summary>
        static void sendRemind()
        {
            UnityLog.Log("sendRemind");
            if (remindEvent != null)
            {
                remindEvent(0);
            }
            stopSTTWatchdog?.start();
        }

        /// <summary>
        /// Runs when stopSTTWatchdog times out: it signals 1 to the silence listener and stops
        /// local recognition.
        /// </summary>
        static void sendSTTStop()
        {
            UnityLog.Log("sendSTTStop");
            if (remindEvent != null)
            {
                remindEvent(1);
            }
            STT_Stop();
        }

        /// <summary>
        /// Answer to a reminder. The pending forced stop is always cancelled; true re-arms the
        /// no-speaking watchdog, and false stops recognition now.
        /// </summary>
        public void replyActive(bool active)
        {
            UnityLog.Log(string.Format("replyActive: {0}", active));
            stopSTTWatchdog?.pause();
            if (active)
            {
                remindWatchdog?.start();
            }
            else
            {
                STT_Stop();
            }
        }

        public void registerSilenceDetectorEvent(silenceDetectorListener remind)
        {
            remindEvent = remind;
        }



        /// <summary>
        /// Called on the VAD thread for each frame judged as speech. Locally it writes the frame to
        /// the recognizer and starts recognition if stopped, so speech after a long silence resumes
        /// it. With CloudSS it wraps the frame as a data field, which Newtonsoft writes as a base64
        /// string, and sends it to the hub.
        /// </summary>
        private void processSpeech(byte[] frame)
        {
            if (!cloudSS)
            {
                if (streamingRecognizer != null)
                {
                    streamingRecognizer.write(frame);
                }

                if (!isSTTStarted)
                {
                    UnityLog.Log("processSpeech - STT control, speaking, STT stop -> start");
                    STT_Start();
                }
            }
            else
            {
                string jsonDatas = JsonConvert.SerializeObject(new { data = frame });
                CAC_sendAudioData(caClient, jsonDatas);
            }
        }

        /// <summary>
        /// Only stops local recognition; with CloudSS the hub learns of silence through
        /// updateCloudSSStatus instead. It runs for every silent frame, but STT_Stop is entered
        /// only while recognition is running.
        /// </summary>
        private void processSilence()
        {
            if (!cloudSS)
            {
                if (isSTTStarted)
                {
                    UnityLog.Log("processSilence - STT control, silence, STT start -> stop");
                    STT_Stop();
                }
            }
        }

        /// <summary>
        /// The Vad* enums are cast straight to and from the WebRtcVadSharp enums, so their numeric
        /// values must line up. The operating mode does not enter the frame thresholds, so its
        /// setter, unlike the rate and length setters, does not recalculate them.
        /// </summary>
        public VadOperatingMode getVadConfigOperationMode()
        {
            return (VadOperatingMode)vad.OperatingMode;
        }

        public void setVadConfigOperationMode(VadOperatingMode vadOperatingMode) {
            vad.OperatingMode = (OperatingMode)vadOperatingMode;
            UnityLog.Log(string.Format("setVadConfigOperationMode - vadOperatingMode = {0}, vad.OperatingMode = {1}", vadOperatingMode, vad.OperatingMode));
        }

        public VadSampleRate getVadConfigSampleRate()
        {
            return (VadSampleRate)vad.SampleRate;
        }

        public void setVadConfigSampleRate(VadSampleRate vadSampleRate) {
            vad.SampleRate = (SampleRate)vadSampleRate;
            UnityLog.Log(string.Format("setVadConfigSampleRate - vadSampleRate = {0}, vad.SampleRate = {1}", vadSampleRate, vad.SampleRate));
            caculateVadMaxCount();
        }

        public VadFrameLength getVadConfigFrameLength()
        {
            return (VadFrameLength)vad.FrameLength;
        }

        public void setVadConfigFrameLength(VadFrameLength vadFrameLength)
        {
            vad.FrameLength = (FrameLength)vadFrameLength;
            UnityLog.Log(string.Format("setVadConfigFrameLength - vadFrameLength = {0}, vad.FrameLength = {1}", vadFrameLength, vad.FrameLength));
            caculateVadMaxCount();
        }

        public int getVadSpeechDurationMs()
        {
            return vadConfig.SpeechDurationMs;
        }

        /// <summary>
        /// Each duration setter recomputes the frame thresholds; counts already built up in
        /// isContinuousSpeech are kept and compared against the new limits.
        /// </summary>
        public void setVadSpeechDurationMs(int duration)
        {
            vadConfig.SpeechDurationMs = duration;
            UnityLog.Log(string.Format("setVadSpeechDurationMs - SpeechDurationMs = {0}, vadConfig.SpeechDurationMs = {1}", duration, vadConfig.SpeechDurationMs));
            caculateVadMaxCount();
        }

        public int getVadSilenceDurationMs()
        {
            return vadConfig.SilenceDurationMs;
        }

        public void setVadSilenceDurationMs(int duration)
        {
            vadConfig.SilenceDurationMs = duration;
            UnityLog.Log(string.Format("setVadSilenceDurationMs - SilenceDurationMs = {0}, vadConfig.SilenceDurationMs = {1}", duration, vadConfig.SilenceDurationMs));
            caculateVadMaxCount();
        }

        /// <summary>
        /// Divides each duration by the frame length in ms, found as samples per frame over samples
        /// per ms. With 16 kHz and 10 ms frames: frameSize 160, 160 / 16 = 10 ms, so 100 / 10 = 10
        /// speech frames and 7000 / 10 = 700 silence frames. Integer division rounds down, so 95 ms
        /// would give 9.
        /// </summary>
        private void caculateVadMaxCount()
        {
            int frameSize = caculateFrameSize();
            int sampleRate = (int)vad.SampleRate;
            maxSpeechFramesCount = vadConfig.SpeechDurationMs / (frameSize / (sampleRate / 1000));
            maxSilenceFramesCount = vadConfig.SilenceDurationMs / (frameSize / (sampleRate / 1000));
            UnityLog.Log(string.Format("caculateMaxCount - maxSpeechFramesCount = {0}, maxSilenceFramesCount = {1}", maxSpeechFramesCount, maxSilenceFramesCount));
        }

        /// <summary>
        /// Samples per frame are the rate times the frame length in ms, over 1000: 16000 * 10 /
        /// 1000 = 160 for the defaults. processAudioData doubles this to get bytes, at two bytes
        /// per sample.
        /// </summary>
        private int caculateFrameSize()
        {
            return (int)vad.SampleRate * (int)vad.FrameLength / 1000;
        }
        /// <summary>
        /// Receives results from the local recognizer and forwards translations to the hub as
        /// Caption JSON; its translation callbacks also tell remindWatchdog whether anything was
        /// recognised.
        /// </summary>
        class speechEventHandler : IEventHandler
        {
            CaptionAIManager caManager;

            /// <summary>
            /// Extra guard so an exception from sendCaption cannot escape into the recognizer's
            /// callback.
            /// </summary>
            int sendMyCaption(string jsonData)
            {
                try
                {
                    return caManager.sendCaption(jsonData);
                }
                catch (Exception e)
                {
                    UnityLog.LogError("sendMyCaption - exception: " + e);
                    return ErrorCode.SendCaptionException;
                }
            }


            public speechEventHandler(CaptionAIManager cam)
            {
                caManager = cam;
            }

            public void onTranscribe(string s)
            {

            }

            public void onTranscribePartial(string s)
            {
            }

            public void onTranslate(string s)
            {
                UnityLog.Log("onTranslate: " + s);

                Caption caption = new Caption();
                caption.uid = captionUserId;
                caption.userName = captionUserName;
                caption.clientTs = "test";
                caption.isCompleted = true;
                caption.resultId = "test";
                caption.resultReason = "test";
                caption.text = "test";
                caption.duration = "test";
                caption.offset = "test";
                caption.translation = new Dictionary<string, string>();

            }

            /// <summary>
            /// Final result. An empty translation map only marks the watchdog condition false and
            /// sends nothing. Otherwise it builds a completed Caption from the recognizer's
            /// ResultId, Reason, Text, Duration and Offset entries, all of which must be present; a
            /// missing key throws, and the exception is caught, logged and reported to the error
            /// listener.
            /// </summary>
            public void onTranslate(Dictionary<string, string> result, Dictionary<string, string> s)
            {
                try
                {
                    if (s.Count == 0)
                    {
                        remindWatchdog?.registerCondition(false);
                    }
                    else
                    {
                        remindWatchdog?.registerCondition(true);

                        // Local timestamp for clientTs, taken when the result is handled rather
                        // than when the speech occurred.
                        string isoDateTime = CaptionAIManager.toLocalIso8601(DateTime.Now);

                        Caption caption = new Caption();
                        caption.uid = captionUserId;
                        caption.userName = captionUserName;
                        caption.clientTs = isoDateTime;
                        caption.isCompleted = true;
                        caption.resultId = result["ResultId"];
                        caption.resultReason = result["Reason"];
                        caption.text = result["Text"];
                        caption.duration = result["Duration"];
                        caption.offset = result["Offset"];
                        caption.translation = s;

                        string jsonData = JsonConvert.SerializeObject(caption);

                        UnityLog.Log("onTranslate - jsonData: " + jsonData);

                        // A non-zero send result is reported to the error listener, but the
                        // caption is not sent again.
                        int res = sendMyCaption(jsonData);
                        if (res != 0)
                        {
                            if (errorEvent != null)
                            {
                                errorEvent($"onTranslate sendMyCaption failed", $"onTranslate sendMyCaption faileds");
                            }
                        }

                    }

                }
                catch (Exception e)
                {
                    UnityLog.LogError("onTranslate - exception: " + e);

                    if (errorEvent != null)
                    {
                        errorEvent($"onTranslate exception", $"onTranslate exception");
                    }
                }
            }

            public void onTranslatePartial(string s)
            {
                UnityLog.Log("onTranslatePartial: " + s);
            }
            /// <summary>
            /// Same as the final-result handler except that isCompleted is false, so the hub
            /// receives every interim update as its own caption message.
            /// </summary>
            public void onTranslatePartial(Dictionary<string, string> result, Dictionary<string, string> s)
            {
                try
                {
                    if (s.Count == 0)
                    {
                        remindWatchdog?.registerCondition(false);
                    }
                    else
                    {
                        remindWatchdog?.registerCondition(true);

                        string isoDateTime = CaptionAIManager.toLocalIso8601(DateTime.Now);

                        Caption caption = new Caption();
                        caption.uid = captionUserId;
                        caption.userName = captionUserName;
                        caption.clientTs = isoDateTime;
                        caption.isCompleted = false;
                        caption.resultId = result["ResultId"];
                        caption.resultReason = result["Reason"];
                        caption.text = result["Text"];
                        caption.duration = result["Duration"];
                        caption.offset = result["Offset"];
                        caption.translation = s;

                        string jsonData = JsonConvert.SerializeObject(caption);

                        UnityLog.Log("onTranslatePartial - jsonData: " + jsonData);

                        int res = sendMyCaption(jsonData);

                        if (res != 0)
                        {
                            if (errorEvent != null)
                            {
                                errorEvent($"onTranslatePartial sendMyCaption failed", $"onTranslatePartial sendMyCaption faileds");
                            }
                        }
                    }

                }
                catch (Exception e)
                {
                    UnityLog.LogError("onTranslatePartial - exception: " + e);

                    if (errorEvent != null)
                    {
                        errorEvent($"onTranslatePartial exception", $"onTranslatePartial exception");
                    }
                }
            }

            public void onSynthesisResult(byte[] result)
            {

            }

            public void onSynthesisCompleted()
            {

            }

            /// <summary>
            /// The payload is AzureErrorRSP JSON. Errors with reason CancelledByUser are ignored.
            /// Others restart recognition while STTRetryCount is below STTConfig.STT_ATTEMPTS and
            /// are passed to the error listener only after that; if the limit were 3, the first
            /// three errors would restart and the fourth would be reported.
            /// </summary>
            public void onError(string s)
            {
                UnityLog.LogError("onError: " + s);

                AzureErrorRSP error = JsonConvert.DeserializeObject<AzureErrorRSP>(s);

                if( error.Reason != CancellationReason.CancelledByUser)
                {
                    UnityLog.LogError($"onError retry count: {caManager.STTRetryCount}");
                    if (caManager.STTRetryCount < STTConfig.STT_ATTEMPTS)
                    {
                        caManager.STTRetryCount ++;
                        caManager.STT_Restart();
                    }
                    else if (errorEvent != null)
                    {
                        errorEvent("Speech SDK error", s);
                    }
                }

            }

        }

        /// <summary>
        /// Body of the VAD thread. It waits up to one second for pushed audio, then cuts the buffer
        /// into frames of caculateFrameSize() * 2 bytes (320 for the defaults) and runs each
        /// through WebRtcVad and isContinuousSpeech. Leftover bytes shorter than a frame stay for
        /// the next round, and recent silent frames are kept so that speech is sent with a lead-in.
        /// </summary>
        private void processAudioData(CancellationToken cancellationToken)
        {
            Queue<byte[]> bufferedSilenceFrames =  new Queue<byte[]>();
            // Left padding in frames: 200 / 10 = 20 for 10 ms frames. A frame length above 200 ms
            // would make the division 0, and 20 is used instead.
            int vadMaxPaddingFramesCount = VadPaddingLeftMs / (int)vad.FrameLength;
            if (vadMaxPaddingFramesCount == 0)
            {
                vadMaxPaddingFramesCount = 20;  // 200ms / 10ms
            }

            // Counts consecutive one-second waits with no audio; any delivered batch resets it.
            int noDataSeconds = 0;

            UnityLog.Log("processAudioData - start");
            while (!cancellationToken.IsCancellationRequested)
            {
                if (audioDataReady.WaitOne(1000))
                {
                    lock (buffer)
                    {
                        // Recomputed for each batch, so rate or frame-length changes made through
                        // the setters take effect on the next batch.
                        int frameSize = caculateFrameSize() * 2;
                        while (buffer.Count >= frameSize)
                        {
                            byte[] frame = buffer.GetRange(0, frameSize).ToArray();
                            buffer.RemoveRange(0, frameSize);

                            isSpeech = isContinuousSpeech(vad.HasSpeech(frame));

                            // With CloudSS, the hub is told only when the smoothed decision flips,
                            // not on every frame.
                            if (cloudSS && previousIsSpeech != isSpeech)
                            {
                                updateCloudSSStatus();
                                previousIsSpeech = isSpeech;
                            }

                            if (isSpeech)
                            {
                                // When speech begins, the queued silent frames (up to 200 ms) go
                                // first in arrival order, so the recognizer hears the onset of the
                                // speech.
                                while (bufferedSilenceFrames.Count > 0)
                                {
                                    byte[] bufferedFrame = bufferedSilenceFrames.Dequeue();
                                    processSpeech(bufferedFrame);
                                }
                                processSpeech(frame);
                            }
                            else
                            {
                                // The queue is capped at the padding count by dropping its oldest
                                // frame, so it always holds the most recent silence.
                                if (bufferedSilenceFrames.Count == vadMaxPaddingFramesCount)
                                {
                                    bufferedSilenceFrames.Dequeue();
                                }
                                bufferedSilenceFrames.Enqueue(frame);
                                processSilence();
                            }

                        }
                        noDataSeconds = 0;
                        audioDataReady.Reset();
                    }
                }
                else if (roomCaptionStatus == 1)
                {
                    // Waits count only while captions are on. Every fifth consecutive empty second
                    // reports missing audio and restarts the count, so 12 empty seconds give
                    // reports at 5 and 10.
                    noDataSeconds++;
                    if (noDataSeconds % 5 == 0)
                    {
                        UnityLog.LogWarning("processAudioData - no new data for last 5 second");
                        if (errorEvent != null)
                        {
                            errorEvent($"processAudioData", $"no new data for 5 seconds");
                        }
                        noDataSeconds = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Smooths raw VAD frames into a speech state with hysteresis. Speech frames since the last
        /// long silence are counted, and once more than maxSpeechFramesCount are seen, speech is
        /// declared and the silence count resets. The state then stays true until more than
        /// maxSilenceFramesCount silent frames in a row, which clears the speech count. Defaults:
        /// speech after 11 frames (110 ms), ended by 701 silent frames (about 7 s).
        /// </summary>
        private bool isContinuousSpeech(bool isSpeech)
        {
            if (isSpeech)
            {
                // Counts stop one above their limit, so long runs cannot overflow them.
                if (speechFramesCount <= maxSpeechFramesCount)
                {
                    speechFramesCount++;
                }

                if (speechFramesCount > maxSpeechFramesCount)
                {
                    silenceFramesCount = 0;
                    return true;
                }
            }
            else
            {
                if (silenceFramesCount <= maxSilenceFramesCount)
                {
                    silenceFramesCount++;
                }

                if (silenceFramesCount > maxSilenceFramesCount)
                {
                    // clear continuous speech Count
                    speechFramesCount = 0;
                    return false;
                }

                // not continuous speech gap
                if (speechFramesCount > maxSpeechFramesCount)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Accepts audio only while room captions are on (status 1) and microphoneSource is
        /// pushStream; otherwise the data is dropped without a log. Local VAD buffers it for the
        /// VAD thread. Failing that, CloudSS sends it to the hub, or else it goes straight to a
        /// running local recognizer and is dropped while recognition is stopped.
        /// </summary>
        public void writeAudioData(byte[] data)
        {
            if (roomCaptionStatus == 1 && properties.checkProperty("microphoneSource", "pushStream"))
            {
                if (data != null)
                {
                    if (vadStatus && !CloudVADEnabled)
                    {
                        lock (buffer)
                        {
                            buffer.AddRange(data);
                        }

                        // Set outside the lock; the VAD thread resets the event only after it has
                        // drained the buffer under the same lock.
                        audioDataReady.Set();
                    }
                    else if (cloudSS)
                    {
                        string jsonDatas = JsonConvert.SerializeObject(new { data = data });
                        CAC_sendAudioData(caClient, jsonDatas);
                    }
                    else if (streamingRecognizer != null && isSTTStarted)
                    {
                        streamingRecognizer.write(data);
                    }
                }
                else
                {
                    UnityLog.LogError("writeAudioData - input data is null");
                }
            }
        }
        
        /// <summary>
        /// VAD is on only when the VAD property is enable and audio is pushed, since only pushed
        /// audio passes through writeAudioData's buffer. The cloud VAD choice is refreshed every
        /// time, because it depends on vadStatus.
        /// </summary>
        private void updateVadStatus()
        {
            if (properties.checkProperty("VAD", "enable"))
            {
                if (properties.checkProperty("microphoneSource", "pushStream"))
                {
                    vadStatus = true;
                }
                else
                {
                    UnityLog.LogError("updateVadStatus - VAD won't be enable if audio source is not pushStream");
                    vadStatus = false;
                }
            }
            else
            {
                vadStatus = false;
            }

            updateCloudVadStatus();
            UnityLog.Log(string.Format("updateVadStatus - vadStatus is {0}", vadStatus));
        }

        private void updateSpeakStatusCaption()
        {
            if (properties.checkProperty("enableSpeakStatusCaption", "enable"))
            {
                enableSpeakStatusCaption = true;
            }
            else
            {
                enableSpeakStatusCaption = false;
            }
            UnityLog.Log(string.Format("updateSpeakStatusCaption - enableSpeakStatusCaption is {0}", enableSpeakStatusCaption));
        }

        /// <summary>
        /// Stores any key, but only VAD, enableSpeakStatusCaption and CloudSS refresh derived state
        /// at once. Keys such as microphoneSource or silenceDetector are read where they are used,
        /// in writeAudioData or init. Changing CloudSS here does not build or drop the local
        /// recognizer.
        /// </summary>
        public void setProperty(string key, string value)
        {
            properties.setProperty(key, value);

            if (string.Equals(key, "VAD"))
            {
                updateVadStatus();
            }

            if (string.Equals(key, "enableSpeakStatusCaption"))
            {
                updateSpeakStatusCaption();
            }

            if (string.Equals(key, "CloudSS"))
            {
                updateCloudSS();
            }


        }

        public void registerMeetingStatusListener(meetingStatusListener listener)
        {
            UnityLog.Log("registerMeetingStatusListener");
            meetingStatusEvent = listener;
        }

        /// <summary>
        /// An offset outside -12 to 14 is reset to 0, not clamped, so 15 becomes 0. A null
        /// recipient list, or one that joins to an empty string such as an empty list or a single
        /// empty name, returns InvalidInput without calling the hub.
        /// </summary>
        public int startMeeting(MeetingConfig meetingConfig)
        {
            if (meetingConfig.timezoneOffset < -12 || meetingConfig.timezoneOffset > 14)
            {
                UnityLog.LogWarning("startMeeting - invalid timezone");
                meetingConfig.timezoneOffset = 0;
            }

            if (meetingConfig.userList == null)
            {
                UnityLog.LogWarning("startMeeting - recipient is null");
                return ErrorCode.InvalidInput;
            }
            if (string.IsNullOrEmpty(string.Join(",", meetingConfig.userList)))
            {
                UnityLog.LogWarning("startMeeting - recipient is empty");
                return ErrorCode.InvalidInput;
            }

            string jsonMeetingConfig = JsonConvert.SerializeObject(meetingConfig);

            try
            {
                int res = CAC_startMeeting(caClient, jsonMeetingConfig);
                if (res != 0)
                {
                    UnityLog.LogError("startMeeting - error: " + res);
                }
                return res;

            }
            catch (Exception e)
            {
                UnityLog.LogError("startMeeting - exception: " + e);
                return ErrorCode.StartMeetingException;
            }
        }

        /// <summary>
        /// Applies the same checks as startMeeting, logged as errors instead of warnings, before
        /// calling CAC_stopMeeting.
        /// </summary>
        public int stopMeeting(MeetingConfig meetingConfig)
        {
            if (meetingConfig.timezoneOffset < -12 || meetingConfig.timezoneOffset > 14)
            {
                UnityLog.LogWarning("stopMeeting - invalid timezone");
                meetingConfig.timezoneOffset = 0;
            }

            if (meetingConfig.userList == null)
            {
                UnityLog.LogError("stopMeeting - recipient is null");
                return ErrorCode.InvalidInput;
            }
            if (string.IsNullOrEmpty(string.Join(",", meetingConfig.userList)))
            {
                UnityLog.LogError("stopMeeting - recipient is empty");
                return ErrorCode.InvalidInput;
            }

            string jsonMeetingConfig = JsonConvert.SerializeObject(meetingConfig);

            try
            {
                int res = CAC_stopMeeting(caClient, jsonMeetingConfig);
                if (res != 0)
                {
                    UnityLog.LogError("stopMeeting - error: " + res);
                }
                return res;

            }
            catch (Exception e)
            {
                UnityLog.LogError("stopMeeting - exception: " + e);
                return ErrorCode.StopMeetingException;
            }
        }

        public void registerSttStatusEvent(sttStatusListener listener)
        {
            sttStatusEvent = listener;
        }

        /// <summary>
        /// Forces isSTTStarted false so that STT_Start passes its guard and starts the recognizer
        /// that reported the error again without stopping it first. This happens only while
        /// captions are on, the last VAD decision is speech and the mic is unmuted; otherwise it
        /// only logs the three values.
        /// </summary>
        private void STT_Restart()
        {
            if (roomCaptionStatus == 1 && isSpeech && micStatus == MicStatus.UNMUTE)
            {
                UnityLog.LogWarning("STT_Restart restart STT");
                isSTTStarted = false;
                STT_Start();
            }
            else
            {
                UnityLog.LogWarning($"STT_Restart - roomCaptionStatus: {roomCaptionStatus}, isSpeech: {isSpeech}, micStatus: {micStatus}");
            }
        }
        /// <summary>
        /// Mirrors the CloudSS property into the static flag that STT_Start, STT_Stop,
        /// processSpeech, writeAudioData and the setters branch on.
        /// </summary>
        private void updateCloudSS()
        {
            if (properties.checkProperty("CloudSS", "enable"))
            {
                cloudSS = true;
            }
            else
            {
                cloudSS = false;
            }

            UnityLog.Log(string.Format("updateCloudSS - cloudSS is {0}", cloudSS));
        }

        /// <summary>
        /// Sends the current configuration to the hub as JSON. Null or empty language arrays become
        /// [] and null strings become "", so the hub always receives every field. Returns the
        /// native code or SetCloudSSConfigException on a throw. With no client handle it returns 0
        /// after only logging, so calls made before init do nothing more than log.
        /// </summary>
        private int setCloudSSConfiguration()
        {
            if (caClient != IntPtr.Zero)
            {
                try
                {
                    string jsonConfig = JsonConvert.SerializeObject(new
                    {
                        cloudSS = cloudSS,
                        speechMode = speechConfiguration.getSpeechMode(),
                        speechProvider = speechConfiguration.getSpeechProvider(),
                        transcriptionLanguages = (speechConfiguration.getTranscriptionLanguages() == null ||
                                                  speechConfiguration.getTranscriptionLanguages().Length == 0) ?
                                                  new string[] { } :
                                                  speechConfiguration.getTranscriptionLanguages(),
                        translationSourceLanguage = speechConfiguration.getTranslationSourceLanguage() ?? "",
                        translationSourceLanguages = (speechConfiguration.getTranslationSourceLanguages() == null ||
                                                      speechConfiguration.getTranslationSourceLanguages().Length == 0) ?
                                                      new string[] { } :
                                                      speechConfiguration.getTranslationSourceLanguages(),
                        translationTargetLanguage = speechConfiguration.getTranslationTargetLanguage() ?? "",
                        translationTargetLanguages = (speechConfiguration.getTranslationTargetLanguages() == null ||
                                                      speechConfiguration.getTranslationTargetLanguages().Length == 0) ?
                                                      new string[] { } :
                                                      speechConfiguration.getTranslationTargetLanguages(),
                        synthesisLanguage = speechConfiguration.getSynthesisLanguage() ?? "",
                        synthesisVoiceName = speechConfiguration.getSynthesisVoiceName() ?? "",
                        CloudVADEnabled = CloudVADEnabled,
                    });

                    UnityLog.LogWarning("setCloudSSConfiguration - jsonConfig " + jsonConfig);

                    int res = CAC_setCloudSSConfig(caClient, jsonConfig);
                    if(res != 0)
                    {
                        UnityLog.LogError("setCloudSSConfiguration - error code: " + res);
                    }
                    return res;

                }
                catch (Exception e)
                {
                    UnityLog.LogError("setCloudSSConfiguration - exception: " + e);
                    return ErrorCode.SetCloudSSConfigException;
                }
            }
            else
            {
                UnityLog.LogError("setCloudSSConfiguration - caClient is null");
            }

            return 0;

        }

        /// <summary>
        /// Tells the hub the mic state, plus the local VAD decision unless the hub runs its own
        /// VAD. It is called on mic changes and on speech transitions. Like the configuration call,
        /// it returns 0 with only a log when there is no handle.
        /// </summary>
        private int updateCloudSSStatus()
        {
            if (caClient != IntPtr.Zero)
            {
                try
                {
                    string jsonStatus;
                    if (CloudVADEnabled)
                    {
                        jsonStatus = JsonConvert.SerializeObject(new { micStatus = micStatus });
                    }
                    else
                    {
                        jsonStatus = JsonConvert.SerializeObject(new { micStatus = micStatus, isSpeech = isSpeech });
                    }
                    
                    UnityLog.LogWarning("updateCloudSSStatus - jsonStatus " + jsonStatus);

                    int res = CAC_updateCloudSSStatus(caClient, jsonStatus);
                    
                    if (res != 0)
                    {
                        UnityLog.LogError("updateCloudSSStatus - error code:" + res);
                    }

                    return res;

                }
                catch (Exception e)
                {
                    UnityLog.LogError("updateCloudSSStatus - exception: " + e);
                    return ErrorCode.UpdateCloudSSStatusException;
                }
            }
            else
            {
                UnityLog.LogError("updateCloudSSStatus - caClient is null");
            }

            return 0;
        }

        /// <summary>
        /// With the CLOUD_SS provider, only zh-TW, en-US and ja-JP map to zh, en and ja, and any
        /// other code becomes the empty string, so de-DE gives "". Other providers keep the code
        /// unchanged. The configuration is resent to the hub only when CloudSS is on.
        /// </summary>
        public int setSourceLanguage(string lang)
        {

            string sourceLang = "";
            if (speechProvider.Equals(SpeechConfiguration.SpeechProvider.CLOUD_SS))
            {
                if (lang.Equals("zh-TW"))
                {
                    sourceLang = "zh";
                }
                else if (lang.Equals("en-US"))
                {
                    sourceLang = "en";
                }
                else if (lang.Equals("ja-JP"))
                {
                    sourceLang = "ja";
                }
            }
            else
            {
                sourceLang = lang;
            }
            speechConfiguration.setTranslationSourceLanguage(sourceLang);

            UnityLog.Log("setSourceLanguage - sourceLang " + speechConfiguration.getTranslationSourceLanguage());

            if (cloudSS)
            {
                return setCloudSSConfiguration();
            }

            return 0;
        }

        /// <summary>
        /// With the CLOUD_SS provider, only zh-Hant is shortened to zh; every other code, such as
        /// ko, passes through unchanged, as it does for other providers.
        /// </summary>
        public int setTargetLanguage(string lang)
        {

            string targetLang = "";
            if (speechProvider.Equals(SpeechConfiguration.SpeechProvider.CLOUD_SS))
            {
                if (lang.Equals("zh-Hant"))
                {
                    targetLang = "zh";
                }
                else
                {
                    targetLang = lang;
                }
            }
            else
            {
                targetLang = lang;
            }

            speechConfiguration.setTranslationTargetLanguage(targetLang);

            UnityLog.Log("setTargetLanguage - targetLang " + speechConfiguration.getTranslationTargetLanguage());

            if (cloudSS)
            {
                return setCloudSSConfiguration();
            }

            return 0;
        }

        /// <summary>
        /// Turning speech output on sets a fixed voice name, and turning it off clears the name.
        /// The hub receives it as synthesisVoiceName the next time the configuration is sent, at
        /// once if CloudSS is on.
        /// </summary>
        public int setCloudSSEnableTTS(bool enable)
        {
            enableTTS = enable;

            if (enable)
            {
                speechConfiguration.setSynthesisVoiceName("en-US-AvaNeural");
                
            }
            else
            {
                speechConfiguration.setSynthesisVoiceName("");
            }

            UnityLog.Log(string.Format("setCloudSSEnableTTS - enableTTS {0}", enableTTS));


            if (cloudSS)
            {
                return setCloudSSConfiguration();
            }

            return 0;
        }

        /// <summary>
        /// The provider is kept in the field, which steers the language mapping and STT_initialize,
        /// and is copied into the configuration sent to the hub.
        /// </summary>
        public int setCloudSSSpeechProvider(SpeechConfiguration.SpeechProvider provider)
        {
            speechProvider = provider;
            if (speechConfiguration != null)
            {
                SpeechConfiguration.SpeechProvider available = speechConfiguration.getSpeechProvider();
                speechConfiguration.setSpeechProvider(provider);
            }
            UnityLog.Log(string.Format("setCloudSSSpeechProvider - provider {0}", provider));

            if (cloudSS)
            {
                return setCloudSSConfiguration();
            }

            return 0;
        }

        /// <summary>
        /// Picks where VAD runs from platformName and vadStatus: cloud VAD only on iPhone with VAD
        /// enabled, otherwise off, which leaves local VAD in charge whenever vadStatus is true.
        /// With CloudSS on, the new flag goes out in the configuration at once.
        /// </summary>
        private void updateCloudVadStatus()
        {
            //For iOS system, they have to always open privacy sensitive data and application will be deny if they are writing data.
            //Therewith, VAD is unavailable for filtering no meaning data, disable them
            if(platformName == RuntimePlatform.IPhonePlayer.ToString())
            {
                if (vadStatus)
                {
                    CloudVADEnabled = true;
                    UnityLog.Log(string.Format("updateCloudVadStatus - vadStatus: {0}, enable Cloud VAD", vadStatus));
                }
                else
                {
                    CloudVADEnabled = false;
                    UnityLog.Log(string.Format("updateCloudVadStatus - vadStatus: {0}, disable Cloud VAD", vadStatus));
                }
            }
            else
            {
                CloudVADEnabled = false;
                UnityLog.Log(string.Format("updateCloudVadStatus - vadStatus: {0}, disable Cloud VAD", vadStatus));
            }

            if (cloudSS)
            {
                setCloudSSConfiguration();
            }
        }

        /// <summary>
        /// Overrides the platform name used for the cloud VAD choice; the constructor's decision to
        /// create WebRtcVad used Application.platform and is not revisited. Any string is accepted,
        /// and only the iPhone player name enables cloud VAD. Always returns 0.
        /// </summary>
        public int setPlatform(string platform)
        {
            platformName = platform;
            UnityLog.Log("setPlatform - platform is " + platformName);
            updateCloudVadStatus();

            return 0;
        }
    }
}
