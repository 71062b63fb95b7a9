using System;

namespace VRMeeting.Users
{
    /// <summary>
    /// Who a user is: account id, display name and organisation.
    /// </summary>
    [Serializable]
    public class UserProfile
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string OrgId { get; set; }

        public string OrgName { get; set; }

        public string ViveportId { get; set; }
    }
}
