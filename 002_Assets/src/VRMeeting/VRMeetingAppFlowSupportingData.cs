namespace VRMeeting
{
    /// <summary>What the app's flow carries from one room to the next.</summary>
    public static class VRMeetingAppFlowSupportingData
    {
        /// <summary>The next room the user enters is their personal office, without choosing a space.</summary>
        public static bool IsDirectlyPersonalOffice { get; set; }
    }
}
