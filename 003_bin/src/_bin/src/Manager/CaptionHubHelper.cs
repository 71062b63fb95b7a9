/*
 * Shared constants and enums for the caption and speech code: two server base addresses, on/off
 * and state enums with fixed integer values, watchdog and reconnection timings, the token refresh
 * margin, a table of numeric result codes and the speech-to-text attempt count. Each enum member
 * has an explicit number, so casting it to int or serializing it as a number gives the listed
 * value. Every class here holds only static members and keeps no state between calls.
 */
using Newtonsoft.Json;

namespace BRARIBEX.Speech
{
    class CaptionHubURL
    {
        /// <summary>
        /// Both addresses are public static fields rather than constants, so any code can reassign
        /// them at run time and every later reader sees the new value.
        /// </summary>
        public static string GLOBAL_URL = "https://caption-ai.example:443";
        public static string CHINA_URL = "https://caption-ai-cn.example:443";
    }

    public enum CaptionStatus
    {
        DISABLE = 0,
        ENABLE = 1,
    }

    public enum SttStatus
    {
        STOP = 0,
        START = 1,
    }

    public enum MicStatus
    {
        MUTE = 0,
        UNMUTE = 1,
    }

    /// <summary>
    /// Four states: plain SILENCE and SPEAKING, plus variants that also carry a speech-to-text stop
    /// or start.
    /// </summary>
    public enum SpeakingStatus
    {
        SILENCE = 0,
        SILENCE_STOP_STT = 1,
        SPEAKING = 2,
        SPEAKING_START_STT = 3,
    }

    public enum MeetingStatus
    {
        NONE = 0,
        STARTED = 1,
        STOPPED = 2
    }

    public enum MeetingStatusChangedReason
    {
        INTENDED = 0,
        SESSION_EXPIRED = 1,
        ROOM_EMPTY = 2,
    }

    public enum SilenceDetectorStatus
    {
        SILENCE_DETECTOR_WARN = 0,
        SILENCE_DETECTOR_EXECUTE = 1
    }

    /// <summary>
    /// Language identification mode that SpeechConfiguration stores; SpeechToSpeechTranslator
    /// always sets LID_DISABLE.
    /// </summary>
    public enum LID
    {
        LID_DISABLE = 0,
        LID_AT_START = 1,
        LID_CONTINUOUS = 2,
    }

    class SilenceDetectorTimeout
    {
        /// <summary>
        /// Both values are in milliseconds: 30000 is 30 s without speech and 15000 is 15 s without
        /// a response.
        /// </summary>
        public const int NO_SPEAKING_TIMOUT_MS = 30000;
        public const int NO_RESPONSE_TIMEOUT_MS = 15000;
    }

    class TokenRefreshTolerance
    {
        public const long TOKEN_REFRESH_TIMEOUT_TOLERANCE_S = 180; // (s) Trigger refresh before token timeout
    }

    class ReconnectionConfig
    {
        public const int RECONN_ATTEMPTS = 0;
        public const int RECONN_DELAY_MS = 5000;
    }

    class ErrorCode
    {
        /// <summary>
        /// Zero means success; every failure code is negative and distinct, running from -2001 to
        /// -2014 with one value per operation.
        /// </summary>
        public const int Success = 0;
        public const int JoinRoomException = -2001;
        public const int LeaveRoomException = -2002;
        public const int EnableCaptionException = -2003;
        public const int DisableCaptionException = -2004;
        public const int GetRoomCaptionStatusException = -2005;
        public const int ChangeLocaleException = -2006;
        public const int StartMeetingException = -2007;
        public const int StopMeetingException = -2008;
        public const int SendCaptionException = -2009;
        public const int ConnectException = -2010;
        public const int RequestAzureTokenException = -2011;
        public const int InvalidInput = -2012;
        public const int SetCloudSSConfigException = -2013;
        public const int UpdateCloudSSStatusException = -2014;
    }

    class STTConfig
    {
        public const int STT_ATTEMPTS = 5;
    }

}
