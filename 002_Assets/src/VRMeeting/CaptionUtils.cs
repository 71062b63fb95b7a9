using System;
using System.Linq;
using BRARIBEX.Speech;
using Photon.Pun;
using UnityEngine;
using VRMeeting.Data;
using VRMeeting.Multiplayer;
using VRMeeting.Users;

namespace VRMeeting
{
    /// <summary>
    /// What the live captions read of the app: the signed-in user, the room, the caption settings (kept in PlayerPrefs),
    /// the other players' caption state, and the audio and locale forms the caption SDK takes.
    /// </summary>
    public static class CaptionUtils
    {
        public enum SpaceState
        {
            NOT_READY,
            SUPPORTED,
            UNSUPPORTED
        }

        private const string CaptionLanguageKey = "CaptionLanguageCode";
        private const string CaptionFontSizeKey = "CaptionFontSize";
        private const string CaptionModeKey = "CaptionMode";

        // The caption hub's locale of each CaptionLanguageCode, in its order.
        private static readonly string[] Locales = { "zh-Hant", "zh-Hans", "en", "ar", "de", "es", "fr", "ja", "ko" };

        public static string GetAccountId() => GetMyProfile().Id;

        public static UserProfile GetMyProfile() => VRMeetingDataManager.instance.UsersData.Me.Profile;

        public static string GetOrgId() => GetMyProfile().OrgId;

        public static FileRoomData GetCurrentFileRoomData() => VRMeetingDataManager.instance.SessionData.CurrentFileRoomData;

        /// <summary>A room supports captions once its session token is known.</summary>
        public static SpaceState GetSpaceState(string token) => string.IsNullOrEmpty(token) ? SpaceState.NOT_READY : SpaceState.SUPPORTED;

        public static string GetCountryCodeForCaptionAIManager() => Version.IsChinaSku ? "cn" : "us";

        /// <summary>Minutes the local time zone is ahead of UTC.</summary>
        public static int GetTimezoneOffset() => (int)TimeZoneInfo.Local.GetUtcOffset(DateTime.Now).TotalMinutes;

        public static string ToLocale(CaptionLanguageCode code) => Locales[(int)code];

        public static CaptionLanguageCode ParseCaptionLanguageCode(string locale)
        {
            int index = Array.IndexOf(Locales, locale);
            return index < 0 ? CaptionLanguageCode.EN : (CaptionLanguageCode)index;
        }

        public static CaptionFontSize ParseCaptionFontSize(int value) => (CaptionFontSize)value;

        public static CaptionMode ParseCaptionMode(int value) => (CaptionMode)value;

        public static CaptionLanguageCode GetCaptionLanguageCode() => ParseCaptionLanguageCode(PlayerPrefs.GetString(CaptionLanguageKey, ToLocale(CaptionLanguageCode.EN)));

        public static void SaveCaptionLanguageCode(CaptionLanguageCode code) => PlayerPrefs.SetString(CaptionLanguageKey, ToLocale(code));

        public static CaptionFontSize GetCaptionFontSize() => ParseCaptionFontSize(PlayerPrefs.GetInt(CaptionFontSizeKey, (int)CaptionFontSize.MEDIUM));

        public static CaptionMode GetCaptionMode() => ParseCaptionMode(PlayerPrefs.GetInt(CaptionModeKey, (int)CaptionMode.CAPTION));

        /// <summary>Another player in the room has captions or transcription available (shared in their player properties).</summary>
        public static bool IsAnyOtherUserCaptionOrMeetingAvailable()
        {
            return PhotonNetwork.InRoom && PhotonNetwork.CurrentRoom.Players.Values.Any(p => !p.IsLocal
                && p.CustomProperties.TryGetValue(VRMeetingMultiplayerManager.CaptionOrMeetingAvailableKey, out object available) && (bool)available);
        }

        /// <summary>16-bit little-endian PCM of the samples (-1..1).</summary>
        public static byte[] ConvertToBytes(float[] buf)
        {
            return ConvertToBytes(buf.Select(sample => (short)(Mathf.Clamp(sample, -1f, 1f) * short.MaxValue)).ToArray());
        }

        public static byte[] ConvertToBytes(short[] buf)
        {
            byte[] bytes = new byte[buf.Length * 2];
            Buffer.BlockCopy(buf, 0, bytes, 0, bytes.Length);
            return bytes;
        }

        /// <summary>The caption SDK takes the caption language as its locale.</summary>
        public static int EnableCaption(this CaptionAIManagerWrapper wrapper, CaptionLanguageCode code, CaptionAIManager.captionListener listener)
        {
            return wrapper.EnableCaption(ToLocale(code), listener);
        }

        public static int ChangeLocale(this CaptionAIManagerWrapper wrapper, CaptionLanguageCode code)
        {
            return wrapper.ChangeLocale(ToLocale(code));
        }
    }
}
