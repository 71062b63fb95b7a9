namespace VRMeeting.PrivateTalk
{
    /// <summary>Private talks between two users of a room.</summary>
    public class VRMeetingPrivateTalkManager
    {
        /// <summary>A user with a BRARIBEX account can be asked to a private talk.</summary>
        public static bool IsUserAvailablePrivateTalk(string accountId)
        {
            return !string.IsNullOrEmpty(accountId);
        }
    }
}
