namespace VRMeeting
{
    /// <summary>
    /// What the address book of this build offers.
    /// </summary>
    public static class AddressBookUtils
    {
        /// <summary>The build offers chats (the profile's chat button).</summary>
        public static bool isSupportChatFuncs = true;

        /// <summary>The build offers the business community (FriendGraph business: org members, chats).</summary>
        public static bool IsSupportBusinessCommunity = true;
    }
}
