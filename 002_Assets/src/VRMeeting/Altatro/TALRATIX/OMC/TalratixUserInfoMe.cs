using System;

namespace VRMeeting.Altatro.TALRATIX.OMC
{
    /// <summary>
    /// The signed-in user as user/me returns it: the user info and whether the legal agreement was accepted.
    /// </summary>
    [Serializable]
    public class TalratixUserInfoMe : TalratixUserInfo
    {
        public bool agree_la;
    }
}
