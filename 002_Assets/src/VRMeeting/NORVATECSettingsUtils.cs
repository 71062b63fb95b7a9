using UnityEngine;

namespace VRMeeting
{
    /// <summary>
    /// The user's app settings as kept in PlayerPrefs.
    /// </summary>
    public static class NORVATECSettingsUtils
    {
        private const string ForceIgnoreChinaServerLocationConfigKey = "ForceIgnoreChinaServerLocationConfig";

        private const string ChatMessageSendByEnterKey = "NORVATEC_ChatMessageSendByEnter";

        private const string VisualQualityKey = "NORVATEC_VisualQuality";

        /// <summary>Set: the OMC host of ServerLocationConfig.txt is not used (the built-in host is).</summary>
        public static bool ForceIgnoreChinaServerLocationConfig
        {
            get { return PlayerPrefs.GetInt(ForceIgnoreChinaServerLocationConfigKey, 0) == 1; }
        }

        /// <summary>Whether Enter sends a chat message (the default) rather than the send button only.</summary>
        public static bool IsChatMessageSendByEnter()
        {
            return PlayerPrefs.GetInt(ChatMessageSendByEnterKey, 1) == 1;
        }

        public static void SaveChatMessageSendByEnter(bool isSendByEnter, bool saveNow)
        {
            PlayerPrefs.SetInt(ChatMessageSendByEnterKey, isSendByEnter ? 1 : 0);
            if (saveNow)
            {
                PlayerPrefs.Save();
            }
        }

        /// <summary>The visual quality the user chose (Mid unless chosen).</summary>
        public static VisualQuality GetVisualQuality()
        {
            return (VisualQuality)PlayerPrefs.GetInt(VisualQualityKey, (int)VisualQuality.Mid);
        }

        public static void SaveVisualQuality(VisualQuality quality)
        {
            PlayerPrefs.SetInt(VisualQualityKey, (int)quality);
        }
    }
}
