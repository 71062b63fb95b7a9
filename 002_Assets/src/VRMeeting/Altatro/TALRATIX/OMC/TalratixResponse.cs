using System;

namespace VRMeeting.Altatro.TALRATIX.OMC
{
    /// <summary>
    /// What the OMC admin console answers to a change it keeps.
    /// </summary>
    [Serializable]
    public class TalratixResponse
    {
    }
}
