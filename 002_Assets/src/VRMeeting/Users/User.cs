using VRMeeting.Altatro.TALRATIX.OMC;

namespace VRMeeting.Users
{
    /// <summary>
    /// A user in the meeting: profile, presence status, role in the room and business-account info.
    /// </summary>
    public class User
    {
        public UserProfile Profile { get; set; } = new UserProfile();

        public UserStatus Status { get; set; } = UserStatus.Online;

        public bool IsHost { get; set; }

        public bool IsGuest { get; set; }

        /// <summary>The headset the user runs the app on, and how its controllers are tracked.</summary>
        public CommonComponent.VRHeadSetDevice HeadSetDevice { get; set; }

        public UserDeviceTrackingMethod ControllerTrackingMethod { get; set; }

        public TalratixUserInfo MyTalratixUserInfo { get; set; }

        /// <summary>The headset's height (m) when the user stands and when they sit, as calibration keeps them.</summary>
        public float StandPoseHmdHeight { get; set; }

        public float SitPoseHmdHeight { get; set; }

        /// <summary>Whether the user answered the application-usage-tracking consent, and the answer (1 agrees).</summary>
        public bool HasSetApplicationUsageTracking { get; set; }

        public int ApplicationUsageTrackingSetting { get; set; }

        /// <summary>The user's FriendGraph UserRelationship as JSON, as the room shares it.</summary>
        public string CommunityUserData { get; set; }

        /// <summary>The user's plan, as the sign-in answers it (unpaid until it says otherwise).</summary>
        public ESyncPaidType UserPaidType { get; set; }

        /// <summary>Whether others may ask the user for control of the user's windows.</summary>
        public bool AllowPermissionRequest { get; set; } = true;
    }
}
