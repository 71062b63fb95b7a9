using UnityEngine;

namespace VRMeeting
{
    /// <summary>The app's version as its release notes name it.</summary>
    public class VRMeetingVersionControlManager : MonoBehaviour
    {
        public static VRMeetingVersionControlManager instance;

        public string ReleaseNoteVersion => Application.version;

        private void Awake()
        {
            instance = this;
        }
    }
}
