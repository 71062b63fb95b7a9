using UnityEngine;

namespace VRMeeting
{
    /// <summary>The speaker (selfie) camera device: whether its function is switched on.</summary>
    public class SpeakerCamDevice : MonoBehaviour
    {
        public static bool IsFuncEnable { get; set; }
    }
}
