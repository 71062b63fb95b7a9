using System;

namespace VRMeeting.Altatro.TALRATIX.OMC
{
    /// <summary>
    /// One data-collection consent of the user: 1 (agree) or 0.
    /// </summary>
    [Serializable]
    public class TalratixUserDataCollectSetting
    {

        public int value;
    }
}
