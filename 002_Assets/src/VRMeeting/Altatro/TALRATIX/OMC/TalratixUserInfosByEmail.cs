using System;
using System.Collections.Generic;

namespace VRMeeting.Altatro.TALRATIX.OMC
{
    /// <summary>
    /// Users found by e-mail address.
    /// </summary>
    [Serializable]
    public class TalratixUserInfosByEmail
    {
    }
}
