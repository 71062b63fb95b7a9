using System;

namespace VRMeeting.Users
{
    /// <summary>
    /// Who a user is: account id, display name, organisation and platform sign-in.
    /// </summary>
    [Serializable]
    public class UserProfile
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string OrgId { get; set; }

        public string OrgName { get; set; }

        public string ViveportId { get; set; }

        /// <summary>The sign-in token the caption service takes as the user's platform token.</summary>
        public string ViveportToken { get; set; }
    }
}
