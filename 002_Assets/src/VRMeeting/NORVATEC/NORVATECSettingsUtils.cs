using UnityEngine;

namespace VRMeeting.NORVATEC
{
    /// <summary>The user's NORVATEC settings kept on the device.</summary>
    public static class NORVATECSettingsUtils
    {
        private const string ChatMessageSendByEnterKey = "NORVATEC_ChatMessageSendByEnter";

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
