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
    }
}
