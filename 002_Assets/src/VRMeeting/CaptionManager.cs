using UnityEngine;

namespace VRMeeting
{
    /// <summary>
    /// The captions' manager as far as the host control calls it: whether the meeting is transcribed and who started it
    /// (the manager itself, Scripts/Caption/CaptionManager.cs, comes with the captions issue and replaces this).
    /// </summary>
    public class CaptionManager : MonoBehaviour
    {
        private static CaptionManager _instance;

        private bool isMeeting;
        private string startMeetingUserId = "";
        private string startMeetingUserName = "";

        public static CaptionManager instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = FindObjectOfType(typeof(CaptionManager)) as CaptionManager;
                }
                return _instance;
            }
        }

        public bool IsMeeting()
        {
            return isMeeting;
        }

        public string GetStartTranscribeUserId()
        {
            return startMeetingUserId;
        }

        public string GetStartTranscribeUserName()
        {
            return startMeetingUserName;
        }
    }
}
