namespace VRMeeting
{
    /// <summary>Which address-book services this build offers.</summary>
    public static class AddressBookUtils
    {
        public static bool isSupportChatFuncs = true;

        public static bool IsSupportBusinessCommunity = false;
    }
}
